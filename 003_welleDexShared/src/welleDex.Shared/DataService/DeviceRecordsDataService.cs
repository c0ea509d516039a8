/*
 * Builds and runs server queries for device records, limited to what the acting user may see.
 * InitQueryForSelection does the shared work: it resolves the user from the selection object or
 * the UserAccess singleton, adds the company and business-unit constraints, then sorting, a fetch
 * limit and per-field filters. It returns null when no user, company or permitted business unit
 * can be found. Each public method turns that null into an empty list, or adds its own constraints
 * to the shared query before calling FindAsync.
 */
using welleDex.Shared.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using welleDex.Shared.Model;
using Parse;
using welleDex.Shared.Interfaces;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace welleDex.Shared.DataService
{
    public class DeviceRecordsDataService : IDeviceRecordsDataService
    {
        private ParseQuery<DeviceDetailsObject> InitQueryForSelection(ViewQuerySelectionObject config)
        {
            // The user comes from config.OverrideWithUser when that is set; otherwise from the
            // shared UserAccess instance. Any exception while reading it yields a null query, so
            // callers return an empty list rather than fail.
            UserDetailsObject user;
            try
            {
                if (config.OverrideWithUser != null)
                    user = config.OverrideWithUser;
                else
                    user = UserAccess.Instance.UserDetails;
            }
            catch (Exception)
            {
                return null;
            }
            
            var query = new ParseQuery<DeviceDetailsObject>();
            query = query.Include("BaseClientCompany");
            query = query.Include("BusinessUnit");
            query = query.Include("Manager");
            query = query.Include("lastUser");
            query = query.Include("AutoEnrollBusinessUnits");
            query = query.Include("AllowedActivities");
            query = query.Include("lastEmployee");
            query = query.Include("AssignedEmployee");
            query = query.Include("AllowedCompanies");
            query = query.Limit(5000); //remember to have this check on the queries while in the mobile app because we are using this same code there for offline mode cache purpose
            if (!config.OverrideCompanyDefaults)
            {
                //simple company & business unit filter --> can be overidden by the caller
                if (config.CompanyToFilterWith == null)
                {
                    // Company precedence is the caller's CompanyToFilterWith, then the user's
                    // impersonated company, then the user's own company. With none of these there
                    // is no scope, so no devices are returned.
                    if (user.ImpersonatedCompany != null)
                        query = query.WhereEqualTo("BaseClientCompany", user.ImpersonatedCompany);
                    else if (user.BaseClientCompany != null)
                        query = query.WhereEqualTo("BaseClientCompany", user.BaseClientCompany);
                    else
                        return null;
                }
                else
                    query = query.WhereEqualTo("BaseClientCompany", config.CompanyToFilterWith);
            }

            if (!config.OverrideBusinessUnitDefaults)
            {
                // Users who are not special only see business units where their
                // DashboardDevicesAccess is Read, Update or Delete. Any other value drops that
                // unit.
                if (!user.IsSpecialUser)
                {
                    string[] needed = { "Read", "Update", "Delete" };
                    var allowedBuList = user.BusinessUnitPermissionsList.Where(r => needed.Contains(r.DashboardDevicesAccess)).Select(bu => bu.BusinessUnit).ToList();
                    if (config.FilterByBusinessUnits != null)
                    {
                        // The requested units are intersected with the permitted ones by ObjectId.
                        // For example, requested {A, B} and permitted {B, C} give a filter of {B}.
                        // Requested {A} alone gives an empty set and a null query.
                        ObservableCollection<BusinessUnitObject> totalAllowed = new ObservableCollection<BusinessUnitObject>(config.FilterByBusinessUnits.Where(t2 => allowedBuList.Any(t1 => t2.ObjectId == t1.ObjectId)));
                        if (totalAllowed.Count > 0)
                        {
                            List<string> totalAllowedList = totalAllowed.Select(item => item.ObjectId).ToList();
                            query = query.WhereContainedIn("BusinessUnit", totalAllowedList);
                        }
                        else//more complex filter in play --> hide all data since complex combo not available
                            return null;
                    }
                    else
                    {
                        // With no requested units, the filter is every permitted unit. A user with
                        // no permitted unit gets nothing.
                        if (allowedBuList.Count > 0)
                        {
                            List<string> totalAllowedList = allowedBuList.Select(item => item.ObjectId).ToList();
                            query = query.WhereContainedIn("BusinessUnit", totalAllowedList);
                        }
                        else
                            //more complex filter in play --> revert back to ONLY bu check
                            return null;
                    }
                }
                else
                {
                    //Full access
                    if (config.FilterByBusinessUnits != null)
                    {
                        //this can only be the BU selected from the dropdown
                        List<string> filterBuList = config.FilterByBusinessUnits.Select(item => item.ObjectId).ToList();
                        // Special users are constrained only by the units passed in. With none
                        // passed, every business unit in the company is visible.
                        query = query.WhereContainedIn("BusinessUnit", filterBuList);
                    }

                }
            }
            // Sort Field
            if (config.SortField != "")
            {
                // Ordering is added only when SortField is not the empty string.
                if (config.SortDescending)
                    query = query.OrderByDescending(config.SortField);
                else
                    query = query.OrderBy(config.SortField);
            }
            // Fetch Limit
            if (config.FetchLimit > 0)
                query = query.Limit(config.FetchLimit);
            else
                query = query.Limit(10000);

            // Filters combine with AND. Each filter uses the first populated value, in this order:
            // Int32, string, object, partial text. An Int32 of zero or less counts as unset, so
            // these filters cannot match the value 0.
            if (config.Filters != null)
            {
                for (int i = 0; i < config.Filters.Length; i++)
                {
                    if (config.Filters[i].FieldValueInt32 > 0)
                    {
                        query = query.WhereEqualTo(config.Filters[i].FieldName, config.Filters[i].FieldValueInt32);
                    }
                    else if (config.Filters[i].FieldValue != null)
                    {
                        query = query.WhereEqualTo(config.Filters[i].FieldName, config.Filters[i].FieldValue);
                    }
                    else if (config.Filters[i].FieldValueObject != null)
                    {
                        query = query.WhereEqualTo(config.Filters[i].FieldName, config.Filters[i].FieldValueObject);
                    }
                    else if (config.Filters[i].FieldValuePartial != null)
                    {
                        // Partial values are sent as a regular expression with the "i" option, so
                        // they match anywhere in the field and ignore case.
                        query = query.WhereMatches(config.Filters[i].FieldName, config.Filters[i].FieldValuePartial, "i");
                    }
                }
            }
            return query;
        }

        public async Task<IEnumerable<DeviceDetailsObject>> GetAllDevices(ViewQuerySelectionObject config)
        {
            var query = InitQueryForSelection(config);
            if (query == null)
                return new List<DeviceDetailsObject>();
            return await query.FindAsync();
        }
        public async Task<IEnumerable<DeviceDetailsObject>> GetAllDevicesForBuUpdate(ViewQuerySelectionObject config, BusinessUnitObject businessUnit)
        {
            // This flag is written into the caller's config object and stays set after the call
            // returns. Company scoping still applies, but the business-unit permission filter is
            // skipped.
            config.OverrideBusinessUnitDefaults = true; //override BU with bios and just getting devices ..need pointer bu which devices will be updated
            var query = InitQueryForSelection(config);
            if (query == null)
                return new List<DeviceDetailsObject>();
            // Only devices with auto enrolment switched on whose AutoEnrollBusinessUnits
            // references the given unit are returned.
            query = query.WhereEqualTo("EnableAutoEnrollment", true);
            query = query.WhereEqualTo("AutoEnrollBusinessUnits", businessUnit);
            return await query.FindAsync();
        }

        public async Task<IEnumerable<DeviceDetailsObject>> GetAllDevicesForDashboard(ViewQuerySelectionObject config)
        {
            var query = InitQueryForSelection(config);
            if (query == null)
                return new List<DeviceDetailsObject>();
            // WhereNotEqualTo(true) also keeps devices whose HideInDashboard is false or not set.
            // Only devices explicitly marked hidden are excluded.
            query = query.WhereNotEqualTo("HideInDashboard", true);
            query = query.WhereEqualTo("assetStatus", "ACTIVE");
            return await query.FindAsync();
        }


    }
}
