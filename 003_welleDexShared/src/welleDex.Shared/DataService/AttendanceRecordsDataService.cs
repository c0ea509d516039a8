/*
 * Builds and runs Parse queries for attendance records, scoped to what the current or overriding
 * user may see. InitQueryForSelection does the shared work. It resolves the company, narrows to
 * business units the user holds attendance rights on, and adds employee, date, field and group
 * filters. It can also add a second query for records clocked into allowed business units, then
 * attaches a long Include list, sort and limit. The list methods call it, return an empty list
 * when it yields null, and may add one more constraint before FindAsync. The remaining methods
 * build their own queries with the same include list.
 */
using welleDex.Shared.Common;
using welleDex.Shared.Interfaces;
using welleDex.Shared.Model;
using Parse;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace welleDex.Shared.DataService
{
    /// <summary>
    /// Parse-backed implementation of IAttendanceRecordsDataService; it holds no fields, so each
    /// call builds a fresh query from its arguments and from UserAccess.Instance.
    /// </summary>
    public class AttendanceRecordsDataService : IAttendanceRecordsDataService
    {
        /// <summary>
        /// Returns null whenever the user's access leaves nothing to fetch: no user, no company, or
        /// no permitted business unit. Otherwise it returns a query in which every filter below is
        /// an extra AND condition. When includeExternalClockedIn is true, a second query is added
        /// for records clocked into the user's business units.
        /// </summary>
        ParseQuery<AttendanceRecordObject> InitQueryForSelection(ViewQuerySelectionObject config, bool includeExternalClockedIn = false)
        {
            // Filled from the override user when the config carries one, otherwise from the
            // signed-in user's details.
            UserDetailsObject userDetail;

            // Any exception while reading the user details makes the whole selection return null,
            // which the callers turn into an empty result.
            try
            {
                userDetail = config.OverrideWithUser ?? UserAccess.Instance.UserDetails;
            }
            catch (Exception e)
            {
                return null;
            }

            // Each Where call returns a new query, so every step below reassigns searchFilter
            // rather than changing it in place.
            var searchFilter = new ParseQuery<AttendanceRecordObject>();

            //Lets work out what is the company

            //Unless set to another company
            if (config.CompanyToFilterWith == null)
            {
                //An impersonated user fetches all data of another company
                if (userDetail.ImpersonatedCompany != null)
                {
                    // Company priority is an explicit CompanyToFilterWith first, then the
                    // impersonated company, then the user's own BaseClientCompany; with none of
                    // these there is no company scope and nothing is fetched.
                    searchFilter = searchFilter.WhereEqualTo("BaseClientCompany", userDetail.ImpersonatedCompany);
                }
                else if (userDetail.BaseClientCompany != null)
                {
                    searchFilter = searchFilter.WhereEqualTo("BaseClientCompany", userDetail.BaseClientCompany);
                }
                //ERROR
                else
                {
                    return null;
                }
            }
            //We want to see information for a client/consultant we are assigned to
            else
            {
                searchFilter = searchFilter.WhereEqualTo("BaseClientCompany", config.CompanyToFilterWith);
            }

            //Now lets see the business units aspect
            if (!userDetail.IsSpecialUser)
            {
                // A business unit counts as allowed when either its TimeSheetsAccess or its
                // DashboardAttendanceAccess is one of these three values. For example, a unit with
                // TimeSheetsAccess "Read" is kept whatever its dashboard access is.
                var needed = new[] { "Read", "Update", "Delete" };
                var allowedBuList = userDetail.BusinessUnitPermissionsList.Where(r => needed.Contains(r.TimeSheetsAccess)
                || needed.Contains(r.DashboardAttendanceAccess))
                .Select(bu => bu.BusinessUnit).ToList();

                if (config.FilterByBusinessUnits != null)
                {

                    // Requested units are intersected with allowed ones by ObjectId. For example,
                    // requested {A, B} with allowed {B, C} leaves only B, so a caller cannot widen
                    // access by asking for units it lacks rights on.
                    var filteredBUList = config.FilterByBusinessUnits
                        .Where(t2 => allowedBuList.Any(t1 => t2.ObjectId == t1.ObjectId)).ToList();

                    if (filteredBUList.Count > 0)
                    {
                        var buIdList = filteredBUList.Select(item => (item.ObjectId)).ToList();
                        // The constraint is built from ObjectId strings, not from the business
                        // unit objects themselves.
                        searchFilter = searchFilter.WhereContainedIn("BusinessUnit", buIdList);
                    }
                    else
                    {
                        // Every requested unit was outside the allowed set, so the selection is
                        // treated as empty.
                        return null;
                    }
                }
                //We just want a list of all allowed BUs
                else
                {
                    // With no explicit unit filter, the query spans every allowed unit; a user
                    // with no qualifying permission gets null.
                    if (allowedBuList.Count > 0)
                    {
                        var buIdList = allowedBuList.Select(item => (item.ObjectId)).ToList();
                        searchFilter = searchFilter.WhereContainedIn("BusinessUnit", buIdList);
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            //Special user access
            else
            {
                // Special users skip the permission check entirely: with no unit filter they see
                // every unit of the resolved company, and with one they get exactly the units
                // requested.
                if (config.FilterByBusinessUnits != null)
                {
                    var buIdList = config.FilterByBusinessUnits
                        .Select(item => (item.ObjectId)).ToList();
                    searchFilter = searchFilter.WhereContainedIn("BusinessUnit", buIdList);
                }
            }

            //Finally Handle filter aspects - this may not be set if using IsSpecific fetch by Parse ID and so we ignore it
            if (!string.IsNullOrEmpty(config.FilterEmployeeId))
            {
                // Builds a pointer from the bare id so the match is on the Employee reference
                // without fetching the employee first.
                searchFilter = searchFilter.WhereEqualTo("Employee", ParseObject.CreateWithoutData("Employee", config.FilterEmployeeId));
            }

            // The three employee filters are independent and all apply together. A record must
            // satisfy each one that is set, so combining an id list with a single employee narrows
            // to their overlap.
            if (config.FilterByEmployees != null)
            {
                var empIdList = config.FilterByEmployees
                    .Select(item => (item.ObjectId)).ToList();
                searchFilter = searchFilter.WhereContainedIn("Employee", empIdList);
            }

            if (config.FilterEmployee != null)
            {
                searchFilter = searchFilter.WhereEqualTo("Employee", config.FilterEmployee);
            }

            if (config.FilterCurrentMonth)
            {
                // Month window starts at local midnight on the 1st. For example, on the 15th at
                // 14:00 the lower bound is the 1st at 00:00, and no upper bound is set.
                var now = DateTime.Now;
                var startDate = new DateTime(now.Year, now.Month, 1, 0, 0, 0, DateTimeKind.Local);
                searchFilter = searchFilter.WhereGreaterThanOrEqualTo("StartDateTime", startDate);
            }

            if (config.FilterToday)
            {
                // Covers the whole local calendar day, from 00:00:00 to 23:59:59.999, on
                // StartDateTime.
                var now = DateTime.Now;
                var startDate = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0, DateTimeKind.Local);
                var endDate = new DateTime(now.Year, now.Month, now.Day, 23, 59, 59, 999, DateTimeKind.Local);
                searchFilter = searchFilter.WhereGreaterThanOrEqualTo("StartDateTime", startDate);
                searchFilter = searchFilter.WhereLessThanOrEqualTo("StartDateTime", endDate);
            }

            if (config.FilterDays > 0)
            {
                var now = DateTime.Now;
                // Window runs from midnight FilterDays days ago to the end of today. For example,
                // FilterDays = 7 spans 8 calendar days, today plus the previous seven; zero or
                // negative values add nothing.
                var startDateIdeal = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0, DateTimeKind.Local);
                var endDateIdeal = new DateTime(now.Year, now.Month, now.Day, 23, 59, 59, 999, DateTimeKind.Local);
                var startDate = startDateIdeal.AddDays(-1 * config.FilterDays);
                searchFilter = searchFilter.WhereGreaterThanOrEqualTo("StartDateTime", startDate);
                searchFilter = searchFilter.WhereLessThanOrEqualTo("StartDateTime", endDateIdeal);
            }

            if (config.FilterStartDate != null)
            {
                var startDate = config.FilterStartDate.Value;
                // Any time of day on the given start date is dropped, so the bound is that day's
                // local midnight.
                startDate = new DateTime(startDate.Year, startDate.Month, startDate.Day, 0, 0, 0, DateTimeKind.Local);
                searchFilter = searchFilter.WhereGreaterThanOrEqualTo("StartDateTime", startDate);
            }

            if (config.FilterEndDate != null)
            {
                var endDate = config.FilterEndDate.Value;
                // The end date is pushed to the last millisecond of its day, so records starting
                // at any time on that day are included.
                endDate = new DateTime(endDate.Year, endDate.Month, endDate.Day, 23, 59, 59, 999, DateTimeKind.Local);
                searchFilter = searchFilter.WhereLessThanOrEqualTo("StartDateTime", endDate);
            }

            // Each entry adds an exact-equality condition on the named field, and all of them must
            // hold.
            if (config.Filters != null)
            {
                foreach (var filter in config.Filters)
                {
                    searchFilter = searchFilter.WhereEqualTo(filter.FieldName, filter.FieldValue);
                }
            }

            // The group filters run against Employee, not against the attendance record.
            // FilterByGroups keeps employees who belong to any listed group.
            // FilterByMustHaveGroups keeps those who belong to all of its groups, and when both
            // are set an employee must pass both.
            if (config.FilterByGroups != null && config.FilterByGroups.Count > 0)
            {
                var groupQuery = new ParseQuery<EmployeeObject>();
                groupQuery = groupQuery.Include("Groups");
                groupQuery = groupQuery.WhereContainedIn("Groups", config.FilterByGroups);

                if (config.FilterByMustHaveGroups != null && config.FilterByMustHaveGroups.Count > 0)
                {
                    var mustHaveQuery = new ParseQuery<EmployeeObject>();
                    mustHaveQuery = mustHaveQuery.Include("Groups");
                    mustHaveQuery = mustHaveQuery.WhereContainsAll("Groups", config.FilterByMustHaveGroups);

                    //Need to find employee from the above query, that have the must have groups
                    groupQuery = groupQuery.WhereMatchesKeyInQuery("objectId", "objectId", mustHaveQuery);

                    searchFilter = searchFilter.WhereMatchesQuery("Employee", groupQuery);
                }
                else
                {
                    searchFilter = searchFilter.WhereMatchesQuery("Employee", groupQuery);
                }
            }
            else if (config.FilterByMustHaveGroups != null && config.FilterByMustHaveGroups.Count > 0)
            {
                var groupQuery = new ParseQuery<EmployeeObject>();
                groupQuery = groupQuery.Include("Groups");
                groupQuery = groupQuery.WhereContainsAll("Groups", config.FilterByMustHaveGroups);
                searchFilter = searchFilter.WhereMatchesQuery("Employee", groupQuery);
            }


            // The second query carries no company or group condition; it matches records by their
            // ClockedInBusinessUnits list, plus the same employee, date and field filters as the
            // first.
            if (includeExternalClockedIn)
            {
                var secondfilter = new ParseQuery<AttendanceRecordObject>();

                var needed = new[] { "Read", "Update", "Delete" };
                List<BusinessUnitObject> allowedBuList;
                if (!userDetail.IsSpecialUser)
                {
                    // Same permission rule as the first path. It must be recomputed here because
                    // the earlier list is scoped to the other branch.
                    allowedBuList = userDetail.BusinessUnitPermissionsList.Where(r => needed.Contains(r.TimeSheetsAccess)
                || needed.Contains(r.DashboardAttendanceAccess))
                    .Select(bu => bu.BusinessUnit).ToList();
                }
                else
                {
                    // For special users the allowed set is the target company's units when one is
                    // given, otherwise every unit available to the user. Unlike the first path,
                    // special users are still limited to a concrete unit list here.
                    allowedBuList = config.CompanyToFilterWith != null
                        ? config.CompanyToFilterWith.BusinessUnits.ToList()
                        : userDetail.AllAvailableBusinessUnits;
                }

                if (config.FilterByBusinessUnits != null)
                {

                    // Requested units outside the allowed set are dropped by ObjectId; if none
                    // remain, the whole selection returns null, even though the first query alone
                    // might have matched.
                    var filteredBUList = config.FilterByBusinessUnits
                        .Where(t2 => allowedBuList.Any(t1 => t2.ObjectId == t1.ObjectId)).ToList();

                    if (filteredBUList != null && filteredBUList.Count > 0)
                    {
                        // Unlike the first path, this constraint is given the business unit
                        // objects rather than their ids, because ClockedInBusinessUnits holds
                        // references.
                        secondfilter = secondfilter.WhereContainedIn("ClockedInBusinessUnits", filteredBUList);
                    }
                    else
                    {
                        return null;
                    }
                }
                //We just want a list of all allowed BUs
                else
                {
                    if (allowedBuList.Count > 0)
                    {
                        // With no requested units, any record clocked into one of the allowed
                        // units qualifies.
                        secondfilter = secondfilter.WhereContainedIn("ClockedInBusinessUnits", allowedBuList);
                    }
                    else
                    {
                        return null;
                    }
                }

                //Finally Handle filter aspects - this may not be set if using IsSpecific fetch by Parse ID and so we ignore it
                if (!string.IsNullOrEmpty(config.FilterEmployeeId))
                {
                    // From here on, the employee, date and field filters repeat the first query's
                    // conditions so both branches cover the same employees and time window.
                    secondfilter = secondfilter.WhereEqualTo("Employee", ParseObject.CreateWithoutData("Employee", config.FilterEmployeeId));
                }

                if (config.FilterByEmployees != null)
                {
                    var empIdList = config.FilterByEmployees
                        .Select(item => (item.ObjectId)).ToList();
                    secondfilter = secondfilter.WhereContainedIn("Employee", empIdList);
                }

                if (config.FilterEmployee != null)
                {
                    secondfilter = secondfilter.WhereEqualTo("Employee", config.FilterEmployee);
                }

                // Same local-time windows as in the first query, so both branches cover the same
                // dates.
                if (config.FilterCurrentMonth)
                {
                    var now = DateTime.Now;
                    var startDate = new DateTime(now.Year, now.Month, 1, 0, 0, 0, DateTimeKind.Local);
                    secondfilter = secondfilter.WhereGreaterThanOrEqualTo("StartDateTime", startDate);
                }

                if (config.FilterToday)
                {
                    var now = DateTime.Now;
                    var startDate = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0, DateTimeKind.Local);
                    var endDate = new DateTime(now.Year, now.Month, now.Day, 23, 59, 59, 999, DateTimeKind.Local);
                    secondfilter = secondfilter.WhereGreaterThanOrEqualTo("StartDateTime", startDate);
                    secondfilter = secondfilter.WhereLessThanOrEqualTo("StartDateTime", endDate);
                }

                if (config.FilterDays > 0)
                {
                    var now = DateTime.Now;
                    var startDateIdeal = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0, DateTimeKind.Local);
                    var endDateIdeal = new DateTime(now.Year, now.Month, now.Day, 23, 59, 59, 999, DateTimeKind.Local);
                    var startDate = startDateIdeal.AddDays(-1 * config.FilterDays);
                    secondfilter = secondfilter.WhereGreaterThanOrEqualTo("StartDateTime", startDate);
                    secondfilter = secondfilter.WhereLessThanOrEqualTo("StartDateTime", endDateIdeal);
                }

                if (config.FilterStartDate != null)
                {
                    var startDate = config.FilterStartDate.Value;
                    startDate = new DateTime(startDate.Year, startDate.Month, startDate.Day, 0, 0, 0, DateTimeKind.Local);
                    secondfilter = secondfilter.WhereGreaterThanOrEqualTo("StartDateTime", startDate);
                }

                if (config.FilterEndDate != null)
                {
                    var endDate = config.FilterEndDate.Value;
                    endDate = new DateTime(endDate.Year, endDate.Month, endDate.Day, 23, 59, 59, 999, DateTimeKind.Local);
                    secondfilter = secondfilter.WhereLessThanOrEqualTo("StartDateTime", endDate);
                }

                if (config.Filters != null)
                {
                    foreach (var filter in config.Filters)
                    {
                        // Free-form equality filters are copied too, so each one holds in both
                        // branches.
                        secondfilter = secondfilter.WhereEqualTo(filter.FieldName, filter.FieldValue);
                    }
                }



                // Both queries are passed to ParseExtensions.Or, and its result replaces
                // searchFilter. The includes, sort and limit below are set on that combined query,
                // not on either branch alone.
                searchFilter = ParseExtensions.Or(searchFilter, new List<ParseQuery<AttendanceRecordObject>>
                {
                    secondfilter
                });



            }

            // The Include list pulls in the employee, work schedule and each day's overtime type,
            // the clocking records with their devices and units, and the employee activities.
            // Callers can then read nested data without further fetches.
            searchFilter = searchFilter.Include("BaseClientCompany");
            searchFilter = searchFilter.Include("Employee");
            searchFilter = searchFilter.Include("Employee.BaseClientCompany");
            searchFilter = searchFilter.Include("Employee.BusinessUnit");
            searchFilter = searchFilter.Include("Employee.RatesCode");
            searchFilter = searchFilter.Include("Employee.WorkSchedule");
            searchFilter = searchFilter.Include("Employee.Groups");
            searchFilter = searchFilter.Include("BusinessUnit");
            searchFilter = searchFilter.Include("RatesCode");
            searchFilter = searchFilter.Include("WorkSchedule");
            searchFilter = searchFilter.Include("WorkSchedule.OvertimeTypeMonday");
            searchFilter = searchFilter.Include("WorkSchedule.OvertimeTypeTuesday");
            searchFilter = searchFilter.Include("WorkSchedule.OvertimeTypeWednesday");
            searchFilter = searchFilter.Include("WorkSchedule.OvertimeTypeThursday");
            searchFilter = searchFilter.Include("WorkSchedule.OvertimeTypeFriday");
            searchFilter = searchFilter.Include("WorkSchedule.OvertimeTypeSaturday");
            searchFilter = searchFilter.Include("WorkSchedule.OvertimeTypeSunday");
            searchFilter = searchFilter.Include("WorkSchedule.OvertimeTypePublicHoliday");
            searchFilter = searchFilter.Include("ClockingRecords");
            searchFilter = searchFilter.Include("ClockingRecords.BaseClientCompany");
            searchFilter = searchFilter.Include("ClockingRecords.Employee");
            searchFilter = searchFilter.Include("ClockingRecords.ScannedByUser");
            searchFilter = searchFilter.Include("ClockingRecords.ScannedByUserDetails");
            searchFilter = searchFilter.Include("ClockingRecords.DeviceUsed");
            searchFilter = searchFilter.Include("ClockingRecords.DeviceUsed.BusinessUnit");
            searchFilter = searchFilter.Include("ClockingRecords.BusinessUnit");
            searchFilter = searchFilter.Include("ClockingRecords.RatesCode");
            searchFilter = searchFilter.Include("EmployeeActivities");
            searchFilter = searchFilter.Include("EmployeeActivities.Employee");
            searchFilter = searchFilter.Include("EmployeeActivities.Activity");
            searchFilter = searchFilter.Include("EmployeeActivities.RatesCode");
            searchFilter = searchFilter.Include("EmployeeActivities.JobType");
            searchFilter = searchFilter.Include("EmployeeActivities.JobCategory");
            searchFilter = searchFilter.Include("EmployeeActivities.Location");
            searchFilter = searchFilter.Include("EmployeeActivities.CapturedByUserDetails");
            searchFilter = searchFilter.Include("EmployeeActivities.ScannedByEmployee");
            searchFilter = searchFilter.Include("ClockedInBusinessUnits");
            searchFilter = searchFilter.Include("ClockingRecords.ClockedInBusinessUnit");
            searchFilter = searchFilter.Include("ClockingRecords.ClockedInBusinessUnit.BaseClientCompany");
            searchFilter = searchFilter.Include("ClockingRecords.BusinessUnit.BaseClientCompany");


            // Sorting is applied only when a SortField is supplied, and SortDescending selects the
            // direction.
            if (config.SortField != "")
            {
                searchFilter = config.SortDescending ? searchFilter.OrderByDescending(config.SortField) : searchFilter.OrderBy(config.SortField);
            }

            // A FetchLimit of zero or less falls back to 10000 rows; any positive value is used as
            // given.
            searchFilter = searchFilter.Limit(config.FetchLimit > 0 ? config.FetchLimit : 10000);

            return searchFilter;
        }

        /// <summary>
        /// Returns an empty list instead of querying when the selection resolves to null. Otherwise
        /// it runs the query as built, optionally including records clocked into the user's units.
        /// </summary>
        public async Task<IEnumerable<AttendanceRecordObject>> GetAllRecords(ViewQuerySelectionObject config, bool includeExternalClockedIn = false)
        {
            var query = InitQueryForSelection(config, includeExternalClockedIn);
            if (query == null)
                return new List<AttendanceRecordObject>();


            return await query.FindAsync();
        }

        public async Task<IEnumerable<AttendanceRecordObject>> GetAllRecordsForGroups(ViewQuerySelectionObject config)
        {
            // Built without the clocked-in branch, so only records matching the company and unit
            // scope are considered.
            var query = InitQueryForSelection(config);
            if (query == null)
                return new List<AttendanceRecordObject>();
            // Groups are referenced by pointer from fixed ids; the employee must belong to at
            // least one of these two.
            var mustHaveGroups = new List<GroupsObject>();
            mustHaveGroups.Add((GroupsObject)ParseObject.CreateWithoutData("Groups", "RMLyDVeG4e")); //general
            mustHaveGroups.Add((GroupsObject)ParseObject.CreateWithoutData("Groups", "c2pwWYzbyF")); //submitted timesheets

            // The employee must also belong to this group. The objectId join below makes both
            // conditions apply to the same employee.
            var teamLeadMustHaveGroups = new List<GroupsObject>();
            teamLeadMustHaveGroups.Add((GroupsObject)ParseObject.CreateWithoutData("Groups", "9S7CQMssDB")); //team leads

            var empGroupQuery = new ParseQuery<EmployeeObject>();
            empGroupQuery = empGroupQuery.Include("Groups");
            empGroupQuery = empGroupQuery.WhereContainedIn("Groups", mustHaveGroups);

            var teamLeadGroupQuery = new ParseQuery<EmployeeObject>();
            teamLeadGroupQuery = teamLeadGroupQuery.Include("Groups");
            teamLeadGroupQuery = teamLeadGroupQuery.WhereContainsAll("Groups", teamLeadMustHaveGroups);

            empGroupQuery = empGroupQuery.WhereMatchesKeyInQuery("objectId", "objectId", teamLeadGroupQuery);

            // This adds to any group filters already in config rather than replacing them, so both
            // sets of group conditions must hold.
            query = query.WhereMatchesQuery("Employee", empGroupQuery);


            return await query.FindAsync();
        }

        public async Task<IEnumerable<AttendanceRecordObject>> GetAllLeaveRecords(ViewQuerySelectionObject config)
        {
            // Built without the clocked-in branch, so only records in the resolved company and
            // permitted units are considered.
            var query = InitQueryForSelection(config);
            if (query == null)
                return new List<AttendanceRecordObject>();

            // WhereContains matches a substring, so any AttendanceType value containing LEAVE
            // passes, not only an exact LEAVE.
            query = query.WhereContains("AttendanceType", "LEAVE");


            return await query.FindAsync();
        }


        /// <summary>
        /// Runs the same selection as GetAllRecords with no extra constraint, returning an empty
        /// list when the selection resolves to null.
        /// </summary>
        public async Task<IEnumerable<AttendanceRecordObject>> GetAllRecordsForAttendanceDashboard(ViewQuerySelectionObject config, bool includeExternalClockedIn = false)
        {
            var query = InitQueryForSelection(config, includeExternalClockedIn);
            if (query == null)
                return new List<AttendanceRecordObject>();


            return await query.FindAsync();
        }

        /// <summary>
        /// Fetches by object id with the full include list but with no company or business unit
        /// scoping. GetAsync raises a ParseException when no record has that id.
        /// </summary>
        public async Task<AttendanceRecordObject> GetRecordWithId(string recordId)
        {
            var query = new ParseQuery<AttendanceRecordObject>();

            query = query.Include("BaseClientCompany");
            query = query.Include("Employee");
            query = query.Include("Employee.BaseClientCompany");
            query = query.Include("Employee.BusinessUnit");
            query = query.Include("Employee.RatesCode");
            query = query.Include("Employee.WorkSchedule");
            query = query.Include("Employee.Groups");
            query = query.Include("BusinessUnit");
            query = query.Include("RatesCode");
            query = query.Include("WorkSchedule");
            query = query.Include("WorkSchedule.OvertimeTypeMonday");
            query = query.Include("WorkSchedule.OvertimeTypeTuesday");
            query = query.Include("WorkSchedule.OvertimeTypeWednesday");
            query = query.Include("WorkSchedule.OvertimeTypeThursday");
            query = query.Include("WorkSchedule.OvertimeTypeFriday");
            query = query.Include("WorkSchedule.OvertimeTypeSaturday");
            query = query.Include("WorkSchedule.OvertimeTypeSunday");
            query = query.Include("WorkSchedule.OvertimeTypePublicHoliday");
            query = query.Include("ClockingRecords");
            query = query.Include("ClockingRecords.BaseClientCompany");
            query = query.Include("ClockingRecords.Employee");
            query = query.Include("ClockingRecords.ScannedByUser");
            query = query.Include("ClockingRecords.ScannedByUserDetails");
            query = query.Include("ClockingRecords.DeviceUsed");
            query = query.Include("ClockingRecords.DeviceUsed.BusinessUnit");
            query = query.Include("ClockingRecords.BusinessUnit");
            query = query.Include("ClockingRecords.RatesCode");
            query = query.Include("EmployeeActivities");
            query = query.Include("EmployeeActivities.Employee");
            query = query.Include("EmployeeActivities.Activity");
            query = query.Include("EmployeeActivities.RatesCode");
            query = query.Include("EmployeeActivities.JobType");
            query = query.Include("EmployeeActivities.JobCategory");
            query = query.Include("EmployeeActivities.Location");
            query = query.Include("EmployeeActivities.CapturedByUserDetails");
            query = query.Include("EmployeeActivities.ScannedByEmployee");
            query = query.Include("ClockedInBusinessUnits");
            query = query.Include("ClockingRecords.ClockedInBusinessUnit");
            query = query.Include("ClockingRecords.ClockedInBusinessUnit.BaseClientCompany");
            query = query.Include("ClockingRecords.BusinessUnit.BaseClientCompany");

            return await query.GetAsync(recordId);
        }

        /// <summary>
        /// Returns records whose ClockingRecords relation points to the given clocking id; Parse
        /// equality on an array field matches when the array holds that pointer. This include list
        /// omits Employee.Groups.
        /// </summary>
        public async Task<IEnumerable<AttendanceRecordObject>> GetAttendanceRecordsForClocking(string clockingId)
        {
            var query = new ParseQuery<AttendanceRecordObject>();

            query = query.Include("BaseClientCompany");
            query = query.Include("Employee");
            query = query.Include("Employee.BaseClientCompany");
            query = query.Include("Employee.BusinessUnit");
            query = query.Include("Employee.RatesCode");
            query = query.Include("Employee.WorkSchedule");
            query = query.Include("BusinessUnit");
            query = query.Include("RatesCode");
            query = query.Include("WorkSchedule");
            query = query.Include("WorkSchedule.OvertimeTypeMonday");
            query = query.Include("WorkSchedule.OvertimeTypeTuesday");
            query = query.Include("WorkSchedule.OvertimeTypeWednesday");
            query = query.Include("WorkSchedule.OvertimeTypeThursday");
            query = query.Include("WorkSchedule.OvertimeTypeFriday");
            query = query.Include("WorkSchedule.OvertimeTypeSaturday");
            query = query.Include("WorkSchedule.OvertimeTypeSunday");
            query = query.Include("WorkSchedule.OvertimeTypePublicHoliday");
            query = query.Include("ClockingRecords");
            query = query.Include("ClockingRecords.BaseClientCompany");
            query = query.Include("ClockingRecords.Employee");
            query = query.Include("ClockingRecords.ScannedByUser");
            query = query.Include("ClockingRecords.ScannedByUserDetails");
            query = query.Include("ClockingRecords.DeviceUsed");
            query = query.Include("ClockingRecords.DeviceUsed.BusinessUnit");
            query = query.Include("ClockingRecords.BusinessUnit");
            query = query.Include("ClockingRecords.RatesCode");
            query = query.Include("EmployeeActivities");
            query = query.Include("EmployeeActivities.Employee");
            query = query.Include("EmployeeActivities.Activity");
            query = query.Include("EmployeeActivities.RatesCode");
            query = query.Include("EmployeeActivities.JobType");
            query = query.Include("EmployeeActivities.JobCategory");
            query = query.Include("EmployeeActivities.Location");
            query = query.Include("EmployeeActivities.CapturedByUserDetails");
            query = query.Include("EmployeeActivities.ScannedByEmployee");
            query = query.Include("ClockedInBusinessUnits");
            query = query.Include("ClockingRecords.ClockedInBusinessUnit");
            query = query.Include("ClockingRecords.ClockedInBusinessUnit.BaseClientCompany");
            query = query.Include("ClockingRecords.BusinessUnit.BaseClientCompany");

            // The pointer is built from the bare id, so the clocking record itself is not fetched
            // before matching.
            query = query.WhereEqualTo("ClockingRecords", ParseObject.CreateWithoutData("ClockingRecords", clockingId));

            return await query.FindAsync();
        }


        /// <summary>
        /// Scopes to the impersonated company or else the user's client company, read straight from
        /// UserAccess.Instance. With neither set, the task's result is null rather than an empty
        /// list, so callers must check for null.
        /// </summary>
        public async Task<IEnumerable<AttendanceRecordObject>> GetAttendanceRecordsWithNoStartTime()
        {
            var query = new ParseQuery<AttendanceRecordObject>();

            query = query.Include("BaseClientCompany");
            query = query.Include("Employee");
            query = query.Include("Employee.BaseClientCompany");
            query = query.Include("Employee.BusinessUnit");
            query = query.Include("Employee.RatesCode");
            query = query.Include("Employee.WorkSchedule");
            query = query.Include("BusinessUnit");
            query = query.Include("RatesCode");
            query = query.Include("WorkSchedule");
            query = query.Include("WorkSchedule.OvertimeTypeMonday");
            query = query.Include("WorkSchedule.OvertimeTypeTuesday");
            query = query.Include("WorkSchedule.OvertimeTypeWednesday");
            query = query.Include("WorkSchedule.OvertimeTypeThursday");
            query = query.Include("WorkSchedule.OvertimeTypeFriday");
            query = query.Include("WorkSchedule.OvertimeTypeSaturday");
            query = query.Include("WorkSchedule.OvertimeTypeSunday");
            query = query.Include("WorkSchedule.OvertimeTypePublicHoliday");
            query = query.Include("ClockingRecords");
            query = query.Include("ClockingRecords.BaseClientCompany");
            query = query.Include("ClockingRecords.Employee");
            query = query.Include("ClockingRecords.ScannedByUser");
            query = query.Include("ClockingRecords.ScannedByUserDetails");
            query = query.Include("ClockingRecords.DeviceUsed");
            query = query.Include("ClockingRecords.DeviceUsed.BusinessUnit");
            query = query.Include("ClockingRecords.BusinessUnit");
            query = query.Include("ClockingRecords.RatesCode");
            query = query.Include("EmployeeActivities");
            query = query.Include("EmployeeActivities.Employee");
            query = query.Include("EmployeeActivities.Activity");
            query = query.Include("EmployeeActivities.RatesCode");
            query = query.Include("EmployeeActivities.JobType");
            query = query.Include("EmployeeActivities.JobCategory");
            query = query.Include("EmployeeActivities.Location");
            query = query.Include("EmployeeActivities.CapturedByUserDetails");
            query = query.Include("EmployeeActivities.ScannedByEmployee");
            query = query.Include("ClockedInBusinessUnits");
            query = query.Include("ClockingRecords.ClockedInBusinessUnit");
            query = query.Include("ClockingRecords.ClockedInBusinessUnit.BaseClientCompany");
            query = query.Include("ClockingRecords.BusinessUnit.BaseClientCompany");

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



            // Keeps only records whose StartDateTime is null, within the company scope set above.
            query = query.WhereEqualTo("StartDateTime", null);



            // The limit is fixed at 10000 here; there is no config to override it and no sort.
            query = query.Limit(10000);

            return await query.FindAsync();
        }
    }
}
