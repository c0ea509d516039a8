/*
 * Builds a Parse query for device biometric update records and runs it. InitQueryForSelection adds
 * pointer includes, a newest-first default order, a company constraint, and the employee, sort,
 * limit and field filters from the config. It returns null when no company can be resolved.
 * GetBiometricsDeviceUpdates calls it with a fresh config and passes that null on instead of
 * querying.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Parse;
using welleDex.Shared.Common;
using welleDex.Shared.DataService;
using welleDex.Shared.Interfaces;
using welleDex.Shared.Model;

namespace welleDex.Shared.DataService
{
    public class BiometricUpdatesDataService : IBiometricUpdatesDataService
    {

        /// <summary>
        /// The company comes from config.CompanyToFilterWith, else the impersonated company, else
        /// the user's own client company. With none of these the method returns null before any
        /// other filter is added.
        /// </summary>
        private ParseQuery<DeviceBioUpdateObject> InitQueryForSelection(ViewQuerySelectionObject config)
        {
            var query = new ParseQuery<DeviceBioUpdateObject>();

            query = query.Include("BaseClientCompany");
            query = query.Include("BusinessUnit");

            query = query.Include("UpdateTargetDevice");
            query = query.Include("UpdateTargetDevice.BaseClientCompany");
            query = query.Include("UpdateTargetDevice.BusinessUnit");

            query = query.Include("Employee");

            query = query.OrderByDescending("createdAt");

            //Company Filters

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

            if (!string.IsNullOrEmpty(config.FilterEmployeeId))
            {
                // A pointer created without data is enough for an equality match on Employee, so
                // the employee itself is not fetched.
                query = query.WhereEqualTo("Employee", ParseObject.CreateWithoutData("Employee", config.FilterEmployeeId));
            }

            if (config.FilterByEmployees != null)
            {
                var emplIdsList = config.FilterByEmployees.Select(item => item.ObjectId).ToList();
                // The employee list is reduced to ObjectIds before matching against the Employee
                // pointer.
                query = query.WhereContainedIn("Employee", emplIdsList);
            }

            if (config.SortField != "")
            {
                // if they gave us a sort oder key - then use it
                if (config.SortDescending)
                    query = query.OrderByDescending(config.SortField);
                else
                {
                    // The caller's sort is applied after the default createdAt ordering set above.
                    query = query.OrderBy(config.SortField);
                }
            }


            
            // A FetchLimit of 0 or below becomes 10000: for example 0 gives 10000 and 250 gives
            // 250.
            query = query.Limit(config.FetchLimit > 0 ? config.FetchLimit : 10000); //10000 means "infinite"

            //copy each of the parameters from the filters into our query
            if (config.Filters != null)
            {
                foreach (ViewQueryFilterFields item in config.Filters)
                {
                    // Each filter adds another equality constraint, so a record has to satisfy all
                    // of them.
                    query = query.WhereEqualTo(item.FieldName, item.FieldValue);
                }

            }

            return query;
        }




        public async Task<IEnumerable<DeviceBioUpdateObject>> GetBiometricsDeviceUpdates()
        {
            var query = InitQueryForSelection(new ViewQuerySelectionObject());

            // Returns null rather than an empty list when no company could be resolved for the
            // query.
            if (query == null)
                return null;

            return await query.FindAsync();
        }




    }
}
