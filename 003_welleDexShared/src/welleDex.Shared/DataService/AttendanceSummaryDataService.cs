/*
 * Builds per-employee attendance summaries for timesheet reporting. GetAllRecords fetches every
 * employee the TimeSheets module returns, then for each one reuses the caller's config as a
 * filter, fetches that employee's attendance records and groups them by business unit, work
 * schedule and rates code name. Each group becomes one summary holding day counts by type and
 * weekday, summed hours and clocking figures, plus the records themselves. Progress goes to the
 * optional handler as employees are processed, and the caller's config is left changed on return.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Parse;
using welleDex.Shared.Common;
using welleDex.Shared.DataService;
using welleDex.Shared.Interfaces;
using welleDex.Shared.Model;

namespace welleDex.Shared.DataService
{
    public class AttendanceSummaryDataService : IAttendanceSummaryDataService
    {
        /// <summary>
        /// The result has one entry per employee per distinct combination of business unit, work
        /// schedule and rates code names. An employee with no attendance records adds nothing, and
        /// no employees gives an empty list. The config passed in is mutated: on return
        /// FilterEmployee holds the last employee and both group filters are null.
        /// </summary>
        public async Task<List<AttendanceSummaryObject>> GetAllRecords(ViewQuerySelectionObject config, IDataServiceUpdateMessageHandler updateMessageHandlerHandler = null)
        {
            var attendanceSummaryList = new List<AttendanceSummaryObject>();
            var employeeService = new EmployeeDataService();
            var attendanceService = new AttendanceRecordsDataService();

            //WE PULL BACK ALL EMPLOYEE'S EVEN THE INACTIVE ONES - THIS MEANS WE TAKE INTO ACCOUNT ALL CLOCKINGS IN THE SYSTEM WHICH MEANS WE DONT HAVE TO DO AN EMPLOYEE REF LOOKUP
            var employees = (await employeeService.GetAllEmployees(config: config, module: PermissionsModule.TimeSheets)).ToList();

            // Give the progress bar a chance show before running
            updateMessageHandlerHandler?.SendUpdate(employees.Count, 0);

            // index is reported 1-based. With 3 employees the handler sees (3,0) first, then
            // (3,1), (3,2) and (3,3), each sent before that employee's records are fetched.
            int index = 0;
            foreach (var emp in employees)
            {
                index++;
                updateMessageHandlerHandler?.SendUpdate(employees.Count, index);
                //Filter by Employee
                config.FilterEmployee = emp;
                //Lets make sure we ignore any clock in groups
                config.FilterByGroups = null;
                // Both group filters are cleared on every pass, so each employee's records are
                // fetched regardless of clock-in group membership.
                config.FilterByMustHaveGroups = null;
                var allRecords = (await attendanceService.GetAllRecords(config: config)).ToList();

                // Grouping is on the name strings, not on the referenced objects. Each inner list
                // has at least one record, because GroupBy only yields non-empty groups.
                var groupedByBuAndWorkScheduleAndRatesCode = allRecords.GroupBy(p => new { p.BusinessUnitName, p.WorkScheduleName, p.RatesCodeName }).Select(grp => grp.ToList()).ToList();

                foreach(var ratesCodeRecords in groupedByBuAndWorkScheduleAndRatesCode)
                {
                    // The employee, business unit, rates code and work schedule objects come from
                    // the first record and stand for the whole group.
                    AttendanceRecordObject firstRecord = ratesCodeRecords[0];

                    AttendanceSummaryObject newSummaryRecord = new AttendanceSummaryObject();
                    newSummaryRecord.Employee = firstRecord.Employee;
                    newSummaryRecord.BusinessUnit = firstRecord.BusinessUnit;
                    newSummaryRecord.RatesCode = firstRecord.RatesCode;
                    newSummaryRecord.WorkSchedule = firstRecord.WorkSchedule;

                    // The four day counts add up to DaysTotal. Non-LEAVE records count as worked,
                    // and each LEAVE record counts once, as sick, as unpaid (three spellings) or
                    // as other leave, which includes a null leave type. For example, 5 records
                    // made of 3 non-LEAVE, 1 LEAVE/SICK and 1 LEAVE/UNPAID W/P give 5 total, 3
                    // worked, 0 leave, 1 sick and 1 unpaid.
                    newSummaryRecord.DaysTotal = ratesCodeRecords.Count;
                    newSummaryRecord.DaysWorked = ratesCodeRecords.Count(a => a.AttendanceType != "LEAVE");
                    newSummaryRecord.DaysLeave = ratesCodeRecords.Count(a => a.AttendanceType == "LEAVE" && (a.LeaveType != "SICK" && a.LeaveType != "UNPAID" && a.LeaveType != "UNPAID W/PERMISSION" && a.LeaveType != "UNPAID W/P"));
                    newSummaryRecord.DaysSick = ratesCodeRecords.Count(a => a.AttendanceType == "LEAVE" && (a.LeaveType == "SICK"));
                    newSummaryRecord.DaysUnpaid = ratesCodeRecords.Count(a => a.AttendanceType == "LEAVE" && (a.LeaveType == "UNPAID" || a.LeaveType == "UNPAID W/PERMISSION" || a.LeaveType == "UNPAID W/P"));

                    // Hour and clocking totals sum every record in the group, leave records
                    // included.
                    newSummaryRecord.TotalHours = ratesCodeRecords.Sum(h => h.HoursWorked);
                    newSummaryRecord.TotalNormalHours = ratesCodeRecords.Sum(h => h.HoursNormalTime);
                    newSummaryRecord.TotalOverTimeHours = ratesCodeRecords.Sum(o => o.HoursOvertime);
                    newSummaryRecord.ManDaysWorked = ratesCodeRecords.Sum(m => m.ManDaysWorked);
                    newSummaryRecord.ClockingCount = ratesCodeRecords.Sum(c => c.ClockingCount);
                    newSummaryRecord.TotalClockedHours = ratesCodeRecords.Sum(cl => cl.HoursClocked);

                    // Weekday counts include only non-LEAVE records and use the local start time,
                    // so a shift that starts on Saturday and ends on Sunday counts as a Saturday.
                    newSummaryRecord.SaturdaysWorked = ratesCodeRecords.Count(a => a.AttendanceType != "LEAVE" && a.StartDateTimeLocal.DayOfWeek == DayOfWeek.Saturday);
                    newSummaryRecord.SundaysWorked = ratesCodeRecords.Count(a => a.AttendanceType != "LEAVE" && a.StartDateTimeLocal.DayOfWeek == DayOfWeek.Sunday);

                    newSummaryRecord.MondaysWorked = ratesCodeRecords.Count(a => a.AttendanceType != "LEAVE" && a.StartDateTimeLocal.DayOfWeek == DayOfWeek.Monday);
                    newSummaryRecord.TuesdaysWorked = ratesCodeRecords.Count(a => a.AttendanceType != "LEAVE" && a.StartDateTimeLocal.DayOfWeek == DayOfWeek.Tuesday);
                    newSummaryRecord.WednesdaysWorked = ratesCodeRecords.Count(a => a.AttendanceType != "LEAVE" && a.StartDateTimeLocal.DayOfWeek == DayOfWeek.Wednesday);
                    newSummaryRecord.ThursdaysWorked = ratesCodeRecords.Count(a => a.AttendanceType != "LEAVE" && a.StartDateTimeLocal.DayOfWeek == DayOfWeek.Thursday);
                    newSummaryRecord.FridaysWorked = ratesCodeRecords.Count(a => a.AttendanceType != "LEAVE" && a.StartDateTimeLocal.DayOfWeek == DayOfWeek.Friday);

                    // Any positive FlaggedPublicHoliday marks a holiday, and these days are also
                    // counted in their weekday total.
                    newSummaryRecord.HolidaysWorked = ratesCodeRecords.Count(a => a.AttendanceType != "LEAVE" && a.FlaggedPublicHoliday > 0);

                    newSummaryRecord.AttendanceRecords = new System.Collections.ObjectModel.ObservableCollection<AttendanceRecordObject>();

                    // The grouped records are copied into the summary's new observable collection,
                    // so each summary carries the records behind its totals.
                    ratesCodeRecords.ForEach(newSummaryRecord.AttendanceRecords.Add);

                    attendanceSummaryList.Add(newSummaryRecord);
                }
            }

            return attendanceSummaryList;
        }
    }
}
