/*
 * Builds Parse queries for clocking records that are limited to one company and to the business
 * units a user may see, then runs them, and also looks up the history and attendance records tied
 * to one clocking record. InitQueryForSelection does most of the work. It picks the user, adds the
 * company and business-unit scope, then the employee, field, date and group filters, and can OR in
 * a second query keyed on ClockedInBusinessUnit. Finally it adds includes, a limit and a sort. It
 * returns null when no scope can be set, and both record-fetching methods turn that into an empty
 * list without calling the server. The history and attendance lookups are separate queries that
 * match a pointer to a ClockingRecords object by id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using welleDex.Shared.Common;
using welleDex.Shared.Interfaces;
using welleDex.Shared.Model;
using Parse;
using System.Threading.Tasks;
using static Parse.ParseExtensions;

namespace welleDex.Shared.DataService
{
    public class ClockingRecordsDataService : IClockingRecordsDataService
    {
        /// <summary>
        /// Returns null in three cases: the user details cannot be read, no company can be chosen,
        /// or no permitted business unit is left after filtering. Callers must check for null
        /// before running the query.
        /// </summary>
        private ParseQuery<ClockingRecordsObject> InitQueryForSelection(ViewQuerySelectionObject config, bool includeExternalClockedIn = false)
        {
            UserDetailsObject current = null;

            try
            {
                // OverrideWithUser takes the place of the singleton's current user. Any exception
                // raised while reading the user ends the method with null rather than passing the
                // exception on.
                current = config.OverrideWithUser == null ? UserAccess.Instance.UserDetails : config.OverrideWithUser;
            }
            catch (Exception) { return null; }

            var query = new ParseQuery<ClockingRecordsObject>();

            // The company is chosen in this order: an explicit CompanyToFilterWith, then the
            // user's impersonated company, then the user's own base company. If none of these is
            // set, no query is built.
            if (config.CompanyToFilterWith == null)
            {
                if (current.ImpersonatedCompany != null)
                {
                    query = query.WhereEqualTo("BaseClientCompany", current.ImpersonatedCompany);
                }
                else if (current.BaseClientCompany != null)
                {
                    query = query.WhereEqualTo("BaseClientCompany", current.BaseClientCompany);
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

            // A user who is not special may only see business units whose ClockingAccess or
            // DashboardClockingAccess is Read, Update or Delete. Any other access value leaves
            // that unit out of the allowed list.
            if (!current.IsSpecialUser)
            {
                string[] needed = { "Read", "Update", "Delete" };

                var allowedBuList = current.BusinessUnitPermissionsList
                    .Where(r => needed.Contains(r.ClockingAccess) || needed.Contains(r.DashboardClockingAccess))
                    .Select(bu => bu.BusinessUnit)
                    .ToList();

                // The requested units are intersected with the allowed units by ObjectId. For
                // example, a request for A and C when A and B are allowed queries only A. A
                // request for C alone returns null, so the caller gets no records rather than an
                // unscoped query.
                if (config.FilterByBusinessUnits != null)
                {
                    var filteredBuList = config.FilterByBusinessUnits
                        .Where(t2 => allowedBuList.Any(t1 => t2.ObjectId == t1.ObjectId))
                        .ToList();

                    if (filteredBuList.Count > 0)
                    {
                        var buIdList = filteredBuList.Select(item => item.ObjectId).ToList();
                        query = query.WhereContainedIn("BusinessUnit", buIdList);
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    if (allowedBuList.Count > 0)
                    {
                        var buIdList = allowedBuList.Select(item => item.ObjectId).ToList();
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
                // A special user skips the permission check. The requested units are used as
                // given, and when none are requested the only constraint is the company.
                if (config.FilterByBusinessUnits != null)
                {
                    var buIdList = config.FilterByBusinessUnits.Select(item => item.ObjectId).ToList();
                    query = query.WhereContainedIn("BusinessUnit", buIdList);
                }
            }


            // Each of the three employee filters below is added whenever it is set: a pointer
            // built from an id, a list of ids, or an employee object.
            if (!string.IsNullOrEmpty(config.FilterEmployeeId))
            {
                query = query.WhereEqualTo("Employee", ParseObject.CreateWithoutData("Employee", config.FilterEmployeeId));
            }

            if (config.FilterByEmployees != null)
            {
                var items = config.FilterByEmployees.Select(item => item.ObjectId).ToList();
                query = query.WhereContainedIn("Employee", items);
            }

            if (config.FilterEmployee != null)
            {
                query = query.WhereEqualTo("Employee", config.FilterEmployee);
            }

            if (config.Filters != null)
            {

                // Each entry adds an equality constraint, matching FieldName exactly against
                // FieldValue.
                foreach (var filter in config.Filters)
                {
                    query = query.WhereEqualTo(filter.FieldName, filter.FieldValue);
                }
            }

            if (config.FilterCurrentMonth)
            {
                DateTime currentDay = DateTime.Now;
                // The current-month window runs from 00:00:01 on the 1st to the end of today. For
                // example, on 15 March it runs from 1 March 00:00:01 to 15 March 23:59:59.999.
                DateTime firstDayOfMonth = new DateTime(currentDay.Year, currentDay.Month, 1, 0, 0, 1, DateTimeKind.Local);
                DateTime lastDayOfMonth = new DateTime(currentDay.Year, currentDay.Month, currentDay.Day, 23, 59, 59, 999, DateTimeKind.Local);

                query = query.WhereGreaterThanOrEqualTo("ScannedDateTime", firstDayOfMonth);
                query = query.WhereLessThanOrEqualTo("ScannedDateTime", lastDayOfMonth);
            }

            if (config.FilterToday)
            {
                DateTime currentDay = DateTime.Now;
                DateTime firstDayOfToday = new DateTime(currentDay.Year, currentDay.Month, currentDay.Day, 0, 0, 1, DateTimeKind.Local);
                DateTime lastDayOfToday = new DateTime(currentDay.Year, currentDay.Month, currentDay.Day, 23, 59, 59, 999, DateTimeKind.Local);

                query = query.WhereGreaterThanOrEqualTo("ScannedDateTime", firstDayOfToday);
                query = query.WhereLessThanOrEqualTo("ScannedDateTime", lastDayOfToday);
            }

            if (config.FilterDays > 0)
            {
                DateTime currentDay = DateTime.Now;
                // FilterDays counts today as one of the days. For example, FilterDays = 7 on the
                // 10th gives a start of midnight on the 4th (10 − 6), and the window ends at the
                // end of today.
                DateTime firstDayOfToday = currentDay.Date.AddDays((config.FilterDays - 1) * -1);
                DateTime lastDayOfToday = new DateTime(currentDay.Year, currentDay.Month, currentDay.Day, 23, 59, 59, 999, DateTimeKind.Local);

                query = query.WhereGreaterThanOrEqualTo("ScannedDateTime", firstDayOfToday);
                query = query.WhereLessThanOrEqualTo("ScannedDateTime", lastDayOfToday);
            }

            if (config.FilterStartDate != null)
            {
                DateTime firstDay = config.FilterStartDate.Value;
                // The start date is moved back to midnight of that day. The end date below is
                // moved forward to 23:59:59 of its day, with no milliseconds.
                DateTime firstDayOfToday = new DateTime(firstDay.Year, firstDay.Month, firstDay.Day, 0, 0, 0, DateTimeKind.Local);

                query = query.WhereGreaterThanOrEqualTo("ScannedDateTime", firstDayOfToday);
            }

            if (config.FilterEndDate != null)
            {
                DateTime finalDay = config.FilterEndDate.Value;
                DateTime lastDayOfToday = new DateTime(finalDay.Year, finalDay.Month, finalDay.Day, 23, 59, 59, DateTimeKind.Local);

                query = query.WhereLessThanOrEqualTo("ScannedDateTime", lastDayOfToday);
            }

            // Group filters work through a subquery on employees, and a clocking record matches
            // when its Employee is one of the results. The employee must belong to at least one of
            // FilterByGroups. When FilterByMustHaveGroups is also set, the employee must also hold
            // all of those groups, which is enforced by matching objectId against a second
            // employee query.
            if (config.FilterByGroups != null && config.FilterByGroups.Count > 0)
            {
                var employeeQuery = new ParseQuery<EmployeeObject>();

                employeeQuery = employeeQuery.Include("Groups");
                employeeQuery = employeeQuery.WhereContainedIn("Groups", config.FilterByGroups);

                if (config.FilterByMustHaveGroups != null && config.FilterByMustHaveGroups.Count > 0)
                {
                    var mustHaveGroupsQuery = new ParseQuery<EmployeeObject>();
                    mustHaveGroupsQuery = mustHaveGroupsQuery.Include("Groups");
                    mustHaveGroupsQuery = mustHaveGroupsQuery.WhereContainsAll("Groups", config.FilterByMustHaveGroups);

                    employeeQuery = employeeQuery.WhereMatchesKeyInQuery("objectId", "objectId", mustHaveGroupsQuery);
                    query = query.WhereMatchesQuery("Employee", employeeQuery);
                }
                else
                {
                    query = query.WhereMatchesQuery("Employee", employeeQuery);
                }
            }
            else
            {
                if (config.FilterByMustHaveGroups != null && config.FilterByMustHaveGroups.Count > 0)
                {
                    var employeeQuery = new ParseQuery<EmployeeObject>();
                    employeeQuery = employeeQuery.Include("Groups");
                    employeeQuery = employeeQuery.WhereContainsAll("Groups", config.FilterByMustHaveGroups);
                    query = query.WhereMatchesQuery("Employee", employeeQuery);
                }
            }

            // This second query selects records by ClockedInBusinessUnit rather than by company
            // and BusinessUnit, and is ORed with the main query. As a result, records clocked in
            // at a permitted unit are returned even when their own unit is outside the scope. It
            // repeats the employee, field and date filters but not the group filters.
            if (includeExternalClockedIn)
            {
                var allRecordsQuery = new ParseQuery<ClockingRecordsObject>();

                string[] needed = { "Read", "Update", "Delete" };

                // For a special user, the allowed units are the business units of the explicit
                // company if one was given, otherwise all units available to the user. Everyone
                // else gets the same permission-based list as above. If this list is empty, or its
                // intersection with the requested units is empty, the whole method returns null,
                // even though the main query had already been built.
                var allowedBuList = ((current.IsSpecialUser) ? ((config.CompanyToFilterWith != null) ? config.CompanyToFilterWith.BusinessUnits.ToList() : current.AllAvailableBusinessUnits) : current.BusinessUnitPermissionsList
                    .Where(r => needed.Contains(r.ClockingAccess) || needed.Contains(r.DashboardClockingAccess))
                    .Select(bu => bu.BusinessUnit)
                    .ToList());

                if (config.FilterByBusinessUnits != null)
                {
                    var filteredBuList = config.FilterByBusinessUnits
                        .Where(t2 => allowedBuList.Any(t1 => t2.ObjectId == t1.ObjectId))
                        .ToList();

                    if (filteredBuList != null && filteredBuList.Count > 0)
                    {
                        var buIdList = filteredBuList.Select(item => item.ObjectId).ToList();
                        allRecordsQuery = allRecordsQuery.WhereContainedIn("ClockedInBusinessUnit", buIdList);
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    if (allowedBuList.Count > 0)
                    {
                        var buIdList = allowedBuList.Select(item => item.ObjectId).ToList();
                        allRecordsQuery = allRecordsQuery.WhereContainedIn("ClockedInBusinessUnit", buIdList);
                    }
                    else
                    {
                        return null;
                    }
                }

                if (!string.IsNullOrEmpty(config.FilterEmployeeId))
                {
                    allRecordsQuery = allRecordsQuery.WhereEqualTo("Employee", ParseObject.CreateWithoutData("Employee", config.FilterEmployeeId));
                }

                if (config.FilterByEmployees != null)
                {
                    var items = config.FilterByEmployees.Select(item => item.ObjectId).ToList();
                    allRecordsQuery = allRecordsQuery.WhereContainedIn("Employee", items);
                }

                if (config.FilterEmployee != null)
                {
                    allRecordsQuery = allRecordsQuery.WhereEqualTo("Employee", config.FilterEmployee);
                }

                if (config.Filters != null)
                {

                    foreach (var filter in config.Filters)
                    {
                        allRecordsQuery = allRecordsQuery.WhereEqualTo(filter.FieldName, filter.FieldValue);
                    }
                }

                if (config.FilterCurrentMonth)
                {
                    DateTime currentDay = DateTime.Now;
                    DateTime firstDayOfMonth = new DateTime(currentDay.Year, currentDay.Month, 1, 0, 0, 1, DateTimeKind.Local);
                    DateTime lastDayOfMonth = new DateTime(currentDay.Year, currentDay.Month, currentDay.Day, 23, 59, 59, 999, DateTimeKind.Local);

                    allRecordsQuery = allRecordsQuery.WhereGreaterThanOrEqualTo("ScannedDateTime", firstDayOfMonth);
                    allRecordsQuery = allRecordsQuery.WhereLessThanOrEqualTo("ScannedDateTime", lastDayOfMonth);
                }

                if (config.FilterToday)
                {
                    DateTime currentDay = DateTime.Now;
                    DateTime firstDayOfToday = new DateTime(currentDay.Year, currentDay.Month, currentDay.Day, 0, 0, 1, DateTimeKind.Local);
                    DateTime lastDayOfToday = new DateTime(currentDay.Year, currentDay.Month, currentDay.Day, 23, 59, 59, 999, DateTimeKind.Local);

                    allRecordsQuery = allRecordsQuery.WhereGreaterThanOrEqualTo("ScannedDateTime", firstDayOfToday);
                    allRecordsQuery = allRecordsQuery.WhereLessThanOrEqualTo("ScannedDateTime", lastDayOfToday);
                }

                if (config.FilterDays > 0)
                {
                    DateTime currentDay = DateTime.Now;
                    DateTime firstDayOfToday = currentDay.Date.AddDays((config.FilterDays - 1) * -1);
                    DateTime lastDayOfToday = new DateTime(currentDay.Year, currentDay.Month, currentDay.Day, 23, 59, 59, 999, DateTimeKind.Local);

                    allRecordsQuery = allRecordsQuery.WhereGreaterThanOrEqualTo("ScannedDateTime", firstDayOfToday);
                    allRecordsQuery = allRecordsQuery.WhereLessThanOrEqualTo("ScannedDateTime", lastDayOfToday);
                }

                if (config.FilterStartDate != null)
                {
                    DateTime firstDay = config.FilterStartDate.Value;
                    DateTime firstDayOfToday = new DateTime(firstDay.Year, firstDay.Month, firstDay.Day, 0, 0, 0, DateTimeKind.Local);

                    allRecordsQuery = allRecordsQuery.WhereGreaterThanOrEqualTo("ScannedDateTime", firstDayOfToday);
                }

                if (config.FilterEndDate != null)
                {
                    DateTime finalDay = config.FilterEndDate.Value;
                    DateTime lastDayOfToday = new DateTime(finalDay.Year, finalDay.Month, finalDay.Day, 23, 59, 59, DateTimeKind.Local);

                    allRecordsQuery = allRecordsQuery.WhereLessThanOrEqualTo("ScannedDateTime", lastDayOfToday);
                }

                query = query.Or(allRecordsQuery);
            }

            // Includes make the server return the objects behind these pointers, nested paths such
            // as Employee.BusinessUnit included, so their fields can be read without further
            // fetches.
            query = query.Include("BaseClientCompany");
            query = query.Include("Employee");
            query = query.Include("Employee.BaseClientCompany");
            query = query.Include("Employee.BusinessUnit");
            query = query.Include("Employee.Groups");
            query = query.Include("Employee.WorkSchedule");
            query = query.Include("Manager");
            query = query.Include("RatesCode");
            query = query.Include("WorkSchedule");
            query = query.Include("EmployeeTeam");
            query = query.Include("BusinessUnit");
            query = query.Include("BusinessUnit.BaseClientCompany");
            query = query.Include("ScannedByUser");
            query = query.Include("ScannedByEmployee");
            query = query.Include("ScannedByUserDetails");
            query = query.Include("DeviceUsed");
            query = query.Include("DeviceUsed.BusinessUnit");
            query = query.Include("DeviceUsed.BaseClientCompany");
            query = query.Include("ClockedInBusinessUnit");
            query = query.Include("ClockedInBusinessUnit.BaseClientCompany");

            // A FetchLimit of zero or less falls back to 10000 rows.
            query = query.Limit((config.FetchLimit > 0) ? config.FetchLimit : 10000);

            if (config.SortField != "")
            {
                // The sort is applied only when SortField is not the empty string, and
                // SortDescending chooses its direction.
                query = config.SortDescending ? query.OrderByDescending(config.SortField) : query.OrderBy(config.SortField);
            }

            return query;
        }

        public async Task<IEnumerable<ClockingRecordsObject>> GetAllRecords(ViewQuerySelectionObject config, bool includeExternalClockedIn = false)
        {
            var query = InitQueryForSelection(config, includeExternalClockedIn);
            // A null query means the user has no visible scope, so an empty list is returned and
            // the server is not queried.
            if (query == null)
                return new List<ClockingRecordsObject>();
            return await query.FindAsync();
        }

        public async Task<IEnumerable<ClockingRecordsObject>> GetAllRecordsForCurrentManager(ViewQuerySelectionObject config, bool includeExternalClockedIn = false)
        {
            var query = InitQueryForSelection(config, includeExternalClockedIn);
            if (query == null)
                return new List<ClockingRecordsObject>();

            // When DashboardWorkforceFilterEnabled is false, the results are narrowed to records
            // whose Manager is the current user's linked employee. When it is true, the result is
            // the same as GetAllRecords.
            if (!UserAccess.Instance.UserDetails.DashboardWorkforceFilterEnabled)
            {
                query = query.WhereEqualTo("Manager", UserAccess.Instance.UserDetails.LinkedEmployee);
            }

            return await query.FindAsync();
        }


        /// <summary>
        /// Returns the history entries whose ClockingRecord pointer refers to recordId in the
        /// ClockingRecords class. No company scope, limit or sort is applied.
        /// </summary>
        public async Task<IEnumerable<ClockingRecordsHistoryObject>> GetRecordHistoryForId(string recordId)
        {
            var query = new ParseQuery<ClockingRecordsHistoryObject>();

            query = query.Include("BaseClientCompany");
            query = query.Include("ClockingRecord");
            query = query.Include("Employee");
            query = query.Include("Employee.BaseClientCompany");
            query = query.Include("Employee.BusinessUnit");
            query = query.Include("Employee.RatesCode");
            query = query.Include("BusinessUnit");
            query = query.Include("RatesCode");
            query = query.Include("WorkSchedule");
            query = query.Include("ModifiedByUser");
            query = query.Include("ModifiedByUserDetails");

            query = query.WhereEqualTo("ClockingRecord", ParseObject.CreateWithoutData("ClockingRecords", recordId));

            return await query.FindAsync();
        }

        /// <summary>
        /// Returns the attendance records that reference the given clocking record through their
        /// ClockingRecords field. The included paths let the caller read each linked clocking's
        /// employee, device and unit fields. Like the history lookup, it applies no scope, limit or
        /// sort.
        /// </summary>
        public async Task<IEnumerable<AttendanceRecordObject>> GetAttendanceRecordsForClocking(string clockingId)
        {
            var query = new ParseQuery<AttendanceRecordObject>();

            query = query.Include("BaseClientCompany");
            query = query.Include("Employee");
            query = query.Include("Employee.BaseClientCompany");
            query = query.Include("Employee.BusinessUnit");
            query = query.Include("Employee.RatesCode");
            query = query.Include("Employee.Groups");
            query = query.Include("BusinessUnit");
            query = query.Include("RatesCode");
            query = query.Include("WorkSchedule");
            query = query.Include("ClockingRecords");
            query = query.Include("ClockingRecords.BaseClientCompany");
            query = query.Include("ClockingRecords.Employee");
            query = query.Include("ClockingRecords.ScannedByUser");
            query = query.Include("ClockingRecords.ScannedByUserDetails");
            query = query.Include("ClockingRecords.DeviceUsed");
            query = query.Include("ClockingRecords.DeviceUsed.BusinessUnit");
            query = query.Include("ClockingRecords.BusinessUnit");
            query = query.Include("ClockingRecords.RatesCode");

            query = query.WhereEqualTo("ClockingRecords", ParseObject.CreateWithoutData("ClockingRecords", clockingId));

            return await query.FindAsync();
        }
    }
}
