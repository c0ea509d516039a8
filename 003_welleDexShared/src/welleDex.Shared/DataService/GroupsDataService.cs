/*
 * Builds and runs the Parse query for employee groups of one company. The user is
 * config.OverrideWithUser when set and otherwise the session user. The company is taken from the
 * config, then the user's impersonated company, then the user's own company. No business-unit
 * scope is applied, and filters are plain string equalities. GetAllRecords returns an empty list
 * whenever the build returns null.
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
    public class GroupsDataService : IGroupsDataService
    {
        /// <summary>
        /// Returns null when the user cannot be read or no company can be found.
        /// </summary>
        private ParseQuery<GroupsObject> InitQueryForSelection(ViewQuerySelectionObject config)
        {
            UserDetailsObject user;
            // Any exception while reading the user ends the build with null, which GetAllRecords
            // turns into an empty list.
            try { user = config.OverrideWithUser ?? UserAccess.Instance.UserDetails; } catch (Exception) { return null; }

            var query = new ParseQuery<GroupsObject>();
            query = query.Include("BaseClientCompany");

            // An explicit config company wins, then the impersonated company, then the user's
            // BaseClientCompany.
            if (config.CompanyToFilterWith == null)
            {
                if (user.ImpersonatedCompany != null)
                {
                    query = query.WhereEqualTo("BaseClientCompany", user.ImpersonatedCompany);
                }
                else if (user.BaseClientCompany != null)
                {
                    query = query.WhereEqualTo("BaseClientCompany", user.BaseClientCompany);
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

            // A FetchLimit of zero or less falls back to 10000 groups.
            query = query.Limit(config.FetchLimit > 0 ? config.FetchLimit : 10000);

            if (config.Filters != null)
            {
                // Each filter adds a string equality on its field; all must match together.
                for (int i = 0; i < config.Filters.Length; i++)
                {
                    // Based on sorting, perform direct queries
                    query = query.WhereEqualTo(config.Filters[i].FieldName, config.Filters[i].FieldValue);
                }
            }

            return query;
        }

        public async Task<IEnumerable<GroupsObject>> GetAllRecords(ViewQuerySelectionObject config)
        {
            // Returns an empty list without querying when the build returned null.
            var query = this.InitQueryForSelection(config);
            if (query == null)
                return new List<GroupsObject>();
            return await query.FindAsync();
        }
    }
}
