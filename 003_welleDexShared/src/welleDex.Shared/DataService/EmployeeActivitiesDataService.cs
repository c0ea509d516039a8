/*
 * Builds and runs server queries for employee activity records, scoped by company and by the
 * user's EmployeeActivitiesAccess permissions. InitQueryForSelection starts from the
 * BusinessUnit-scoped query and adds the deleted-record flag, field filters and StartDateTime
 * windows. When asked for external clock-ins, it builds a second query with the same company,
 * deleted, field and date constraints, but matched on WorkedInBusinessUnit, and ORs the two
 * together. It then adds nested includes, sorting and a limit to the combined query. A null query
 * means no scope could be resolved; the public methods return an empty list or null for it.
 */
using welleDex.Shared.Common;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using welleDex.Shared.Model;
using Parse;
using welleDex.Shared.Interfaces;

namespace welleDex.Shared.DataService
{
    public class EmployeeActivitiesDataService : IEmployeeActivitiesDataService
    {
        private ParseQuery<EmployeeActivityObject> InitQueryForSelection(ViewQuerySelectionObject config, bool includeDeleted = false, bool includeExternalClockedIn = false)
        {
            UserDetailsObject user;
            try
            {
                // The user is taken from the override or the UserAccess singleton. A failure to
                // read it produces a null query.
                if (config.OverrideWithUser != null)
                    user = config.OverrideWithUser;
                else
                    user = UserAccess.Instance.UserDetails;
            }
            catch (Exception)
            {
                return null;
            }

            var query = new ParseQuery<EmployeeActivityObject>();
            //simple company & business unit filter --> these two always apply to this module
            if (config.CompanyToFilterWith == null)
            {
                // Unlike the device query, company scoping here cannot be switched off. The
                // precedence is explicit company, then impersonated company, then own company.
                // With none of these, the result is a null query.
                if (user.ImpersonatedCompany != null)
                    query = query.WhereEqualTo("BaseClientCompany", user.ImpersonatedCompany);
                else if (user.BaseClientCompany != null)
                    query = query.WhereEqualTo("BaseClientCompany", user.BaseClientCompany);
                else
                    return null;
            }
            else
                query = query.WhereEqualTo("BaseClientCompany", config.CompanyToFilterWith);

            // Holds either the main query or the OR of the main and external queries. Includes,
            // sort and limit are added to it afterwards, so they apply to the combined query.
            ParseQuery<EmployeeActivityObject> finalQuery;

            if (!user.IsSpecialUser)
            {
                string[] needed = { "Read", "Update", "Delete" };
                // Non-special users keep only units whose EmployeeActivitiesAccess is Read, Update
                // or Delete.
                var allowedBuList = user.BusinessUnitPermissionsList.Where(r => needed.Contains(r.EmployeeActivitiesAccess)).Select(bu => bu.BusinessUnit).ToList();
                if (config.FilterByBusinessUnits != null)
                {
                    // The requested units are intersected with the permitted ones by ObjectId. For
                    // example, {A, B} against {B, C} leaves {B}. An empty intersection returns
                    // null, so nothing is shown.
                    List<BusinessUnitObject> totalAllowed = config.FilterByBusinessUnits.Where(t2 => allowedBuList.Any(t1 => t2.ObjectId == t1.ObjectId)).ToList();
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
                    // Special users are limited only by the units passed in. With none, the
                    // company filter alone applies.
                    query = query.WhereContainedIn("BusinessUnit", filterBuList);
                }

            }

            // includeDeleted selects only deleted records, not deleted plus live ones. The
            // not-equal branch also keeps records that have no DeletedRecord value.
            if (includeDeleted)
                query = query.WhereEqualTo("DeletedRecord", true);
            else
                query = query.WhereNotEqualTo("DeletedRecord", true);
            if (config.Filters != null)
            {
                for (int i = 0; i < config.Filters.Length; i++)
                {
                    // Each filter uses its first populated value, in this order: Int32 above zero,
                    // string, object, partial text. Partial text is a case-insensitive regex
                    // match.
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
                        query = query.WhereMatches(config.Filters[i].FieldName, config.Filters[i].FieldValuePartial, "i");
                    }
                }
            }

            // filter --> special for this module
            if (config.FilterCurrentMonth)
            {
                // Start of the current local month, with no upper bound. At 15 March 14:00 this
                // gives StartDateTime on or after 1 March 00:00.
                var now = DateTime.Now;
                var startOfMonth = new DateTime(now.Year, now.Month, 1, 0, 0, 0, DateTimeKind.Local);
                query = query.WhereGreaterThanOrEqualTo("StartDateTime", startOfMonth);
            }
            // filter --> special for this module
            if (config.FilterToday)
            {
                // Covers the whole local day, from 00:00:00.000 to 23:59:59.999 inclusive.
                var now = DateTime.Now;
                var startTime = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0, DateTimeKind.Local);
                var endTime = new DateTime(now.Year, now.Month, now.Day, 23, 59, 59, 999, DateTimeKind.Local);

                query = query.WhereGreaterThanOrEqualTo("StartDateTime", startTime);
                query = query.WhereLessThanOrEqualTo("StartDateTime", endTime);
            }
            // The window runs from midnight FilterDays days ago to the end of today. FilterDays =
            // 7 on 15 March gives 8 March 00:00 to 15 March 23:59:59.999, which is eight calendar
            // days. All the date filters combine with AND, so setting several of them narrows the
            // range.
            if (config.FilterDays > 0)
            {
                var now = DateTime.Now;
                var startTime = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0, DateTimeKind.Local);
                var endTime = new DateTime(now.Year, now.Month, now.Day, 23, 59, 59, 999, DateTimeKind.Local);
                var start = startTime.AddDays(config.FilterDays * -1);


                query = query.WhereGreaterThanOrEqualTo("StartDateTime", start);
                query = query.WhereLessThanOrEqualTo("StartDateTime", endTime);
            }
            // The start date is truncated to local midnight, so its whole day is included.
            if (config.FilterStartDate != null)
            {
                var startDate = config.FilterStartDate.Value;
                var startTime = new DateTime(startDate.Year, startDate.Month, startDate.Day, 0, 0, 0, DateTimeKind.Local);
                query = query.WhereGreaterThanOrEqualTo("StartDateTime", startTime);
            }
            if (config.FilterEndDate != null)
            {
                // The end date is widened to the last millisecond of its day, making it inclusive.
                var endDate = config.FilterEndDate.Value;
                var endTime = new DateTime(endDate.Year, endDate.Month, endDate.Day, 23, 59, 59, 999, DateTimeKind.Local);
                query = query.WhereLessThanOrEqualTo("StartDateTime", endTime);
            }

            // The second query finds activities where the employee worked in a permitted unit,
            // even if the record's own BusinessUnit lies outside that scope.
            if (includeExternalClockedIn)
            {
                //this is needed to get those users that clocked in from alt business units --> put it here otherwise it breaks all other report filters

                var query2 = new ParseQuery<EmployeeActivityObject>();
                // The company uses the same precedence as the main query. If none were set, the
                // main query would already have returned null.
                query2 = query2.WhereEqualTo("BaseClientCompany", config.CompanyToFilterWith ?? user.ImpersonatedCompany ?? user.BaseClientCompany);
                // Applies the same deleted-record rule as the main query, so both sides of the OR
                // agree.
                query2 = includeDeleted ? query2.WhereEqualTo("DeletedRecord", true) : query2.WhereNotEqualTo("DeletedRecord", true);
                if (config.Filters != null)
                {
                    for (int i = 0; i < config.Filters.Length; i++)
                    {
                        if (config.Filters[i].FieldValueInt32 > 0)
                            query2 = query2.WhereEqualTo(config.Filters[i].FieldName, config.Filters[i].FieldValueInt32);
                        else if (config.Filters[i].FieldValue != null)
                            query2 = query2.WhereEqualTo(config.Filters[i].FieldName, config.Filters[i].FieldValue);
                        else if (config.Filters[i].FieldValueObject != null)
                            query2 = query2.WhereEqualTo(config.Filters[i].FieldName, config.Filters[i].FieldValueObject);
                        else if (config.Filters[i].FieldValuePartial != null)
                            query2 = query2.WhereMatches(config.Filters[i].FieldName, config.Filters[i].FieldValuePartial, "i");
                    }
                }

                //the same company, deleted and field filters as above, but searching for other BU's by user not itself
                List<BusinessUnitObject> allowedBuList;
                string[] needed = { "Read", "Update", "Delete" };
                // Special users may match any unit of the explicit company, or else any unit in
                // their AllAvailableBusinessUnits. Other users use the same permission rule as the
                // main query.
                if (user.IsSpecialUser)
                {
                    if (config.CompanyToFilterWith != null)
                        allowedBuList = config.CompanyToFilterWith.BusinessUnits.ToList();
                    else
                        allowedBuList = user.AllAvailableBusinessUnits;
                }
                else
                    allowedBuList = user.BusinessUnitPermissionsList.Where(r => needed.Contains(r.EmployeeActivitiesAccess)).Select(bu => bu.BusinessUnit).ToList();
                // Same intersection rule, applied to WorkedInBusinessUnit. An empty result returns
                // null for the whole method, which discards the main query as well.
                if (config.FilterByBusinessUnits != null)
                {
                    var totalAllowed = config.FilterByBusinessUnits.Where(t2 => allowedBuList.Any(t1 => t2.ObjectId == t1.ObjectId)).ToList();
                    if (totalAllowed != null && totalAllowed.Count > 0)
                    {
                        List<string> totalAllowedList = totalAllowed.Select(item => item.ObjectId).ToList();
                        query2 = query2.WhereContainedIn("WorkedInBusinessUnit", totalAllowedList);
                    }
                    else//more complex filter in play --> hide all data since complex combo not available
                        return null;
                }
                else
                {
                    if (allowedBuList.Count > 0)
                    {
                        List<string> totalAllowedList = allowedBuList.Select(item => item.ObjectId).ToList();
                        query2 = query2.WhereContainedIn("WorkedInBusinessUnit", totalAllowedList);
                    }
                    else
                        //more complex filter in play --> revert back to ONLY bu check
                        return null;
                }
                // Here the month window also stops at the end of today, unlike the main query,
                // which has no upper bound.
                if (config.FilterCurrentMonth)
                {
                    var now = DateTime.Now;
                    var startOfMonth = new DateTime(now.Year, now.Month, 1, 0, 0, 1, DateTimeKind.Local);
                    var endTime = new DateTime(now.Year, now.Month, now.Day, 23, 59, 59, 999, DateTimeKind.Local);

                    query2 = query2.WhereGreaterThanOrEqualTo("StartDateTime", startOfMonth);
                    query2 = query2.WhereLessThanOrEqualTo("StartDateTime", endTime);
                }
                // filter --> special for this module
                if (config.FilterToday)
                {
                    var now = DateTime.Now;
                    var startTime = new DateTime(now.Year, now.Month, now.Day, 0, 0, 1, DateTimeKind.Local);
                    var endTime = new DateTime(now.Year, now.Month, now.Day, 23, 59, 59, 999, DateTimeKind.Local);

                    query2 = query2.WhereGreaterThanOrEqualTo("StartDateTime", startTime);
                    query2 = query2.WhereLessThanOrEqualTo("StartDateTime", endTime);
                }
                if (config.FilterDays > 0)
                {
                    var now = DateTime.Now;
                    // Midnight today minus FilterDays. For example, 3 on 15 March gives 12 March
                    // 00:00.
                    var start = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0, DateTimeKind.Local).AddDays(config.FilterDays * -1);
                    var endTime = new DateTime(now.Year, now.Month, now.Day, 23, 59, 59, 999, DateTimeKind.Local);

                    query2 = query2.WhereGreaterThanOrEqualTo("StartDateTime", start);
                    query2 = query2.WhereLessThanOrEqualTo("StartDateTime", endTime);
                }
                if (config.FilterStartDate != null)
                {
                    var startDate = config.FilterStartDate.Value;
                    var startTime = new DateTime(startDate.Year, startDate.Month, startDate.Day, 0, 0, 0, DateTimeKind.Local);
                    query2 = query2.WhereGreaterThanOrEqualTo("StartDateTime", startTime);
                }
                if (config.FilterEndDate != null)
                {
                    var endDate = config.FilterEndDate.Value;
                    var endTime = new DateTime(endDate.Year, endDate.Month, endDate.Day, 23, 59, 59, DateTimeKind.Local);
                    query2 = query2.WhereLessThanOrEqualTo("StartDateTime", endTime);
                }
                // A record is returned if it meets every constraint of either query. In practice
                // that means it lies in a permitted BusinessUnit or was worked in a permitted
                // WorkedInBusinessUnit, and passes that query's date and field filters.
                finalQuery = query.Or(new ParseQuery<EmployeeActivityObject>[] { query2 });
            }
            else
                finalQuery = query;

            // Dotted paths pull in nested pointers, such as the job card's location or the
            // employee's schedule, in the same request. Callers can then read them without extra
            // fetches.
            finalQuery = finalQuery.Include("BaseClientCompany");
            finalQuery = finalQuery.Include("Location");
            finalQuery = finalQuery.Include("BusinessUnit");
            finalQuery = finalQuery.Include("RatesCode");
            finalQuery = finalQuery.Include("JobType");
            finalQuery = finalQuery.Include("JobCategory");
            finalQuery = finalQuery.Include("CapturedByUserDetails");
            finalQuery = finalQuery.Include("ModifiedByUserDetails");
            finalQuery = finalQuery.Include("JobCard");
            finalQuery = finalQuery.Include("JobCard.Location");
            finalQuery = finalQuery.Include("JobCard.BusinessUnit");
            finalQuery = finalQuery.Include("JobCard.JobType");
            finalQuery = finalQuery.Include("JobCard.JobCategory");
            finalQuery = finalQuery.Include("JobCard.EmployeeActivities");
            finalQuery = finalQuery.Include("AttendanceRecord");
            finalQuery = finalQuery.Include("AttendanceRecord.EmployeeActivities");
            finalQuery = finalQuery.Include("Employee");
            finalQuery = finalQuery.Include("Employee.BusinessUnit");
            finalQuery = finalQuery.Include("Employee.WorkSchedule");
            finalQuery = finalQuery.Include("Employee.Groups");
            finalQuery = finalQuery.Include("Activity");
            finalQuery = finalQuery.Include("Activity.RatesCode");
            finalQuery = finalQuery.Include("Activity.JobType");
            finalQuery = finalQuery.Include("Activity.JobCategory");
            finalQuery = finalQuery.Include("ScannedByEmployee");
            finalQuery = finalQuery.Include("WorkedInBusinessUnit");
            finalQuery = finalQuery.Include("WorkedInBusinessUnit.BaseClientCompany");
            finalQuery = finalQuery.Include("DeviceUsed");
            finalQuery = finalQuery.Include("DeviceUsed.BusinessUnit");
            finalQuery = finalQuery.Include("DeviceUsed.BaseClientCompany");

            // Sort Field
            if (config.SortField != "")
            {
                // Ordering is added only when SortField is not the empty string. It applies to the
                // OR result as a whole.
                if (config.SortDescending)
                    finalQuery = finalQuery.OrderByDescending(config.SortField);
                else
                    finalQuery = finalQuery.OrderBy(config.SortField);
            }
            // Fetch Limit
            if (config.FetchLimit > 0)
                finalQuery = finalQuery.Limit(config.FetchLimit);
            else
                finalQuery = finalQuery.Limit(10000);

            return finalQuery;
        }

        public async Task<IEnumerable<EmployeeActivityObject>> GetAllEmployeeActivities(ViewQuerySelectionObject config, bool includeExternalClockedIn = false)
        {
            // Only includeExternalClockedIn is passed through. includeDeleted keeps its default of
            // false, so deleted records are never returned here.
            var query = InitQueryForSelection(config, includeExternalClockedIn: includeExternalClockedIn);
            if (query == null)
                return new List<EmployeeActivityObject>();
            return await query.FindAsync();
        }

        public async Task<EmployeeActivityObject> GetEmployeeActivityForId(string objectId)
        {
            // A fresh selection object is used, so the lookup is scoped by the current user's
            // company and permitted business units. An id outside that scope is not found. If no
            // scope can be resolved, the method returns null.
            var query = InitQueryForSelection(new ViewQuerySelectionObject());
            if (query == null)
                return null;
            return await query.GetAsync(objectId);
        }
    }
}
