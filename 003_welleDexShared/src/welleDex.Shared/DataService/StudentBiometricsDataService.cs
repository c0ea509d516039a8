/*
 * Reads student biometric records in two ways. One query finds a single student's records by
 * StudentRef. The other lists the records of one company, choosing the company, sort, row cap and
 * equality filters the same way as the other list queries. Both include the linked company and
 * student.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Parse;

using welleDex.Shared.Common;
using welleDex.Shared.Model;
using welleDex.Shared.Interfaces;

namespace welleDex.Shared.DataService
{
    public class StudentBiometricsDataService : IStudentBiometricsDataService
    {
        /// <summary>
        /// StudentRef is matched exactly, and no company scope or row cap is applied here.
        /// </summary>
        public async Task<IEnumerable<StudentBiometricObject>> GetBiometricsForStudentId(string studentRef)
        {
            ParseQuery<StudentBiometricObject> query = new ParseQuery<StudentBiometricObject>();
            query = query.Include("BaseClientCompany");
            query = query.Include("Student");
            query = query.WhereEqualTo("StudentRef", studentRef);

            return await query.FindAsync();
        }

        public async Task<IEnumerable<StudentBiometricObject>> GetAllStudentsBiometrics(ViewQuerySelectionObject config)
        {
            ParseQuery<StudentBiometricObject> query = new ParseQuery<StudentBiometricObject>();
            query = query.Limit(5000);
            query = query.Include("BaseClientCompany");
            query = query.Include("Student");

            // The scope is chosen in this order: the company passed in the config, then the
            // session's impersonated company, then the user's own company.
            if (config.CompanyToFilterWith == null)
            {
                if (UserAccess.Instance.ImpersonatedCompany != null)
                {
                    query = query.WhereEqualTo("BaseClientCompany", UserAccess.Instance.ImpersonatedCompany);
                }
                else if (UserAccess.Instance.UserClientCompany != null)
                {
                    query = query.WhereEqualTo("BaseClientCompany", UserAccess.Instance.UserClientCompany);
                }
                else
                {
                    // Here the method returns null rather than an empty list, so callers of
                    // GetAllStudentsBiometrics must handle a null result.
                    return null;
                }
            }
            else
            {
                query = query.WhereEqualTo("BaseClientCompany", config.CompanyToFilterWith);
            }

            if (config.SortField != "")
            {
                if (config.SortDescending)
                {
                    query = query.OrderByDescending(config.SortField);
                }
                else
                {
                    query = query.OrderBy(config.SortField);
                }
            }

            // A FetchLimit of zero or less gives a cap of 10000 rows.
            query = query.Limit(config.FetchLimit > 0 ? config.FetchLimit : 10000);

            if (config.Filters != null)
            {
                foreach (ViewQueryFilterFields c in config.Filters)
                {
                    // Values are compared as the strings given, with no conversion to booleans.
                    query = query.WhereEqualTo(c.FieldName, c.FieldValue);
                }
            }

            return await query.FindAsync();
        }
    }
}
