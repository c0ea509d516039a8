/*
 * Builds and runs a query for overtime type records that belong to one company.
 * InitQueryForSelection turns a ViewQuerySelectionObject into a query in a fixed order: company
 * scope, optional sort, row cap, then equality filters. GetAllOvertimeTypes runs that query. The
 * builder returns null when the user cannot be read or no company can be found, and in that case
 * the public method returns an empty list without calling the server.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Parse;

using welleDex.Shared.Common;
using welleDex.Shared.Model;
using welleDex.Shared.Interfaces;

namespace welleDex.Shared.DataService
{
    public class OvertimeTypesDataService : IOvertimeTypesDataService
    {
        /// <summary>
        /// Returns null when no company scope can be set, so every caller must check for null
        /// before running the query.
        /// </summary>
        private ParseQuery<OvertimeTypeObject> InitQueryForSelection(ViewQuerySelectionObject config)
        {
            UserDetailsObject user = null;
            try
            {
                // An explicit OverrideWithUser takes priority over the signed-in user, and any
                // exception while reading the user counts as having no scope.
                user = config.OverrideWithUser == null ? UserAccess.Instance.UserDetails : config.OverrideWithUser;
            }
            catch (Exception)
            {
                return null;
            }

            ParseQuery<OvertimeTypeObject> query = new ParseQuery<OvertimeTypeObject>();

            // Include makes the server return the full company object in place of a bare pointer.
            query = query.Include("BaseClientCompany");

            // The scope is chosen in this order: the company passed in the config, then the user's
            // impersonated company, then the user's own company, and null if there is none.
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
                    return null;
                }
            }
            else
            {
                query = query.WhereEqualTo("BaseClientCompany", config.CompanyToFilterWith);
            }

            // An empty SortField leaves the server's default order in place.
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

            // A FetchLimit of zero or less falls back to 5000 rows, so 0 gives 5000 and 200 gives
            // 200.
            query = query.Limit(config.FetchLimit > 0 ? config.FetchLimit : 5000);

            if (config.Filters != null)
            {
                for (int i = 0; i < config.Filters.Length; i++)
                {
                    // The text values "true" and "false", in any letter case, become booleans so
                    // they can match boolean columns, and any other value is compared as a string.
                    // All filters must match together.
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

        public async Task<IEnumerable<OvertimeTypeObject>> GetAllOvertimeTypes(ViewQuerySelectionObject config)
        {
            var query = InitQueryForSelection(config);
            // A null query means no company scope, so the method returns an empty list and does
            // not run an unscoped fetch.
            if (query == null)
                return new List<OvertimeTypeObject>();
            return await query.FindAsync();
        }

    }
}
