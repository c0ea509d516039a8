/*
 * Builds and runs Parse queries for employee leave records, scoped to the current user or to
 * config.OverrideWithUser. InitQueryForSelection turns one ViewQuerySelectionObject into one query
 * in stages: pointer includes, company scope, business-unit permission scope, employee filters,
 * sort and limit, field filters, leave-date windows, start-date bounds, and group membership via
 * employee subqueries. It returns null when it cannot work out a user, a company or at least one
 * permitted business unit. Both public methods turn that null into an empty list without
 * contacting the server. GetAllProcessedRecords adds one more constraint before running the same
 * query.
 */
using welleDex.Shared.Model;
using Parse;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using welleDex.Shared.Interfaces;
using welleDex.Shared.Common;

namespace welleDex.Shared.DataService
{
    public class EmployeeLeaveDataService : IEmployeeLeaveDataService
    {
        /// <summary>
        /// Each ParseQuery method returns a new query instead of changing the one it is called on,
        /// so every step reassigns query; a call whose result is not assigned has no effect.
        /// </summary>
        private ParseQuery<EmployeeLeaveObject> InitQueryForSelection(ViewQuerySelectionObject config)
        {
            UserDetailsObject user;
            // Any exception while reading the user, for example before UserAccess has loaded
            // details, ends the build with null, which callers treat as an empty result.
            try { user = config.OverrideWithUser ?? UserAccess.Instance.UserDetails; } catch (Exception) { return null; }

            // Include makes the server return these pointer targets inline, so callers can read
            // Employee.WorkSchedule, Employee.Groups and the others without separate fetches; a
            // dotted path follows the pointer chain.
            var query = new ParseQuery<EmployeeLeaveObject>();
            query = query.Include("BaseClientCompany");
            query = query.Include("Employee");
            query = query.Include("Employee.WorkSchedule");
            query = query.Include("Employee.Groups");
            query = query.Include("BusinessUnit");
            query = query.Include("RatesCode");
            query = query.Include("AttendanceRecords");

            // Company precedence: an explicit config company wins, then the user's impersonated
            // company, then the user's own company.
            if (config.CompanyToFilterWith == null)
            {
                if (user.ImpersonatedCompany != null)
                {
                    query = query.WhereEqualTo("BaseClientCompany", user.ImpersonatedCompany);
                }
                else if (user.BaseClientCompany != null)
                {
                    query = query.WhereEqualTo("BaseClientCompany", user.BaseClientCompany);
                }
                else
                {
                    // Cannot qualify, should never go here.
                    return null;
                }
            }
            else
            {
                query = query.WhereEqualTo("BaseClientCompany", config.CompanyToFilterWith);
            }
                        
            if (!user.IsSpecialUser)
            {
                // A business unit counts as permitted when its LeaveAccess is any of these three
                // values; an entry with any other value, or none, is left out.
                string[] needed = { "Read", "Update", "Delete" };
                // Each permission entry contributes its BusinessUnit, so allowedBuList holds only
                // units this user may see leave for.
                List<BusinessUnitObject> allowedBuList = user.BusinessUnitPermissionsList.Where(r => needed.Contains(r.LeaveAccess)).Select(bu => bu.BusinessUnit).ToList();

                // Only allow to access specific Business Units
                // Need to check that the Business Unit is allowed
                if (config.FilterByBusinessUnits != null)
                {
                    // At this level, only allow to view those Business Units that are actually allowed
                    // Avoids user tampering with BU list
                    var buFiltered = config.FilterByBusinessUnits.Where(t2 => allowedBuList.Any(t1 => t2.ObjectId == t1.ObjectId)).ToList();

                    // buFiltered is the overlap of requested and permitted units, matched by
                    // ObjectId. For example, requested {A, C} with permitted {A, B} queries A
                    // only, while requested {C} gives an empty overlap and ends the build.
                    if (buFiltered.Count > 0)
                    {
                        var buIdList = buFiltered.Select(item => item.ObjectId).ToList();
                        // The constraint is built from ObjectId strings rather than the unit
                        // objects themselves.
                        query = query.WhereContainedIn("BusinessUnit", buIdList);
                    }
                    else
                    {
                        return null; //Hack, prevent the initial view from loading as no BUs, but stating the sub View auth filter.
                    }
                }
                // Filter by Allowed Business Units
                else if (allowedBuList.Count > 0)
                {
                    // With no requested list, the user sees every unit they hold leave access to.
                    var buIdList = allowedBuList.Select(item => item.ObjectId).ToList();
                    query = query.WhereContainedIn("BusinessUnit", buIdList);
                }
                else
                {
                    return null; //Hack, prevent the initial view from loading as no BUs, but stating the sub View auth filter.
                }
            }
            else
            {
                // Filter by Selected Business Units - Special Key Required
                if (config.FilterByBusinessUnits != null)
                {
                    // Special users get the requested units without the permission check; without
                    // a requested list no business-unit constraint is added, so all units of the
                    // company match.
                    var buIdList = config.FilterByBusinessUnits.Select(item => item.ObjectId).ToList();
                    query = query.WhereContainedIn("BusinessUnit", buIdList);
                }
            }
            
            if (!String.IsNullOrEmpty(config.FilterEmployeeId))
            {
                // CreateWithoutData builds a pointer stub from the id alone, so the equality test
                // compares against the Employee pointer without fetching the employee.
                query = query.WhereEqualTo("Employee", ParseObject.CreateWithoutData("Employee", config.FilterEmployeeId));
            }

            if (config.FilterByEmployees != null)
            {
                var employeeIdList = config.FilterByEmployees.Select(item => item.ObjectId).ToList();
                // This applies as well as FilterEmployeeId when both are set, so a record must
                // satisfy both.
                query = query.WhereContainedIn("Employee", employeeIdList);
            }

            if (config.SortField != "")
            {
                if (config.SortDescending)
                    query = query.OrderByDescending(config.SortField);
                else
                    query = query.OrderBy(config.SortField);
            }

            // Never go above fetch limit + (Normal Limit)
            query = query.Limit(config.FetchLimit > 0 ? config.FetchLimit : 10000);

            // Each filter adds a string equality on its named field; all filters must match
            // together.
            if (config.Filters != null)
            {
                for (int i = 0; i < config.Filters.Length; i++)
                {
                    // Based on sorting, perform direct queries
                    query = query.WhereEqualTo(config.Filters[i].FieldName, config.Filters[i].FieldValue);
                }
            }

            // Builds one midnight date for each day from the 1st of this month through today. For
            // example, on the 4th the list holds the 1st, 2nd, 3rd and 4th, and a record matches
            // when its LeaveDates array contains any of them.
            if (config.FilterCurrentMonth)
            {
                DateTime time = DateTime.Now;
                DateTime today = new DateTime(time.Year, time.Month, time.Day, 0, 0, 0);
                DateTime startOfMonth = new DateTime(time.Year, time.Month, 1, 0, 0, 0);
                var leaveDates = new List<DateTime>();
                for (DateTime dt = startOfMonth; dt <= today; dt = dt.AddDays(1))
                {
                    leaveDates.Add(dt);
                }
                query = query.WhereContainedIn("LeaveDates", leaveDates);
            }

            // Matches records whose LeaveDates contain today's midnight value.
            if (config.FilterToday)
            {
                DateTime time = DateTime.Now;
                DateTime today = new DateTime(time.Year, time.Month, time.Day, 0, 0, 0);
                var leaveDates = new List<DateTime>();
                leaveDates.Add(today);

                query = query.WhereContainedIn("LeaveDates", leaveDates);
            }

            // The window runs from FilterDays days ago through today, both ends included. For
            // example, FilterDays = 3 yields four dates.
            if (config.FilterDays > 0)
            {
                DateTime time = DateTime.Now;
                DateTime today = new DateTime(time.Year, time.Month, time.Day, 0, 0, 0);
                var leaveDates = new List<DateTime>();
                for (DateTime dt = today.AddDays(-config.FilterDays); dt <= today; dt = dt.AddDays(1))
                {
                    leaveDates.Add(dt);
                }

                query = query.WhereContainedIn("LeaveDates", leaveDates);
            }

            // The start bound is moved to midnight so the whole start day is included.
            if (config.FilterStartDate != null)
            {
                DateTime startDate = (DateTime)config.FilterStartDate;
                startDate = new DateTime(startDate.Year, startDate.Month, startDate.Day, 0, 0, 0);
                query = query.WhereGreaterThanOrEqualTo("StartDate", startDate);
            }
            // Both bounds test StartDate only, so a leave that starts before FilterStartDate is
            // excluded even if it runs into the range.
            if (config.FilterEndDate != null)
            {
                DateTime endDate = (DateTime)config.FilterEndDate;
                endDate = new DateTime(endDate.Year, endDate.Month, endDate.Day, 23, 59, 59);
                query = query.WhereLessThanOrEqualTo("StartDate", endDate);
            }

            // Groups
            if (config.FilterByGroups != null && config.FilterByGroups.Count > 0)
            {
                // Employees Query
                var emp = new ParseQuery<EmployeeObject>();
                // Selects employees belonging to at least one of FilterByGroups.
                emp = emp.Include("Groups");
                emp = emp.WhereContainedIn("Groups", config.FilterByGroups);

                // Test Must Have Groups Queries
                if (config.FilterByMustHaveGroups != null && config.FilterByMustHaveGroups.Count > 0)
                {
                    // Filter further
                    var mustHaveGroupsQuery = new ParseQuery<EmployeeObject>();
                    mustHaveGroupsQuery = mustHaveGroupsQuery.Include("Groups");
                    // Selects employees belonging to every one of FilterByMustHaveGroups.
                    mustHaveGroupsQuery = mustHaveGroupsQuery.WhereContainsAll("Groups", config.FilterByMustHaveGroups);

                    // Keeps only employees whose objectId also appears in the must-have result, so
                    // an employee must be in any listed group and in all must-have groups.
                    emp = emp.WhereMatchesKeyInQuery("objectId", "objectId", mustHaveGroupsQuery);

                    // Leave records match only when their Employee is in the combined employee
                    // subquery.
                    query = query.WhereMatchesQuery("Employee", emp);
                }
                else
                {
                    // Nominal
                    query = query.WhereMatchesQuery("Employee", emp);
                }
            }
            else if (config.FilterByMustHaveGroups != null && config.FilterByMustHaveGroups.Count > 0)
            {
                // Test Must Have Groups Queries
                // Filter further
                var emp = new ParseQuery<EmployeeObject>();
                emp = emp.Include("Groups");
                // With no any-of groups, only the must-have (all-of) test applies.
                emp = emp.WhereContainsAll("Groups", config.FilterByMustHaveGroups);

                query = query.WhereMatchesQuery("Employee", emp);
            }
            
            return query;
        }

        /// <summary>
        /// Runs the built query, or returns an empty list when the build returned null.
        /// </summary>
        public async Task<IEnumerable<EmployeeLeaveObject>> GetAllRecords(ViewQuerySelectionObject config)
        {
            var query = InitQueryForSelection(config);
            if (query == null)
                return new List<EmployeeLeaveObject>();
            return await query.FindAsync();
        }

        /// <summary>
        /// Same as GetAllRecords - but only downloads processed records.
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        public async Task<IEnumerable<EmployeeLeaveObject>> GetAllProcessedRecords(ViewQuerySelectionObject config)
        {
            var query = InitQueryForSelection(config);
            if (query == null)
                return new List<EmployeeLeaveObject>();
            // The Status constraint is added to the finished query, so the results are also
            // bounded by the same fetch limit and other filters.
            return await query.WhereEqualTo("Status", "PROCESSED").FindAsync();
        }
    }
}
