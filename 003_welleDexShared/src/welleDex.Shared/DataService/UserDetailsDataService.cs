/*
 * Builds Parse queries for user-detail records and the login-history class, and performs sign-in.
 * The two list methods share InitQueryForSelection, which picks a company from the selection
 * settings or the acting user. It then matches users whose base company is that company or whose
 * allowed-company list contains it, expands related pointers, and applies sorting, a row cap and
 * extra equality filters. A null from it means no user or company could be resolved, and callers
 * turn that into an empty list. The single-user lookups repeat the same include set but match on
 * different fields.
 */
using Parse;
using System.Linq;
using System.Threading.Tasks;

using welleDex.Shared.Interfaces;
using welleDex.Shared.Model;
using welleDex.Shared.Common;
using System.Collections.Generic;
using System;

namespace welleDex.Shared.DataService
{
    public class UserDetailsDataService : IUserDetailsDataService
    {
        /// <summary>
        /// Returns null, instead of throwing, when the acting user cannot be read or no company can
        /// be resolved, so callers must check for null. The company is chosen in this order: an
        /// explicit CompanyToFilterWith, then the user's impersonated company, then the user's base
        /// company.
        /// </summary>
        private ParseQuery<UserDetailsObject> InitQueryForSelection(ViewQuerySelectionObject config)
        {
            UserDetailsObject selectedUser;
            ClientCompanyObject selectedCompany = null;

            // Any exception raised while reading config or the current user is logged and ends the
            // method with null, including the one raised when config itself is null.
            try
            {
                // An override user lets the query run on behalf of someone other than the
                // signed-in user.
                selectedUser = config.OverrideWithUser ?? UserAccess.Instance.UserDetails;
            }
            catch(Exception ex)
            {
                AppLogger.Default.Log(Common.LogLevelType.Error, "Error setting current user for fetching user list, message: " + ex.Message);
                return null;
            }            

            if (config.CompanyToFilterWith != null)
            {
                selectedCompany = config.CompanyToFilterWith;
            }
            else
            {
                // Impersonation wins over the base company, so a user acting for another company
                // sees that company's users. Example: base company A and impersonated company B
                // give a query that targets B.
                selectedCompany = selectedUser.ImpersonatedCompany ?? selectedUser.BaseClientCompany;

                // A user with neither an impersonated nor a base company gets null, which
                // GetAllUsers and GetAllUsersForPush turn into an empty list.
                if (selectedCompany == null)
                    return null;
            }

            ParseQuery<UserDetailsObject> q1 = new ParseQuery<UserDetailsObject>();
            // ParseQuery is immutable and each call returns a new query, so the result must be
            // reassigned or the constraint is lost.
            q1 = q1.WhereEqualTo("BaseClientCompany", selectedCompany);

            ParseQuery<UserDetailsObject> q2 = new ParseQuery<UserDetailsObject>();
            // On an array field, a Parse equality constraint matches records whose array contains
            // the value, so this finds users granted access to the company in addition to their
            // own company.
            q2 = q2.WhereEqualTo("AllowedClientCompanies", selectedCompany);

            // Combines the two queries with OR, so a user matches if either condition holds. The
            // includes and every later constraint apply to the combined query.
            var query = ParseExtensions.Or(q2, new[] { q1 });

            // Include fetches the pointed-to objects in the same round trip, and dotted paths
            // reach one level deeper, such as the business units of the base company. Removing an
            // entry leaves that pointer unfetched on the returned objects.
            query = query.Include("BaseClientCompany");
            query = query.Include("BaseClientCompany.BusinessUnits");
            query = query.Include("LinkedEmployee");
            query = query.Include("AllowedBusinessUnits");
            query = query.Include("ImpersonatedCompany");
            query = query.Include("ImpersonatedCompany.LicenseCounts");
            query = query.Include("ImpersonatedCompany.BusinessUnits");
            query = query.Include("AlertsBusinessUnits");
            query = query.Include("EscalationsBusinessUnits");
            query = query.Include("PushClients");
            query = query.Include("CompanyPermissions");
            query = query.Include("CompanyPermissions.Company");
            query = query.Include("BusinessUnitPermissions");
            query = query.Include("BusinessUnitPermissions.Company");
            query = query.Include("BusinessUnitPermissions.BusinessUnit");
            query = query.Include("Notifications");
            query = query.Include("Notifications.ActionOnCompany");
            query = query.Include("Notifications.ActionOnUser");

            // An empty SortField, which is the default in ViewQuerySelectionObject, leaves the
            // server's default order in place.
            if (config.SortField != "")
            {
                if (config.SortDescending)
                    query = query.OrderByDescending(config.SortField);
                else
                    query = query.OrderBy(config.SortField);
            }

            // A FetchLimit of zero or less falls back to 10000. For example, FetchLimit 0 gives
            // Limit(10000) and FetchLimit 50 gives Limit(50).
            query = query.Limit(config.FetchLimit > 0 ? config.FetchLimit : 10000);

            if (config.Filters != null)
            {
                // Each filter adds an equality constraint that is ANDed with the company OR,
                // comparing the named field with the string FieldValue.
                foreach (var f in config.Filters)
                {
                    query = query.WhereEqualTo(f.FieldName, f.FieldValue);
                }
            }

            return query;
        }

        public async Task<IEnumerable<UserDetailsObject>> GetAllUsers(ViewQuerySelectionObject config)
        {
            // Returning an empty list for an unresolved user or company spares callers a null
            // check.
            var query = InitQueryForSelection(config);
            if (query == null)
                return new List<UserDetailsObject>();
            return await query.FindAsync();
        }

        public async Task<IEnumerable<UserDetailsObject>> GetAllUsersForPush(ViewQuerySelectionObject config)
        {
            var query = InitQueryForSelection(config);
            if (query == null)
                return new List<UserDetailsObject>();
            // Narrows the same selection to users whose PushClients field is set.
            return await query.WhereExists("PushClients").FindAsync();
        }

        /// <summary>
        /// Looks up by the UserId field, not by the Parse objectId; GetUserDetailsWithId is the
        /// objectId variant.
        /// </summary>
        public async Task<UserDetailsObject> GetUserDetailsForID(string objId)
        {
            ParseQuery<UserDetailsObject> query = new ParseQuery<UserDetailsObject>().WhereEqualTo("UserId", objId);

            query = query.Include("BaseClientCompany");
            query = query.Include("BaseClientCompany.BusinessUnits");
            query = query.Include("LinkedEmployee");
            query = query.Include("AllowedBusinessUnits");
            query = query.Include("ImpersonatedCompany");
            query = query.Include("ImpersonatedCompany.LicenseCounts");
            query = query.Include("ImpersonatedCompany.BusinessUnits");
            query = query.Include("AlertsBusinessUnits");
            query = query.Include("EscalationsBusinessUnits");
            query = query.Include("PushClients");
            query = query.Include("CompanyPermissions");
            query = query.Include("CompanyPermissions.Company");
            query = query.Include("BusinessUnitPermissions");
            query = query.Include("BusinessUnitPermissions.Company");
            query = query.Include("BusinessUnitPermissions.BusinessUnit");
            query = query.Include("Notifications");
            query = query.Include("Notifications.ActionOnCompany");
            query = query.Include("Notifications.ActionOnUser");

            return await query.FirstAsync();
        }

        /// <summary>
        /// Fetches by objectId through GetAsync, using the same includes as the other single-user
        /// lookups.
        /// </summary>
        public async Task<UserDetailsObject> GetUserDetailsWithId(string objId)
        {
            ParseQuery<UserDetailsObject> query = new ParseQuery<UserDetailsObject>();

            query = query.Include("BaseClientCompany");
            query = query.Include("BaseClientCompany.BusinessUnits");
            query = query.Include("LinkedEmployee");
            query = query.Include("AllowedBusinessUnits");
            query = query.Include("ImpersonatedCompany");
            query = query.Include("ImpersonatedCompany.LicenseCounts");
            query = query.Include("ImpersonatedCompany.BusinessUnits");
            query = query.Include("AlertsBusinessUnits");
            query = query.Include("EscalationsBusinessUnits");
            query = query.Include("PushClients");
            query = query.Include("CompanyPermissions");
            query = query.Include("CompanyPermissions.Company");
            query = query.Include("BusinessUnitPermissions");
            query = query.Include("BusinessUnitPermissions.Company");
            query = query.Include("BusinessUnitPermissions.BusinessUnit");
            query = query.Include("Notifications");
            query = query.Include("Notifications.ActionOnCompany");
            query = query.Include("Notifications.ActionOnUser");

            return await query.GetAsync(objId);
        }

        /// <summary>
        /// Any exception from sign-in, whether from bad credentials or a network failure, is
        /// reported as false, so callers cannot tell the causes apart. On success the Parse SDK
        /// keeps the signed-in user as its current user.
        /// </summary>
        public async Task<bool> PerformUserLogin(string username, string password)
        {
            try
            {
                await ParseUser.LogInAsync(username, password);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns at most 30 login records for the user, newest first by LoginDateTime, with the
        /// company and user pointers expanded.
        /// </summary>
        public async Task<IEnumerable<UserLoginHistoryObject>> GetLoginHistoryForUser(UserDetailsObject user)
        {
            ParseQuery<UserLoginHistoryObject> query = new ParseQuery<UserLoginHistoryObject>().WhereEqualTo("LoginUserDetails", user);

            query = query.Include("BaseClientCompany");
            query = query.Include("LoginUserDetails");

            query = query.OrderByDescending("LoginDateTime");

            query = query.Limit(30);

            return await query.FindAsync();
        }

        /// <summary>
        /// Matches the numeric id against the Level1Access field and returns the first hit, with
        /// the full include set.
        /// </summary>
        public async Task<UserDetailsObject> GetUserDetailsForTelegramId(long telegramId)
        {
            ParseQuery<UserDetailsObject> query = new ParseQuery<UserDetailsObject>().WhereEqualTo("Level1Access", telegramId);

            query = query.Include("BaseClientCompany");
            query = query.Include("BaseClientCompany.BusinessUnits");
            query = query.Include("LinkedEmployee");
            query = query.Include("AllowedBusinessUnits");
            query = query.Include("ImpersonatedCompany");
            query = query.Include("ImpersonatedCompany.LicenseCounts");
            query = query.Include("ImpersonatedCompany.BusinessUnits");
            query = query.Include("AlertsBusinessUnits");
            query = query.Include("EscalationsBusinessUnits");
            query = query.Include("PushClients");
            query = query.Include("CompanyPermissions");
            query = query.Include("CompanyPermissions.Company");
            query = query.Include("BusinessUnitPermissions");
            query = query.Include("BusinessUnitPermissions.Company");
            query = query.Include("BusinessUnitPermissions.BusinessUnit");
            query = query.Include("Notifications");
            query = query.Include("Notifications.ActionOnCompany");
            query = query.Include("Notifications.ActionOnUser");

            return await query.FirstAsync();
        }

        /// <summary>
        /// Compares the given string with MobileNumber by exact equality, so a number stored in a
        /// different format does not match.
        /// </summary>
        public async Task<UserDetailsObject> GetUserDetailsForTelegramNumber(string telegramNumber)
        {
            ParseQuery<UserDetailsObject> query = new ParseQuery<UserDetailsObject>().WhereEqualTo("MobileNumber", telegramNumber);

            query = query.Include("BaseClientCompany");
            query = query.Include("BaseClientCompany.BusinessUnits");
            query = query.Include("LinkedEmployee");
            query = query.Include("AllowedBusinessUnits");
            query = query.Include("ImpersonatedCompany");
            query = query.Include("ImpersonatedCompany.LicenseCounts");
            query = query.Include("ImpersonatedCompany.BusinessUnits");
            query = query.Include("AlertsBusinessUnits");
            query = query.Include("EscalationsBusinessUnits");
            query = query.Include("PushClients");
            query = query.Include("CompanyPermissions");
            query = query.Include("CompanyPermissions.Company");
            query = query.Include("BusinessUnitPermissions");
            query = query.Include("BusinessUnitPermissions.Company");
            query = query.Include("BusinessUnitPermissions.BusinessUnit");
            query = query.Include("Notifications");
            query = query.Include("Notifications.ActionOnCompany");
            query = query.Include("Notifications.ActionOnUser");

            return await query.FirstAsync();
        }
    }
}
