/*
 * Reads student records. InitQueryForSelection builds a query scoped to one company that can also
 * filter on active status and applies a sort, a row cap and equality filters. GetAllStudents runs
 * that query as it is. GetAllActiveRecordsWithoutBiometrics uses the same builder with the active
 * filter forced on and adds a BiometricData false condition. GetStudentDetailsForId fetches one
 * student with its company and biometric records. The list methods return an empty list when no
 * company can be found.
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
    public class StudentDataService : IStudentDataService
    {
        /// <summary>
        /// Returns null when neither the config nor the session gives a company.
        /// </summary>
        private ParseQuery<StudentObject> InitQueryForSelection(ViewQuerySelectionObject config)
        {
            ParseQuery<StudentObject> query = new ParseQuery<StudentObject>();

            query = query.Include("BaseClientCompany");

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
                    return null;
                }
            }
            else
            {
                query = query.WhereEqualTo("BaseClientCompany", config.CompanyToFilterWith);
            }

            //User Type Filters
            if (config.FilterActiveOnly)
            {
                // Each flag adds a condition on ActiveStudent, and setting neither flag returns
                // students of either status.
                query = query.WhereEqualTo("ActiveStudent", true);
            }
            if (config.FilterInActiveOnly)
            {
                query = query.WhereEqualTo("ActiveStudent", false);
            }

            //Sorting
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

            if (config.FetchLimit > 0)
            {
                query = query.Limit(config.FetchLimit);
            }
            else
            {
                // A FetchLimit of zero or less falls back to 10000 rows.
                query = query.Limit(10000);
            }

            if (config.Filters != null)
            {
                for (int i = 0; i < config.Filters.Length; i++)
                {
                    // "true" and "false", in any letter case, become booleans, and other values
                    // are matched as strings.
                    if (config.Filters[i].FieldValue.ToLower() == "false")
                    {
                        query = query.WhereEqualTo(config.Filters[i].FieldName, false);
                    }
                    else if (config.Filters[i].FieldValue.ToLower() == "true")
                    {
                        query = query.WhereEqualTo(config.Filters[i].FieldName, true);
                    }
                    else
                    {
                        query = query.WhereEqualTo(config.Filters[i].FieldName, config.Filters[i].FieldValue);
                    }
                }
            }

            return query;
        }

        public async Task<IEnumerable<StudentObject>> GetAllStudents(ViewQuerySelectionObject config)
        {
            var query = InitQueryForSelection(config);
            // A null query means no company scope, so the method returns an empty list.
            if (query == null)
                return new List<StudentObject>();
            return await query.FindAsync();
        }

        public async Task<StudentObject> GetStudentDetailsForId(string objId)
        {
            ParseQuery<StudentObject> query = new ParseQuery<StudentObject>();

            query = query.Include("BaseClientCompany");
            query = query.Include("BiometricRecords");

            // Fetches by objectId, with the company and biometric records included.
            return await query.GetAsync(objId);
        }

        public async Task<IEnumerable<StudentObject>> GetAllActiveRecordsWithoutBiometrics(ViewQuerySelectionObject config)
        {
            // This sets the flag on the caller's config object, so it stays true after the call
            // returns.
            config.FilterActiveOnly = true;
            var query = InitQueryForSelection(config);
            if (query == null)
                return new List<StudentObject>();
            // Only active students whose BiometricData flag is false are returned.
            return await query.WhereEqualTo("BiometricData", false).FindAsync();
        }
    }
}
