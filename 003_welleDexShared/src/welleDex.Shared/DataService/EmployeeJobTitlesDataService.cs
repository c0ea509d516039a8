/*
 * Lists employee job titles for one company, using a Parse query built by InitQueryForSelection
 * and run by GetAllJobTitles. The builder scopes by company, taking the configured company first,
 * then the impersonated one, then the user's own. It also applies sort, limit and equality
 * filters. When no company applies it returns null, which the caller turns into an empty list.
 * Unlike the employee queries, no business-unit permissions are checked here.
 */
using Parse;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using welleDex.Shared.Model;
using welleDex.Shared.Interfaces;
using welleDex.Shared.Common;

namespace welleDex.Shared.DataService
{
    public class EmployeeJobTitlesDataService : IEmployeeJobTitlesDataService
    {
        private ParseQuery<EmployeeJobTitleObject> InitQueryForSelection(ViewQuerySelectionObject config)
        {
            UserDetailsObject uDetails;

            try
            {
                // If reading the user details throws, the method returns null, which leads to an
                // empty list.
                uDetails = config.OverrideWithUser != null ? config.OverrideWithUser : UserAccess.Instance.UserDetails;
            }
            catch (System.Exception)
            {
                return null;
            }

            ParseQuery<EmployeeJobTitleObject> query = new ParseQuery<EmployeeJobTitleObject>();
            query = query.Include("BaseClientCompany");

            if (config.CompanyToFilterWith == null)
            {
                if (uDetails.ImpersonatedCompany != null)
                {
                    query = query.WhereEqualTo("BaseClientCompany", uDetails.ImpersonatedCompany);
                }
                else
                {
                    if (uDetails.BaseClientCompany != null)
                    {
                        query = query.WhereEqualTo("BaseClientCompany", uDetails.BaseClientCompany);
                    }
                    else
                    {
                        // With no company to scope by, no query is built at all.
                        return null;
                    }
                }
            }
            else
            {
                query = query.WhereEqualTo("BaseClientCompany", config.CompanyToFilterWith);
            }
            
            if (config.SortField != "")
            {
                if (config.SortDescending == true)
                {
                    query = query.OrderByDescending(config.SortField);
                }
                else
                {
                    query = query.OrderBy(config.SortField);
                }
            }
            // The default cap here is 5000 rows when FetchLimit is zero or less.
            query = query.Limit(config.FetchLimit > 0 ? config.FetchLimit : 5000);

            if (config.Filters != null)
            {
                for (int i = 0; i < config.Filters.Length; i++)
                {
                    // "true" and "false" in any letter case are sent as booleans. For example,
                    // "TRUE" matches a boolean true column, while any other value is compared as a
                    // string.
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

        public async Task<IEnumerable<EmployeeJobTitleObject>> GetAllJobTitles(ViewQuerySelectionObject config)
        {
            var query = InitQueryForSelection(config);
            if (query == null)
                return new List<EmployeeJobTitleObject>();
            return await query.FindAsync();
        }
    }
}
