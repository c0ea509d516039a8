/*
 * Builds Parse queries over employee records, scoped to the company and business-unit permissions
 * of the signed-in user or of an overriding user, then runs them to return employee lists or a
 * count. Every public method except GetEmployeeDetailsForId starts from InitQueryForSelection.
 * That builder applies company, permission, activity, explicit-id, sort, limit, field and group
 * constraints taken from the ViewQuerySelectionObject. A null from it means the user may see
 * nothing, so callers return an empty list or zero without querying. Otherwise callers add their
 * own constraints, such as position type or the biometric flag, before calling FindAsync or
 * CountAsync.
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
    public class EmployeeDataService : IEmployeeDataService
    {
        /// <summary>
        /// Returns a configured query, or null when the selection must be empty.
        /// forCreatePermissions narrows which access levels qualify a business unit.
        /// skipCompanyFilter changes company scoping so that only special users get a company
        /// constraint.
        /// </summary>
        private ParseQuery<EmployeeObject> InitQueryForSelection(ViewQuerySelectionObject config, PermissionsModule module, bool forCreatePermissions = false, bool skipCompanyFilter = false)
        {
            UserDetailsObject uDetails;

            try
            {
                // An explicit OverrideWithUser takes precedence over the global user. If reading
                // the global details throws, null is returned and callers yield an empty result.
                uDetails = config.OverrideWithUser != null ? config.OverrideWithUser : UserAccess.Instance.UserDetails;
            }
            catch (System.Exception)
            {
                return null;
            }

            ParseQuery<EmployeeObject> query = new ParseQuery<EmployeeObject>();
            // These includes make each listed pointer field come back populated in the results
            // instead of as a bare reference.
            query = query.Include("BaseClientCompany");
            query = query.Include("RatesCode");
            query = query.Include("BusinessUnit");
            query = query.Include("EmployeeTeam");
            query = query.Include("Manager");
            query = query.Include("BiometricRecords");
            query = query.Include("WorkSchedule");
            query = query.Include("Groups");
            query = query.Include("Contracts");
            query = query.Include("JobTitle");

            // With skipCompanyFilter, non-special users get no company constraint here. Special
            // users are limited to the configured company, or else to their impersonated company.
            if (skipCompanyFilter)
            {
                if (uDetails.IsSpecialUser)
                {
                    if (config.CompanyToFilterWith != null)
                    {
                        query = query.WhereEqualTo("BaseClientCompany", config.CompanyToFilterWith);
                    }
                    else
                    {
                        query = query.WhereEqualTo("BaseClientCompany", uDetails.ImpersonatedCompany);
                    }
                }
            }
            else
            {
                // On the normal path the company is chosen in this order: the configured company,
                // then the impersonated company, then the user's own base company. With none of
                // these set, the query is abandoned.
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
                            return null;
                        }
                    }
                }
                else
                {
                    query = query.WhereEqualTo("BaseClientCompany", config.CompanyToFilterWith);
                }
            }

            // Non-special users are limited to business units where the chosen module's access
            // level is in the needed set. Special users skip this step and are limited only by an
            // explicit unit filter, if one is given.
            if (!uDetails.IsSpecialUser)
            {
                // For creation, Read access alone does not qualify. For example, a unit with
                // TimeSheetsAccess "Read" passes a normal TimeSheets listing but not a create
                // check.
                var needed = forCreatePermissions ? new string[] { "Update", "Delete" } : new string[] { "Read", "Update", "Delete" };
                // At most one module branch below can match. A module with no branch leaves this
                // list empty, which later makes the method return null.
                var allowedBuList = new List<BusinessUnitObject>();
                if (module == PermissionsModule.TimeSheets)
                {
                    allowedBuList = uDetails.BusinessUnitPermissionsList
                        .Where(r => needed.Contains(r.TimeSheetsAccess))
                        .Select(bu => bu.BusinessUnit)
                        .ToList();
                }

                if (module == PermissionsModule.EmployeeManagement)
                {
                    allowedBuList = uDetails.BusinessUnitPermissionsList
                        .Where(r => needed.Contains(r.EmployeesAccess))
                        .Select(bu => bu.BusinessUnit)
                        .ToList();
                }

                if (module == PermissionsModule.EmployeeBiometrics)
                {
                    allowedBuList = uDetails.BusinessUnitPermissionsList
                        .Where(r => needed.Contains(r.BiometricsAccess))
                        .Select(bu => bu.BusinessUnit)
                        .ToList();
                }

                if (module == PermissionsModule.EmployeeLeave)
                {
                    allowedBuList = uDetails.BusinessUnitPermissionsList
                        .Where(r => needed.Contains(r.LeaveAccess))
                        .Select(bu => bu.BusinessUnit)
                        .ToList();
                }

                if (module == PermissionsModule.Clocking)
                {
                    allowedBuList = uDetails.BusinessUnitPermissionsList
                        .Where(r => needed.Contains(r.ClockingAccess))
                        .Select(bu => bu.BusinessUnit)
                        .ToList();
                }

                if (module == PermissionsModule.DashboardAttendance)
                {
                    allowedBuList = uDetails.BusinessUnitPermissionsList
                        .Where(r => needed.Contains(r.DashboardAttendanceAccess))
                        .Select(bu => bu.BusinessUnit)
                        .ToList();
                }

                if (module == PermissionsModule.DashboardClocking)
                {
                    allowedBuList = uDetails.BusinessUnitPermissionsList
                        .Where(r => needed.Contains(r.DashboardClockingAccess))
                        .Select(bu => bu.BusinessUnit)
                        .ToList();
                }

                if (module == PermissionsModule.JobCards)
                {
                    allowedBuList = uDetails.BusinessUnitPermissionsList
                        .Where(r => needed.Contains(r.JobCardsAccess))
                        .Select(bu => bu.BusinessUnit)
                        .ToList();
                }

                if (module == PermissionsModule.EmployeeActivities)
                {
                    allowedBuList = uDetails.BusinessUnitPermissionsList
                        .Where(r => needed.Contains(r.EmployeeActivitiesAccess))
                        .Select(bu => bu.BusinessUnit)
                        .ToList();
                }

                if (module == PermissionsModule.DeviceManagement)
                {
                    // DeviceManagement is checked against the DashboardDevicesAccess level.
                    allowedBuList = uDetails.BusinessUnitPermissionsList
                        .Where(r => needed.Contains(r.DashboardDevicesAccess))
                        .Select(bu => bu.BusinessUnit)
                        .ToList();
                }

                if (config.FilterByBusinessUnits != null)
                {
                    // Requested units are intersected with the allowed ones by ObjectId. For
                    // example, requested {A,B} with allowed {B,C} keeps only B. An empty
                    // intersection returns null rather than dropping the filter.
                    var myList = new System.Collections.ObjectModel.ObservableCollection<BusinessUnitObject>(config.FilterByBusinessUnits.Where(t2 => allowedBuList.Any(t1 => t2.ObjectId == t1.ObjectId)));
                    if (myList.Count > 0)
                    {
                        List<string> buIdList = myList.Select(item => item.ObjectId).ToList();
                        query = query.WhereContainedIn("BusinessUnit", buIdList);
                    }
                    else
                    {
                        return null;
                    }
                    
                }
                else
                {
                    // Without a requested unit filter, all allowed units are used, and having no
                    // allowed units means no results.
                    if (allowedBuList.Count > 0)
                    {
                        List<string> buIdList = allowedBuList.Select(item => item.ObjectId).ToList();
                        query = query.WhereContainedIn("BusinessUnit", buIdList);
                    }
                    else
                    {
                        return null;
                    }
                    
                }
            }
            else
            {

                // Special users get a unit constraint only when units are requested, and those
                // units are used without any permission check.
                if(config.FilterByBusinessUnits != null) {
                    List<string> buIdList = config.FilterByBusinessUnits.Select(item => item.ObjectId).ToList();
                    query = query.WhereContainedIn("BusinessUnit", buIdList);
                }
            }
            
            // The two activity flags are tested separately, and each one adds its own condition on
            // ActiveEmployee.
            if (config.FilterActiveOnly == true)
            {
                query = query.WhereEqualTo("ActiveEmployee", true);
            }

            if (config.FilterInActiveOnly == true)
            {
                query = query.WhereEqualTo("ActiveEmployee", false);
            }

            if(config.FilterByEmployees != null) {
                var employeeIdList = config.FilterByEmployees.Select(item => item.ObjectId).ToList();
                // The explicit employee filter matches by objectId, on top of the company and unit
                // constraints already set.
                query = query.WhereContainedIn("objectId", employeeIdList);
            }

            // An empty SortField leaves the result order to the server.
            if (config.SortField != "")
            {
                if(config.SortDescending == true)
                {
                    query = query.OrderByDescending(config.SortField);
                }
                else 
                {
                    query = query.OrderBy(config.SortField);
                }
            }
            
            // A FetchLimit of zero or less falls back to a cap of 1000 rows.
            query = query.Limit(config.FetchLimit > 0 ? config.FetchLimit : 1000);

            if (config.Filters != null)
            {
                for (int i = 0; i < config.Filters.Length; i++)
                {
                    // Filter values "true" and "false", in any letter case, are sent as booleans
                    // so they match boolean columns. For example, "False" becomes false, while "1"
                    // stays the string "1". Each filter adds an equality condition.
                    if(config.Filters[i].FieldValue.ToLower() == "false")
                    {
                        query = query.WhereEqualTo(config.Filters[i].FieldName, false);
                    }
                    else if(config.Filters[i].FieldValue.ToLower() == "true")
                    {
                        query = query.WhereEqualTo(config.Filters[i].FieldName, true);
                    }
                    else
                    {
                        query = query.WhereEqualTo(config.Filters[i].FieldName, config.Filters[i].FieldValue);
                    }
                }
            }

            // Group filtering uses subqueries joined on objectId. f1 matches employees whose
            // Groups hold any of FilterByGroups, and f2 matches those whose Groups hold all of
            // FilterByMustHaveGroups.
            if(config.FilterByGroups != null && config.FilterByGroups.Count > 0) 
            {
                ParseQuery<EmployeeObject> f1 = new ParseQuery<EmployeeObject>();
                f1 = f1.Include("Groups");
                f1 = f1.WhereContainedIn("Groups", config.FilterByGroups);
                if(config.FilterByMustHaveGroups != null && config.FilterByMustHaveGroups.Count > 0)
                {
                    ParseQuery<EmployeeObject> f2 = new ParseQuery<EmployeeObject>();
                    f2 = f2.Include("Groups");
                    f2 = f2.WhereContainsAll("Groups", config.FilterByMustHaveGroups);
                    
                    // Nesting f2 inside f1, and f1 inside the main query, requires both conditions
                    // at once, for example any of {X,Y} and all of {Z}.
                    f1 = f1.WhereMatchesKeyInQuery<EmployeeObject>("objectId", "objectId", f2);
                    query = query.WhereMatchesKeyInQuery<EmployeeObject>("objectId", "objectId", f1);
                }
                else
                {
                    query = query.WhereMatchesKeyInQuery<EmployeeObject>("objectId", "objectId", f1);
                }
            }
            else
            {
                // When only must-have groups are given, f2 alone constrains the main query.
                if(config.FilterByMustHaveGroups != null && config.FilterByMustHaveGroups.Count > 0)
                {
                    ParseQuery<EmployeeObject> f2 = new ParseQuery<EmployeeObject>();
                    f2 = f2.Include("Groups");
                    f2 = f2.WhereContainsAll("Groups", config.FilterByMustHaveGroups);

                    query = query.WhereMatchesKeyInQuery<EmployeeObject>("objectId", "objectId", f2);
                }
            }

            return query;
        }

        public async Task<IEnumerable<EmployeeObject>> GetAllEmployees(ViewQuerySelectionObject config, PermissionsModule module, bool forCreatePermissions = false)
        {
            // A null query means there is no company or no permitted unit, so an empty list is
            // returned without a server call.
            var query = InitQueryForSelection(config, module, forCreatePermissions);
            if (query == null)
                return new List<EmployeeObject>();
            return await query.FindAsync();
        }

        public async Task<IEnumerable<EmployeeObject>> GetAllManagers(ViewQuerySelectionObject config)
        {
            var query = InitQueryForSelection(config, PermissionsModule.EmployeeManagement);
            if (query == null)
                return new List<EmployeeObject>();

            // After the usual scoping, results are restricted to these exact PositionType strings.
            var positionTypes = new string[] { "OWNER", "BU MANAGER", "MANAGER" };
            query = query.WhereContainedIn("PositionType", positionTypes);

            return await query.FindAsync();
        }

        public async Task<IEnumerable<EmployeeObject>> GetAllRecordsForCurrentManager(ViewQuerySelectionObject config)
        {
            var query = InitQueryForSelection(config, PermissionsModule.EmployeeManagement);
            if (query == null)
                return new List<EmployeeObject>();
            
            // This reads the global user details even when config.OverrideWithUser is set. When
            // the workforce filter is disabled, only employees whose Manager is the user's linked
            // employee are returned.
            if (UserAccess.Instance.UserDetails.DashboardWorkforceFilterEnabled == false)
            {
                query = query.WhereEqualTo("Manager", UserAccess.Instance.UserDetails.LinkedEmployee);
            }

            return await query.FindAsync();
        }

        public async Task<IEnumerable<EmployeeObject>> GetAllRecordsWithBiometricsForCurrentManager(ViewQuerySelectionObject config)
        {
            var query = InitQueryForSelection(config, PermissionsModule.EmployeeBiometrics);
            if (query == null)
                return new List<EmployeeObject>();

            if (UserAccess.Instance.UserDetails.DashboardWorkforceFilterEnabled == false)
            {
                query = query.WhereEqualTo("Manager", UserAccess.Instance.UserDetails.LinkedEmployee);
            }

            // A BiometricData value of true limits results to employees flagged as having
            // biometric data.
            query = query.WhereEqualTo("BiometricData", true);

            return await query.FindAsync();
        }

        public async Task<IEnumerable<EmployeeObject>> GetAllRecordsWithBiometrics(ViewQuerySelectionObject config)
        {
            var query = InitQueryForSelection(config, PermissionsModule.EmployeeBiometrics);
            if (query == null)
                return new List<EmployeeObject>();
            query = query.WhereEqualTo("BiometricData", true);

            return await query.FindAsync();
        }

        public async Task<IEnumerable<EmployeeObject>> GetAllActiveRecordsWithoutBiometrics(ViewQuerySelectionObject config, bool forCreatePermissions = false)
        {
            // This sets the flag on the caller's config object, so it stays true for any later use
            // of that same object.
            config.FilterActiveOnly = true;
            var query = InitQueryForSelection(config, PermissionsModule.EmployeeBiometrics, forCreatePermissions);
            if (query == null)
                return new List<EmployeeObject>();
            // Combined with the forced active flag, this returns only active employees whose
            // BiometricData is false.
            query = query.WhereEqualTo("BiometricData", false);

            return await query.FindAsync();
        }

        public async Task<IEnumerable<EmployeeObject>> GetAllRecordsForClockingDashboard(ViewQuerySelectionObject config)
        {
            var query = InitQueryForSelection(config, PermissionsModule.DashboardClocking);
            if (query == null)
                return new List<EmployeeObject>();
            // The clocking dashboard requires both biometric data and an active employee, on top
            // of the DashboardClocking unit scoping.
            query = query.WhereEqualTo("BiometricData", true);
            query = query.WhereEqualTo("ActiveEmployee", true);

            return await query.FindAsync();
        }

        public async Task<IEnumerable<EmployeeObject>> GetAllRecordsForAttendanceDashboard(ViewQuerySelectionObject config)
        {
            var query = InitQueryForSelection(config, PermissionsModule.DashboardAttendance);
            if (query == null)
                return new List<EmployeeObject>();
            query = query.WhereEqualTo("ActiveEmployee", true);

            return await query.FindAsync();
        }

        public async Task<int> GetRecordsCountForAttendanceDashboard(ViewQuerySelectionObject config)
        {
            var query = InitQueryForSelection(config, PermissionsModule.DashboardAttendance);
            if (query == null)
                return 0;
            query = query.WhereEqualTo("ActiveEmployee", true);

            // Counts with the same constraints as GetAllRecordsForAttendanceDashboard, and returns
            // 0 instead of querying when no query can be built.
            return await query.CountAsync();
        }

        /// <summary>
        /// Fetches one employee by objectId with no company, permission or group scoping. It
        /// includes fewer pointer fields than the list queries: Groups, Contracts and JobTitle are
        /// not included.
        /// </summary>
        public async Task<EmployeeObject> GetEmployeeDetailsForId(string objId)
        {
            ParseQuery<EmployeeObject> query = new ParseQuery<EmployeeObject>();
            query = query.Include("BaseClientCompany");
            query = query.Include("RatesCode");
            query = query.Include("BusinessUnit");
            query = query.Include("EmployeeTeam");
            query = query.Include("Manager");
            query = query.Include("BiometricRecords");
            query = query.Include("WorkSchedule");
            return await query.GetAsync(objId);
        }

        public async Task<IEnumerable<EmployeeObject>> GetAllEmployeesForJobCard(ViewQuerySelectionObject config)
        {
            // Passes skipCompanyFilter as true. Special users are then scoped by the configured or
            // impersonated company, while non-special users are scoped only by their
            // EmployeeActivities units.
            var query = InitQueryForSelection(config, PermissionsModule.EmployeeActivities, false, true);
            if (query == null)
                return new List<EmployeeObject>();
            return await query.FindAsync();
        }
    }
}
