/*
 * Builds and runs the Parse query for employee work schedules. Results are scoped to a company,
 * with no business-unit check, and the overtime type for each weekday and for public holidays
 * comes back inline. Filter values of "true" or "false" are turned into booleans so that they can
 * match Boolean columns.
 */
using welleDex.Shared.Model;
using Parse;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using welleDex.Shared.Common;
using welleDex.Shared.Interfaces;

namespace welleDex.Shared.DataService
{
    public class EmployeeWorkScheduleDataService : IEmployeeWorkScheduleDataService
    {
        /// <summary>
        /// Each ParseQuery call returns a new query, so every step reassigns query.
        /// </summary>
        private ParseQuery<EmployeeWorkScheduleObject> InitQueryForSelection(ViewQuerySelectionObject config)
        {
            var query = new ParseQuery<EmployeeWorkScheduleObject>();
            query = query.Include("BaseClientCompany");
            // Eight overtime type pointers are included, one for each weekday plus one for public
            // holidays, so a schedule arrives with all its overtime types already loaded.
            query = query.Include("OvertimeTypeMonday");
            query = query.Include("OvertimeTypeTuesday");
            query = query.Include("OvertimeTypeWednesday");
            query = query.Include("OvertimeTypeThursday");
            query = query.Include("OvertimeTypeFriday");
            query = query.Include("OvertimeTypeSaturday");
            query = query.Include("OvertimeTypeSunday");
            query = query.Include("OvertimeTypePublicHoliday");

            // An explicit config company wins, then the impersonated company, then the user's
            // client company; with none of these the build returns null.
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
                    // Cannot qualify, should never go here.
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
                    query = query.OrderByDescending(config.SortField);
                else
                    query = query.OrderBy(config.SortField);
            }

            // The default cap here is 5000 records when FetchLimit is zero or less.
            query = query.Limit(config.FetchLimit > 0 ? config.FetchLimit : 5000);

            if (config.Filters != null)
            {
                for (int i = 0; i < config.Filters.Length; i++)
                {
                    var filter = config.Filters[i];

                    // The comparison ignores case, so "TRUE" or "False" become the booleans true
                    // and false and match Boolean columns; any other text is compared as a string.
                    if (filter.FieldValue.ToLower() == "false")
                        query = query.WhereEqualTo(config.Filters[i].FieldName, false);
                    else if (filter.FieldValue.ToLower() == "true")
                        query = query.WhereEqualTo(config.Filters[i].FieldName, true);
                    else 
                        // Based on sorting, perform direct queries
                        query = query.WhereEqualTo(config.Filters[i].FieldName, config.Filters[i].FieldValue);
                }
            }

            return query;
        }

        /// <summary>
        /// Returns an empty list without querying when the build returned null.
        /// </summary>
        public async Task<IEnumerable<EmployeeWorkScheduleObject>> GetAllWorkSchedules(ViewQuerySelectionObject config)
        {
            var query = this.InitQueryForSelection(config);
            if (query == null)
                return new List<EmployeeWorkScheduleObject>();
            return await query.FindAsync();
        }
    }
}
