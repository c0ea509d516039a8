/*
 * Builds and runs Parse queries for client companies. A shared helper scopes the query to one
 * given company, or for users who are not special to their allowed companies. It also adds an
 * active filter, sort, cap and field filters. The two public methods feed selection objects into
 * that helper and return null when it gives no query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using welleDex.Shared.Common;
using welleDex.Shared.Interfaces;
using welleDex.Shared.Model;
using Parse;

namespace welleDex.Shared.DataService
{
    public class ClientCompanyDataService : IClientCompanyDataService
    {

        #region Private Helper Methods

        /// <summary>
        /// Returns null when the user cannot be read, or when a non-special user without a company
        /// filter has no AllowedCompanies list.
        /// </summary>
        private ParseQuery<ClientCompanyObject> InitQueryForSelection(ViewQuerySelectionObject config)
        {
            UserDetailsObject user;
            try
            {
                user = config.OverrideWithUser ?? UserAccess.Instance.UserDetails;
            }
            catch(Exception)
            {
                return null;
            }

            var query = new ParseQuery<ClientCompanyObject>();
            query = query.Include("BusinessUnits");
            query = query.Include("LicenseCounts");

            // With no company given, special users are unrestricted and others are limited to
            // their allowed ids; a given company narrows to exactly that objectId for every user.
            if (config.CompanyToFilterWith == null)
            {
                if(!user.IsSpecialUser)
                {
                    var allowedList = user.AllowedCompanies;

                    if (allowedList != null)
                    {
                        var allowedCompanies = allowedList.Select(allowed => allowed.ObjectId).ToList();

                        query = query.WhereContainedIn<string>("objectId", allowedCompanies);
                    }
                    else
                        return null;
                }
            }
            else
            {
                query = query.WhereEqualTo("objectId", config.CompanyToFilterWith.ObjectId);
            }

            // For companies, "active" means LicenseEnabled is true, not the Archived flag used for
            // business units.
            if (config.FilterActiveOnly == true)
                query = query.WhereEqualTo("LicenseEnabled", true);

            if (config.SortField != "")
            {
                query = config.SortDescending ? query.OrderByDescending(config.SortField) : query.OrderBy(config.SortField);
            }
            else
            {
                query = query.OrderBy("CompanyName");
            }

            // Same cap rule as for business units: 0 or below becomes 10000.
            query = query.Limit(config.FetchLimit > 0 ? config.FetchLimit : 10000);

            if(config.Filters != null)
            {
                foreach (var filter in config.Filters)
                {
                    // "true" and "false", in any case, are sent as booleans, and other values are
                    // matched as strings.
                    if (filter.FieldValue.ToLower () == "false")
                        query = query.WhereEqualTo(filter.FieldName, false);
                    else if (filter.FieldValue.ToLower () == "true")
                        query = query.WhereEqualTo(filter.FieldName, true);
                    else
                        query = query.WhereEqualTo(filter.FieldName, filter.FieldValue);
                }
            }

            return query;
        }
        #endregion

        #region IClientCompanyDataService Implementation

        public async Task<IEnumerable<ClientCompanyObject>> GetAllCompanies()
        {
            // A fresh selection object carries no company, so the result depends only on the
            // user's scope and the object's defaults.
            var query = InitQueryForSelection(new ViewQuerySelectionObject());
            if (query == null)
                return null;
            return await query.FindAsync();
        }

        public async Task<IEnumerable<ClientCompanyObject>> GetAllActiveCompanies(ViewQuerySelectionObject config = null)
        {
            // A passed-in config is changed in place, so the caller's object keeps
            // FilterActiveOnly set to true after the call.
            if (config == null)
                config = new ViewQuerySelectionObject() { FilterActiveOnly= true};
            else
                config.FilterActiveOnly = true;

            var query = InitQueryForSelection(config);
            if (query == null)
                return null;
            return await query.FindAsync();
        }
        #endregion

    }
}
