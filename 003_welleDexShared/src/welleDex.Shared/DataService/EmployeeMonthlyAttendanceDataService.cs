/*
 * Builds and runs Parse queries for employee monthly attendance records. The company and
 * business-unit scope is read directly from UserAccess.Instance, and there is no override-user
 * path, so the scope always follows the signed-in session. Includes reach two levels deep into
 * attendance records, bringing their rates code, work schedule and clocking records back in the
 * same response. InitQueryForSelection returns null when no company can be found, or when a
 * non-special user has no usable business units. GetAllRecords turns that null into an empty list.
 */
using welleDex.Shared.Model;
using Parse;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using welleDex.Shared.Interfaces;
using welleDex.Shared.Common;

namespace welleDex.Shared.DataService
{
    public class EmployeeMonthlyAttendanceDataService : IEmployeeMonthlyAttendanceDataService
    {
        /// <summary>
        /// Each ParseQuery call returns a new query, so each step reassigns query.
        /// </summary>
        private ParseQuery<EmployeeMonthlyAttendanceObject> InitQueryForSelection(ViewQuerySelectionObject config)
        {
            var query = new ParseQuery<EmployeeMonthlyAttendanceObject>();
            query = query.Include("BaseClientCompany");
            query = query.Include("Employee");
            query = query.Include("Employee.BaseClientCompany");
            query = query.Include("Employee.BusinessUnit");
            query = query.Include("Employee.RatesCode");
            query = query.Include("Employee.WorkSchedule");
            query = query.Include("Employee.Groups");
            query = query.Include("BusinessUnit");
            query = query.Include("RatesCode");
            query = query.Include("FinancePeriod");
            // EmployeeAttendanceRecords is included here, together with the RatesCode,
            // WorkSchedule and ClockingRecords of each of those records, so consumers can walk the
            // whole monthly structure without further fetches.
            query = query.Include("EmployeeAttendanceRecords");
            query = query.Include("EmployeeAttendanceRecords.RatesCode");
            query = query.Include("EmployeeAttendanceRecords.WorkSchedule");
            query = query.Include("EmployeeAttendanceRecords.ClockingRecords");

            // An explicit config company wins, then the impersonated company, then the user's own
            // client company.
            if (config.CompanyToFilterWith == null)
            {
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
                    // Cannot qualify, should never go here.
                    return null;
                }
            }
            else
            {
                query = query.WhereEqualTo("BaseClientCompany", config.CompanyToFilterWith);
            }
            
            // Scope is taken from the session's special-user flag, with no override user.
            if (!UserAccess.Instance.IsSpecialUser)
            {
                // Only allow to access specific Business Units
                // Need to check that the Business Unit is allowed
                if (config.FilterByBusinessUnits != null)
                {
                    // At this level, only allow to view those Business Units that are actually allowed
                    // Avoids user tampering with BU list
                    var buFiltered = new ObservableCollection<BusinessUnitObject>(config.FilterByBusinessUnits.Where(t2 => UserAccess.Instance.AllowedBusinessUnits.Any(t1 => t2.ObjectId == t1.ObjectId)).ToList());

                    // The requested units were first narrowed to those in AllowedBusinessUnits by
                    // ObjectId. For example, requested {A, C} with allowed {A, B} queries A only,
                    // and requested {C} leaves nothing, so the build ends with null.
                    if (buFiltered.Count > 0)
                    {
                        var buIdList = buFiltered.Select(item => item.ObjectId).ToList();
                        query = query.WhereContainedIn("BusinessUnit", buIdList);
                    }
                    else
                    {
                        return null; //Hack, prevent the initial view from loading as no BUs, but stating the sub View auth filter.
                    }
                }
                // Filter by Allowed Business Units
                else if (UserAccess.Instance.AllowedBusinessUnits != null)
                {
                    // This branch only checks that AllowedBusinessUnits is not null. An empty
                    // allowed list still adds a constraint with no ids, instead of returning null.
                    var buIdList = UserAccess.Instance.AllowedBusinessUnits.Select(item => item.ObjectId).ToList();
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
                    // Special users query the requested units unchecked; with no list, every unit
                    // of the company matches.
                    var buIdList = config.FilterByBusinessUnits.Select(item => item.ObjectId).ToList();
                    query = query.WhereContainedIn("BusinessUnit", buIdList);
                }
            }

            if (!String.IsNullOrEmpty(config.FilterEmployeeId))
            {
                // The pointer stub lets the query compare Employee by id without loading the
                // employee.
                query = query.WhereEqualTo("Employee", ParseObject.CreateWithoutData("Employee", config.FilterEmployeeId));
            }

            if (config.FilterByEmployees != null)
            {
                var employeeIdList = config.FilterByEmployees.Select(item => item.ObjectId).ToList();
                query = query.WhereContainedIn("Employee", employeeIdList);
            }

            if (config.SortField != "")
            {
                if (config.SortDescending)
                    query = query.OrderByDescending(config.SortField);
                else
                    query = query.OrderBy(config.SortField);
            }

            // A FetchLimit of zero or less falls back to 10000 records.
            query = query.Limit(config.FetchLimit > 0 ? config.FetchLimit : 10000);

            // Each filter adds a plain string equality; all must match.
            if (config.Filters != null)
            {
                for (int i = 0; i < config.Filters.Length; i++)
                {
                    // Based on sorting, perform direct queries
                    query = query.WhereEqualTo(config.Filters[i].FieldName, config.Filters[i].FieldValue);
                }
            }

            if (config.FilterFinancePeriod != null)
            {
                // Restricts results to one finance period pointer.
                query = query.WhereEqualTo("FinancePeriod", config.FilterFinancePeriod);
            }

            return query;
        }

        /// <summary>
        /// Returns an empty list without querying when the build returned null.
        /// </summary>
        public async Task<IEnumerable<EmployeeMonthlyAttendanceObject>> GetAllRecords(ViewQuerySelectionObject config)
        {
            var query = this.InitQueryForSelection(config);
            if (query == null)
                return new List<EmployeeMonthlyAttendanceObject>();
            return await query.FindAsync();
        }
    }
}
