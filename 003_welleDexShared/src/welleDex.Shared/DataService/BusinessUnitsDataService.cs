/*
 * Builds and runs Parse queries for business-unit records, scoped to a company and to what the
 * current user, or an override user, may see. The company comes from the selection, or else from
 * the user's impersonated company. Users who are not special are narrowed to the objectIds of
 * their permitted units. The two listing methods share InitQueryForSelection, while the count,
 * multi-company and ignoring-permissions methods build their own queries from a subset of the same
 * steps. When the user cannot be read, no company can be found or there are no permitted units,
 * the methods return null, or 0 for the count, instead of running a query. Saving is separate and
 * reports its outcome as a bool.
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
    public class BusinessUnitsDataService : IBusinessUnitsDataService
    {
        #region Private Helper Methods

        /// <summary>
        /// Builds the shared listing query, or returns null when no query should run; both listing
        /// methods treat null as "no results" and return it unchanged.
        /// </summary>
        private ParseQuery<BusinessUnitObject> InitQueryForSelection(ViewQuerySelectionObject config)
        {
            UserDetailsObject user;
            try
            {
                // When an override user is given, it replaces the signed-in user for all scoping
                // below; any exception while reading user details stops the build with null.
                user = config.OverrideWithUser ?? UserAccess.Instance.UserDetails;
            }
            catch (Exception)
            {
                return null;
            }

            var query = new ParseQuery<BusinessUnitObject>();
            // Include brings back the company pointer and its business-unit list fetched with each
            // result; Parse queries are immutable, so every builder call's result must be
            // reassigned to query.
            query = query.Include("BaseClientCompany");
            query = query.Include("BaseClientCompany.BusinessUnits");

            // An explicit company wins; otherwise the impersonated company is used, and with
            // neither there is no company scope, so null is returned.
            if (config.CompanyToFilterWith == null)
            {
                if (user.ImpersonatedCompany != null)
                    query = query.WhereEqualTo("BaseClientCompany", user.ImpersonatedCompany);
                else
                    return null;
            }
            else
            {
                query = query.WhereEqualTo("BaseClientCompany", config.CompanyToFilterWith);
            }

            // Special users see every unit of the company; others are restricted to the ids in
            // AllowedBusinessUnits, where a null list gives null but an empty list still builds a
            // query.
            if (!user.IsSpecialUser)
            {
                if (user.AllowedBusinessUnits != null)
                {
                    List<string> allowedBusinessUnits = new List<string> ();
                    foreach(var bu in user.AllowedBusinessUnits)
                    {
                        allowedBusinessUnits.Add(bu.ObjectId);
                    }


                    query = query.WhereContainedIn<string>("objectId",allowedBusinessUnits);
                }
                else
                    return null;
            }

            // For business units, "active" means the Archived column is false.
            if (config.FilterActiveOnly == true)
                query = query.WhereEqualTo("Archived", false);

            // Example: SortField "BUName" with SortDescending true gives descending order; an
            // empty SortField falls back to ascending by BUName.
            if (config.SortField != "")
            {
                query = config.SortDescending ? query.OrderByDescending(config.SortField) : query.OrderBy(config.SortField);
            }
            else
            {
                query = query.OrderBy("BUName");
            }

            // A FetchLimit of 0 or below becomes a cap of 10000; 50 stays 50.
            if (config.FetchLimit > 0)
            {
                query = query.Limit(config.FetchLimit);
            }
            else
            {
                query = query.Limit(10000);
            }

            if (config.Filters != null)
            {
                for (int i = 0; i < config.Filters.Length; i++)
                {
                    // Each filter adds an equality constraint. The values "true" and "false", in
                    // any case, are sent as booleans so they match boolean columns: "False"
                    // becomes false, while "1" stays the string "1".
                    if (config.Filters[i].FieldValue.ToLower () == "false")
                        query = query.WhereEqualTo(config.Filters[i].FieldName, false);
                    else                         if (config.Filters[i].FieldValue.ToLower () == "true")
                        query = query.WhereEqualTo(config.Filters[i].FieldName, true);
                    else
                        query = query.WhereEqualTo(config.Filters[i].FieldName, config.Filters[i].FieldValue);
                }
            }

            return query;
        }
        #endregion

        #region IBusinessUnitsDataService Implementation


        public async Task<IEnumerable<BusinessUnitObject>> GetAllBusinessUnits(ViewQuerySelectionObject config)
        {
            var query = InitQueryForSelection(config);
            if (query == null)
                return null;
            return await query.FindAsync();
        }


        /// <summary>
        /// Only the company is set, so the other selection settings keep the object's defaults, and
        /// permission scoping still goes through the helper.
        /// </summary>
        public async Task<IEnumerable<BusinessUnitObject>> GetAllBusinessUnitsForCompany(ClientCompanyObject company)
        {
            ViewQuerySelectionObject viewInfo = new ViewQuerySelectionObject()
            {
                CompanyToFilterWith=company
            };



            var query = InitQueryForSelection(viewInfo);
            if (query == null)
                return null;
            return await query.FindAsync();
        }

        /// <summary>
        /// Any exception from SaveAsync is caught and turned into false, so callers get no error
        /// detail.
        /// </summary>
        public async Task<bool> SaveBusinessUnit(BusinessUnitObject businessUnit)
        {
            bool success;
            try
            {
                await businessUnit.SaveAsync();
                success = true;
            }
            catch (Exception)
            {
                success = false;
            }
            return success;
        }

        /// <summary>
        /// Scopes to several companies at once and applies no sort, limit or extra filters; a null
        /// company list or an unreadable user gives null.
        /// </summary>
        public async Task <IEnumerable<BusinessUnitObject> > GetBusinessUnitsForCompanies(List<ClientCompanyObject> companies, bool filterActiveOnly = false, UserDetailsObject OverrideWithUser = null)
        {
            if (companies == null)
                return null;
            UserDetailsObject user;
            try
            {
                user = OverrideWithUser ?? UserAccess.Instance.UserDetails;
            }
            catch (Exception)
            {
                return null;
            }
            var query = new ParseQuery<BusinessUnitObject>();

            query = query.Include("BaseClientCompany");
            query = query.Include("BaseClientCompany.BusinessUnits");
            query = query.WhereContainedIn<ClientCompanyObject>("BaseClientCompany", companies);

            if (filterActiveOnly == true)
                query = query.WhereEqualTo("Archived", false);

            if (!user.IsSpecialUser)
            {
                // Keeps only the permissions whose company matches one of the requested companies
                // by ObjectId; for example, with companies A and B and permissions (A, bu1) and
                // (C, bu2), only bu1 is kept.
                var permittedBusinessUnits = user.BusinessUnitPermissions.Where(z => companies.Any(c => c.ObjectId == z.Company.ObjectId)).Select(s=>s.BusinessUnit).ToList();

                // A non-special user with no matching permission gets null rather than a query
                // that returns nothing.
                if (permittedBusinessUnits.Count > 0)
                {
                    List<string> allowedBusinessUnits = new List<string>();
                    foreach (var bu in permittedBusinessUnits)
                    {
                        allowedBusinessUnits.Add(bu.ObjectId);
                    }


                    query = query.WhereContainedIn<string>("objectId", allowedBusinessUnits);
                }
                else
                    return null;
            }


            return await query.FindAsync();
            
        }

        /// <summary>
        /// Counts with the same company and permission scoping as the helper, but without sort,
        /// limit or custom filters; 0 covers every early exit, so it looks the same as a real empty
        /// count.
        /// </summary>
        public async Task<int> GetBusinessUnitsCount(ViewQuerySelectionObject config)
        {
            UserDetailsObject user;
            try
            {
                user = config.OverrideWithUser ?? UserAccess.Instance.UserDetails;
            }
            catch (Exception)
            {
                return 0;
            }

            var query = new ParseQuery<BusinessUnitObject>();

            query = query.Include("BaseClientCompany");

            if (config.CompanyToFilterWith == null)
            {
                if (user.ImpersonatedCompany != null)
                    query = query.WhereEqualTo("BaseClientCompany", user.ImpersonatedCompany);
                else
                    return 0;
            }
            else
            {
                query = query.WhereEqualTo("BaseClientCompany", config.CompanyToFilterWith);
            }

            if (!user.IsSpecialUser)
            {
                // Builds the same objectId restriction as the helper, inline with LINQ.
                if (user.AllowedBusinessUnits != null)
                    query = query.WhereContainedIn("objectId", user.AllowedBusinessUnits.Select(bu => bu.ObjectId).ToList());
                else
                    return 0;
            }

            if (config.FilterActiveOnly == true)
                query = query.WhereEqualTo("Archived", false);

            return await query.CountAsync();
        }



        #endregion

        /// <summary>
        /// Applies company scoping only: no permission, active, sort, limit or field filters are
        /// added, so special and other users get the same result.
        /// </summary>
        public async Task<IEnumerable<BusinessUnitObject>> GetAllBusinessUnitsIgnoringPermissions(ViewQuerySelectionObject config)
        {
            UserDetailsObject user;
            try
            {
                user = config.OverrideWithUser ?? UserAccess.Instance.UserDetails;
            }
            catch (Exception)
            {
                return null;
            }
            var query = new ParseQuery<BusinessUnitObject>();

            query = query.Include("BaseClientCompany");
            query = query.Include("BaseClientCompany.BusinessUnits");

            if (config.CompanyToFilterWith == null)
            {
                if (user.ImpersonatedCompany != null)
                    query = query.WhereEqualTo("BaseClientCompany", user.ImpersonatedCompany);
                else
                    return null;
            }
            else
            {
                query = query.WhereEqualTo("BaseClientCompany", config.CompanyToFilterWith);
            }


            return await query.FindAsync();
        }
    }
}
