/*
 * Loads job cards from the Parse backend, limited by company and by the business units the user
 * may see. InitQueryForSelection builds a single ParseQuery in a fixed order: it resolves the
 * user, includes related objects, constrains company and business units, applies the deleted flag,
 * then sorts, limits (FetchLimit, or 10000 when that is zero or below), filters fields and bounds
 * StartDate. It returns null whenever the user, the company or the permitted business units cannot
 * be resolved. GetAllJobCards turns that null into an empty list, and GetJobCardWithId turns it
 * into a null card.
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
    public class JobCardsDataService : IJobCardsDataService
    {
        /// <summary>
        /// When includeDeleted is true, the query returns only records flagged deleted, not deleted
        /// and live ones together. When it is false (the default), flagged records are excluded and
        /// records whose DeletedRecord is false or unset are kept.
        /// </summary>
        private ParseQuery<JobCardsObject> InitQueryForSelection(ViewQuerySelectionObject config, bool includeDeleted = false)
        {
            UserDetailsObject user;
            try
            {
                // A null config also ends up in the catch, because reading OverrideWithUser on it
                // throws.
                user = config.OverrideWithUser ?? UserAccess.Instance.UserDetails;
            }
            catch (Exception)
            {
                return null;
            }

            // The dotted paths return nested objects filled in within the same response, such as
            // each employee's business unit and the job type of each template activity.
            var query = new ParseQuery<JobCardsObject>();
            query = query.Include("BaseClientCompany");
            query = query.Include("Template");
            query = query.Include("Location");
            query = query.Include("Location.Parent");
            query = query.Include("BusinessUnit");
            query = query.Include("JobType");
            query = query.Include("JobCategory");
            query = query.Include("Employees");
            query = query.Include("Employees.Employee");
            query = query.Include("Employees.Employee.BusinessUnit");
            query = query.Include("Employees.Employee.WorkSchedule");
            query = query.Include("Employees.Employee.Groups");
            query = query.Include("Activities");
            query = query.Include("Activities.Activity");
            query = query.Include("Activities.RatesCode");
            query = query.Include("Activities.JobType");
            query = query.Include("Activities.JobCategory");
            query = query.Include("Template.Activities");
            query = query.Include("Template.Activities.Activity");
            query = query.Include("Template.Activities.Activity.JobType");
            query = query.Include("Template.Activities.Activity.JobCategory");
            query = query.Include("EmployeeActivities");
            query = query.Include("EmployeeActivities.Employee");
            query = query.Include("EmployeeActivities.Activity");
            query = query.Include("EmployeeActivities.RatesCode");
            query = query.Include("EmployeeActivities.JobType");
            query = query.Include("EmployeeActivities.JobCategory");
            query = query.Include("EmployeeActivities.Location");
            query = query.Include("EmployeeActivities.CapturedByUserDetails");

            // CompanyToFilterWith overrides the user. Otherwise an impersonated company beats the
            // user's own, and with neither there is no query.
            if (config.CompanyToFilterWith == null)
            {
                if (user.ImpersonatedCompany != null)
                    query = query.WhereEqualTo("BaseClientCompany", user.ImpersonatedCompany);
                else if (user.BaseClientCompany != null)
                    query = query.WhereEqualTo("BaseClientCompany", user.BaseClientCompany);
                else
                    return null;
            }
            else
            {
                query = query.WhereEqualTo("BaseClientCompany", config.CompanyToFilterWith);
            }

            // Filter by business units
            if (!user.IsSpecialUser)
            {
                // Only permission rows that grant Read, Update or Delete on job cards count; any
                // other JobCardsAccess value leaves that business unit out.
                var needed = new[] { "Read", "Update", "Delete" };
                var allowedBuList = user.BusinessUnitPermissionsList
                    .Where(r => needed.Contains(r.JobCardsAccess))
                    .Select(bu => bu.BusinessUnit)
                    .ToList();

                if (config.FilterByBusinessUnits != null)
                {
                    // A requested unit is kept only if the user is allowed it, compared by
                    // ObjectId. For example, allowed units A and B with a request for B and C
                    // narrow the query to B, while a request for C alone returns null.
                    var businessUnitFiltered = config.FilterByBusinessUnits.Where(t2 => allowedBuList.Any(t1 => t2.ObjectId == t1.ObjectId)).ToList();
                    if (businessUnitFiltered.Count > 0)
                    {
                        var allowedUnit = businessUnitFiltered.Select(item => item.ObjectId).ToList();
                        query = query.WhereContainedIn("BusinessUnit", allowedUnit);
                    }
                    else
                    {
                        return null;
                    }
                }
                else if (allowedBuList.Count > 0)
                {
                    // With no units requested, the user sees every unit they are permitted.
                    var allowedUnit = allowedBuList.Select(item => item.ObjectId).ToList();
                    query = query.WhereContainedIn("BusinessUnit", allowedUnit);
                }
                else
                {
                    // A regular user with no permitted units gets no query and therefore no cards.
                    return null;
                }
            }
            else if (config.FilterByBusinessUnits != null)
            {
                // Special users skip the permission check: requested units apply as given, and
                // with none requested the business unit is not constrained.
                var businessUnitFiltered = config.FilterByBusinessUnits.Select(item => item.ObjectId).ToList();
                query = query.WhereContainedIn("BusinessUnit", businessUnitFiltered);
            }

            // Deleted record filter
            if (includeDeleted)
                query = query.WhereEqualTo("DeletedRecord", true);
            else
                query = query.WhereNotEqualTo("DeletedRecord", true);

            // Sort
            if (config.SortField != "")
            {
                if (config.SortDescending)
                    query = query.OrderByDescending(config.SortField);
                else
                    query = query.OrderBy(config.SortField);
            }

            // Limits
            if (config.FetchLimit > 0)
                query = query.Limit(config.FetchLimit);
            else
                query = query.Limit(10000);

            if (config.Filters != null)
            {
                for (var i = 0; i < config.Filters.Length; i++)
                {
                    // Each filter adds at most one constraint: FieldValueInt32 if it is above
                    // zero, else FieldValue, else FieldValueObject, else FieldValuePartial as a
                    // case-insensitive regular-expression match.
                    if (config.Filters[i].FieldValueInt32 > 0)
                        query = query.WhereEqualTo(config.Filters[i].FieldName, config.Filters[i].FieldValueInt32);
                    else if (config.Filters[i].FieldValue != null)
                        query = query.WhereEqualTo(config.Filters[i].FieldName, config.Filters[i].FieldValue);
                    else if (config.Filters[i].FieldValueObject != null)
                        query = query.WhereEqualTo(config.Filters[i].FieldName, config.Filters[i].FieldValueObject);
                    else if (config.Filters[i].FieldValuePartial != null)
                        query = query.WhereMatches(config.Filters[i].FieldName, config.Filters[i].FieldValuePartial, "i");
                }
            }

            // Current Month Filter
            if (config.FilterCurrentMonth)
            {
                var now = DateTime.Now;
                // All date bounds apply to StartDate and use the device's local time. Several date
                // options can be active together, and each adds its own bounds. This one starts at
                // midnight on the first of the month and has no upper bound.
                var startCurrent = new DateTime(now.Year, now.Month, 1, 0, 0, 0, DateTimeKind.Local);
                query = query.WhereGreaterThanOrEqualTo("StartDate", startCurrent);
            }

            // Today Filter
            if (config.FilterToday)
            {
                var now = DateTime.Now;
                var startDay = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0, DateTimeKind.Local);
                // The 999 milliseconds stretch the upper bound across the final second, so the
                // whole day is included.
                var endDay = new DateTime(now.Year, now.Month, now.Day, 23, 59, 59, 999, DateTimeKind.Local);
                query = query.WhereGreaterThanOrEqualTo("StartDate", startDay);
                query = query.WhereLessThanOrEqualTo("StartDate", endDay);
            }

            // Days ago Filter
            if (config.FilterDays > 0)
            {
                var now = DateTime.Now;
                var startDay = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0, DateTimeKind.Local);
                var endDay = new DateTime(now.Year, now.Month, now.Day, 23, 59, 59, 999, DateTimeKind.Local);
                // The window starts at midnight FilterDays back and runs through the end of today.
                // For example, FilterDays 7 on the 10th gives the 3rd at 00:00 to the 10th at
                // 23:59:59.999.
                var daysAgo = startDay.AddDays(-config.FilterDays);
                query = query.WhereGreaterThanOrEqualTo("StartDate", daysAgo);
                query = query.WhereLessThanOrEqualTo("StartDate", endDay);
            }

            // Start Date filter
            if (config.FilterStartDate.HasValue)
            {
                var selectedStartDate = config.FilterStartDate.Value;
                // Only the date part counts; the time of day is dropped to midnight.
                var startDay = new DateTime(selectedStartDate.Year, selectedStartDate.Month, selectedStartDate.Day, 0, 0, 0, DateTimeKind.Local);
                query = query.WhereGreaterThanOrEqualTo("StartDate", startDay);
            }

            // End Date filter
            if (config.FilterEndDate.HasValue)
            {
                var selectedEndDate = config.FilterEndDate.Value;
                // The end date is widened to the end of its day, so cards that start at any time
                // that day are kept.
                var endDay = new DateTime(selectedEndDate.Year, selectedEndDate.Month, selectedEndDate.Day, 23, 59, 59, 999, DateTimeKind.Local);
                query = query.WhereLessThanOrEqualTo("StartDate", endDay);
            }

            return query;
        }

        public async Task<IEnumerable<JobCardsObject>> GetAllJobCards(ViewQuerySelectionObject config)
        {
            var query = InitQueryForSelection(config, false);
            if (query == null)
                return new List<JobCardsObject>();
            return await query.FindAsync();
        }

        public async Task<JobCardsObject> GetJobCardWithId(string jobCardId)
        {
            // A fresh config keeps the current user's company and business-unit limits and the
            // deleted filter, so a card outside them is not returned by this lookup.
            var query = InitQueryForSelection(new ViewQuerySelectionObject());
            if (query == null)
                return null;
            return await query.GetAsync(jobCardId);
        }
    }
}
