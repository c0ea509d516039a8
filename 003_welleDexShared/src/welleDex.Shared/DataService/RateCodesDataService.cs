/*
 * Builds and runs a query for rate code records that belong to one company. The company comes from
 * the config or, if none is given, from the current UserAccess session. After that the builder
 * applies an optional sort, a row cap and equality filters. When no company can be found, the
 * builder returns null and GetAllRateCodes returns an empty list.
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
    public class RateCodesDataService : IRateCodesDataService
    {
        /// <summary>
        /// Returns null when neither the config nor the session gives a company.
        /// </summary>
        private ParseQuery<RateCodesObject> InitQueryForSelection(ViewQuerySelectionObject config)
        {
            ParseQuery<RateCodesObject> query = new ParseQuery<RateCodesObject>();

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

            // A FetchLimit of zero or less falls back to 5000 rows.
            query = query.Limit(config.FetchLimit > 0 ? config.FetchLimit : 5000);

            if (config.Filters != null)
            {
                for (int i = 0; i < config.Filters.Length; i++)
                {
                    // "true" and "false", in any letter case, become booleans, and other values
                    // are matched as strings. All filters must match together.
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

        public async Task<IEnumerable<RateCodesObject>> GetAllRateCodes(ViewQuerySelectionObject config)
        {
            var query = InitQueryForSelection(config);
            // A null query means no company scope, so the method returns an empty list.
            if (query == null)
                return new List<RateCodesObject>();
            return await query.FindAsync();
        }
    }
}
