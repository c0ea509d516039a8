/*
 * Builds and runs Parse queries for financial periods of one company. The company comes from the
 * config, the impersonated company or the user's client company; when none is found the build
 * returns null and callers return an empty list. Results are sorted by PeriodName unless a sort
 * field is given. Filter values of "true" and "false" are turned into booleans.
 * GetAllFinancialPeriodsWithData adds a count test to keep only periods that have employee monthly
 * records.
 */
using System.Threading.Tasks;
using Parse;
using welleDex.Shared.Common;
using System.Collections.Generic;
using welleDex.Shared.Model;
using welleDex.Shared.Interfaces;

namespace welleDex.Shared.DataService
{
    public class FinancialPeriodsDataService : IFinancialPeriodsDataService
    {
        /// <summary>
        /// Each ParseQuery call returns a new query, so every step reassigns query.
        /// </summary>
        private ParseQuery<FinancialPeriodObject> InitQueryForSelection(ViewQuerySelectionObject config)
        {
            var query = new ParseQuery<FinancialPeriodObject>();
            query = query.Include("BaseClientCompany");

            // An explicit config company wins, then the impersonated company, then the user's
            // client company.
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
                query = config.SortDescending ? query.OrderByDescending(config.SortField) : query.OrderBy(config.SortField);
            }
            else
            {
                // With no sort field given, periods come back in ascending PeriodName order.
                query = query.OrderBy("PeriodName");
            }

            // A FetchLimit of zero or less falls back to 10000 periods.
            if (config.FetchLimit > 0)
                query = query.Limit(config.FetchLimit);
            else
                query = query.Limit(10000);
            
            if (config.Filters != null)
            {
                // The comparison ignores case, so "True" or "FALSE" match Boolean columns; other
                // values are compared as strings. All filters must match together.
                for (int i = 0; i < config.Filters.Length; i++)
                {
                    // Based on sorting, perform direct queries
                    if (config.Filters[i].FieldValue.ToLower() == "false")
                        query = query.WhereEqualTo(config.Filters[i].FieldName, false);
                    else if (config.Filters[i].FieldValue.ToLower() == "true")
                        query = query.WhereEqualTo(config.Filters[i].FieldName, true);
                    else
                        query = query.WhereEqualTo(config.Filters[i].FieldName, config.Filters[i].FieldValue);
                }
            }

            return query;
        }

        public async Task<IEnumerable<FinancialPeriodObject>> GetAllFinancialPeriods(ViewQuerySelectionObject config)
        {
            // Returns an empty list without querying when the build returned null.
            var query = this.InitQueryForSelection(config);
            if (query == null)
                return new List<FinancialPeriodObject>();
            return await query.FindAsync();
        }

        /// <summary>
        /// Fetches all Periods that are currently tied to Employee Monthly Records - used to determine if module data locks are required or not.
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        public async Task<IEnumerable<FinancialPeriodObject>> GetAllFinancialPeriodsWithData(ViewQuerySelectionObject config)
        {
            var query = this.InitQueryForSelection(config);
            if (query == null)
                return new List<FinancialPeriodObject>();
            // A period qualifies only when its CountEmployeeMonthlyRecords field is at least 1; a
            // zero or missing count excludes it.
            return await query.WhereGreaterThan("CountEmployeeMonthlyRecords",0).FindAsync();
        }
    }
}
