/*
 * Holds one employee's attendance for a finance period in the Parse class
 * "EmployeeMonthlyAttendance", with links to company, unit, employee, rate code and a list of
 * attendance records. Computed properties sum hours, overtime and man days over those records and
 * count LEAVE records by type to derive attendance days and average hours. For a day-by-day grid,
 * the caller sets DataColumnsStartDate and reads ColumnData0 to ColumnData40, each showing the
 * record whose StartDate is that start date plus the column's offset. CallPropertyChangedOnAll
 * lets bound views re-read everything after such changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using Parse;

namespace welleDex.Shared.Model
{
    [ParseClassName("EmployeeMonthlyAttendance")]
    public class EmployeeMonthlyAttendanceObject : ParseObject
    {
        [ParseFieldName("BaseClientCompany")]
        public ClientCompanyObject BaseClientCompany
        {
            get { return GetProperty<ClientCompanyObject>(nameof(BaseClientCompany)); }
            set { SetProperty(value, nameof(BaseClientCompany)); }
        }
        public string ClientCompanyName => BaseClientCompany == null ? "" : BaseClientCompany.CompanyName;

        [ParseFieldName("BusinessUnit")]
        public BusinessUnitObject BusinessUnit
        {
            get { return GetProperty<BusinessUnitObject>(nameof(BusinessUnit)); }
            set { SetProperty(value, nameof(BusinessUnit)); }
        }
        public string BusinessUnitName => BusinessUnit == null ? "" : BusinessUnit.BUName;

        [ParseFieldName("Employee")]
        public EmployeeObject Employee
        {
            get { return GetProperty<EmployeeObject>(nameof(Employee)); }
            set { SetProperty(value, nameof(Employee)); }
        }
        /// <summary>
        /// Unlike the leave record type, a missing employee gives "" here rather than
        /// "&lt;error&gt;".
        /// </summary>
        public string EmployeeNumber => Employee == null ? "" : Employee.EmployeeNumber;
        public string EmployeeName => Employee == null ? "" : Employee.FirstName + " " + Employee.LastName;
        /// <summary>
        /// Example: number "E12" and name "Ann Lee" gives "E12 - Ann Lee", and the next property
        /// gives "Ann Lee (E12)"; with an empty number both give just "Ann Lee".
        /// </summary>
        public string EmployeeNumberWithFullName => string.IsNullOrEmpty(EmployeeNumber) ? EmployeeName : EmployeeNumber + " - " + EmployeeName;
        public string EmployeeFullNameWithNumber => string.IsNullOrEmpty(EmployeeNumber) ? EmployeeName : EmployeeName + " (" + EmployeeNumber + ")";
        public ObservableCollection<GroupsObject> GroupsCollection => Employee?.Groups == null ? new ObservableCollection<GroupsObject>() : new ObservableCollection<GroupsObject>(Employee.Groups);
        public List<string> GroupsList => GroupsCollection == null || GroupsCollection.Count <= 0 ? new List<string>() : GroupsCollection.Select(x => x.Name).ToList();
        public string EmployeeAssignedGroups => Employee == null ? "" : Employee.AssignedGroupsNames;
        public string WorkScheduleName => Employee?.WorkSchedule == null ? "" : Employee.WorkSchedule.Name;

        [ParseFieldName("RatesCode")]
        public RateCodesObject RatesCode
        {
            get { return GetProperty<RateCodesObject>(nameof(RatesCode)); }
            set { SetProperty(value, nameof(RatesCode)); }
        }

        [ParseFieldName("FinancePeriod")]
        public FinancialPeriodObject FinancePeriod
        {
            get { return GetProperty<FinancialPeriodObject>(nameof(FinancePeriod)); }
            set { SetProperty(value, nameof(FinancePeriod)); }
        }

        /// <summary>
        /// A missing rate code gives "", but a null CodeName is passed through as null.
        /// </summary>
        public string RatesCodeName => RatesCode == null ? "" : RatesCode.CodeName;

        public string RatesCodeMeasurement => RatesCode == null ? "" : RatesCode.MeasurementType;

        [ParseFieldName("EmployeeAttendanceRecords")]
        public IList<AttendanceRecordObject> EmployeeAttendanceRecords
        {
            get { return GetProperty<IList<AttendanceRecordObject>>(nameof(EmployeeAttendanceRecords)); }
            set { SetProperty(value, nameof(EmployeeAttendanceRecords)); }
        }

        /// <summary>
        /// Summed over every record on each read; a null list gives 0.
        /// </summary>
        public double TotalHours => EmployeeAttendanceRecords == null ? 0 : EmployeeAttendanceRecords.Sum(x => x.HoursWorked);

        /// <summary>
        /// N2 formatting with the current culture: 7.5 becomes "7.50 hrs".
        /// </summary>
        public string TotalHoursText => string.Format("{0:N2} hrs", TotalHours);

        public double TotalOvertimeHours => EmployeeAttendanceRecords == null ? 0 : EmployeeAttendanceRecords.Sum(x => x.HoursOvertime);

        public string TotalOvertimeHoursText => string.Format("{0:N2} O/T hrs", TotalOvertimeHours);

        public double TotalManDays => EmployeeAttendanceRecords == null ? 0 : EmployeeAttendanceRecords.Sum(x => x.ManDaysWorked);

        public string TotalManDaysText => string.Format("{0:N2} man days", TotalManDays);

        /// <summary>
        /// Counts records, not leave length: every LEAVE record adds one, and the type strings are
        /// compared exactly, including case.
        /// </summary>
        public double TotalSickDays => EmployeeAttendanceRecords == null ? 0 : EmployeeAttendanceRecords.Count(x => x.AttendanceType == "LEAVE" && x.LeaveType == "SICK");
        /// <summary>
        /// Any other LEAVE type, including a null type, falls into this count.
        /// </summary>
        public double TotalLeaveDays => EmployeeAttendanceRecords == null ? 0 : EmployeeAttendanceRecords.Count(x => x.AttendanceType == "LEAVE" && x.LeaveType != "SICK" && x.LeaveType != "UNPAID" && x.LeaveType != "UNPAID W/PERMISSION");
        public double TotalUnpaidDays => EmployeeAttendanceRecords == null ? 0 : EmployeeAttendanceRecords.Count(x => x.AttendanceType == "LEAVE" && (x.LeaveType == "UNPAID" || x.LeaveType == "UNPAID W/PERMISSION"));

        /// <summary>
        /// The three counts above cover every LEAVE record once, so this equals the number of
        /// non-LEAVE records. Example: 22 records with 2 sick, 1 leave and 1 unpaid gives 22 − 4 =
        /// 18.
        /// </summary>
        public double TotalDaysAttendance => (EmployeeAttendanceRecords?.Count ?? 0) - (TotalSickDays + TotalLeaveDays + TotalUnpaidDays);
        /// <summary>
        /// The double is formatted with "{0}", so 18 shows as "18 days".
        /// </summary>
        public string TotalDaysAttendanceText => string.Format("{0} days", TotalDaysAttendance);
        /// <summary>
        /// Counts records with positive HoursWorked and subtracts every LEAVE record, whatever its
        /// hours. Example: 18 records with hours and 4 LEAVE records gives 14.
        /// </summary>
        public double TotalDaysCountWithHours =>
            (EmployeeAttendanceRecords?.Count(d => d.HoursWorked > 0) ?? 0) - (TotalSickDays + TotalLeaveDays + TotalUnpaidDays);

        /// <summary>
        /// Returns 0 unless both the hours and the day count are positive, which avoids dividing by
        /// zero or a negative count. Example: 144 hours over 18 days gives 8.
        /// </summary>
        public double TotalAverageHours => TotalHours > 0 && TotalDaysCountWithHours > 0 ? TotalHours / TotalDaysCountWithHours : 0;

        /// <summary>
        /// Plain property, not stored in Parse; it stays DateTime.MinValue until set, and then
        /// every column reads "&lt;invalid dates&gt;".
        /// </summary>
        public DateTime DataColumnsStartDate { get; set; }

        /// <summary>
        /// Turns a column offset into a cell value by adding idx days to the start date's midnight.
        /// It returns the first record whose StartDate equals that value under ==, so a StartDate
        /// with a time of day will not match.
        /// </summary>
        private string GetAttendanceValueForDataIndex(int idx)
        {
            if (DataColumnsStartDate.Date != DateTime.MinValue)
            {
                var theDate = DataColumnsStartDate.Date.AddDays(idx);
                var record = EmployeeAttendanceRecords?.FirstOrDefault(a => a.StartDate == theDate);
                if (record != null)
                {
                    if (record.AttendanceType == "LEAVE")
                    {
                        // LEAVE cells show the leave type text, such as "SICK", instead of hours.
                        return record.LeaveType;
                    }
                    else
                    {
                        // Worked days show hours to three decimals: 8 becomes "8.000".
                        return string.Format("{0:N3}", record.HoursWorked);
                    }
                }
                else
                {
                    // No record for that date gives an empty cell.
                    return "";
                }
            }
            else
            {
                // Reached only while DataColumnsStartDate is still its default.
                return "<invalid dates>";
            }
        }

        /// <summary>
        /// Forty-one grid columns with offsets 0 to 40. Each read runs its own lookup, so the start
        /// date must be set before the grid binds. Example: a start date of the 1st puts the 31st
        /// in ColumnData30.
        /// </summary>
        public string ColumnData0 => GetAttendanceValueForDataIndex(0);
        public string ColumnData1 => GetAttendanceValueForDataIndex(1);
        public string ColumnData2 => GetAttendanceValueForDataIndex(2);
        public string ColumnData3 => GetAttendanceValueForDataIndex(3);
        public string ColumnData4 => GetAttendanceValueForDataIndex(4);
        public string ColumnData5 => GetAttendanceValueForDataIndex(5);
        public string ColumnData6 => GetAttendanceValueForDataIndex(6);
        public string ColumnData7 => GetAttendanceValueForDataIndex(7);
        public string ColumnData8 => GetAttendanceValueForDataIndex(8);
        public string ColumnData9 => GetAttendanceValueForDataIndex(9);
        public string ColumnData10 => GetAttendanceValueForDataIndex(10);
        public string ColumnData11 => GetAttendanceValueForDataIndex(11);
        public string ColumnData12 => GetAttendanceValueForDataIndex(12);
        public string ColumnData13 => GetAttendanceValueForDataIndex(13);
        public string ColumnData14 => GetAttendanceValueForDataIndex(14);
        public string ColumnData15 => GetAttendanceValueForDataIndex(15);
        public string ColumnData16 => GetAttendanceValueForDataIndex(16);
        public string ColumnData17 => GetAttendanceValueForDataIndex(17);
        public string ColumnData18 => GetAttendanceValueForDataIndex(18);
        public string ColumnData19 => GetAttendanceValueForDataIndex(19);
        public string ColumnData20 => GetAttendanceValueForDataIndex(20);
        public string ColumnData21 => GetAttendanceValueForDataIndex(21);
        public string ColumnData22 => GetAttendanceValueForDataIndex(22);
        public string ColumnData23 => GetAttendanceValueForDataIndex(23);
        public string ColumnData24 => GetAttendanceValueForDataIndex(24);
        public string ColumnData25 => GetAttendanceValueForDataIndex(25);
        public string ColumnData26 => GetAttendanceValueForDataIndex(26);
        public string ColumnData27 => GetAttendanceValueForDataIndex(27);
        public string ColumnData28 => GetAttendanceValueForDataIndex(28);
        public string ColumnData29 => GetAttendanceValueForDataIndex(29);
        public string ColumnData30 => GetAttendanceValueForDataIndex(30);
        public string ColumnData31 => GetAttendanceValueForDataIndex(31);
        public string ColumnData32 => GetAttendanceValueForDataIndex(32);
        public string ColumnData33 => GetAttendanceValueForDataIndex(33);
        public string ColumnData34 => GetAttendanceValueForDataIndex(34);
        public string ColumnData35 => GetAttendanceValueForDataIndex(35);
        public string ColumnData36 => GetAttendanceValueForDataIndex(36);
        public string ColumnData37 => GetAttendanceValueForDataIndex(37);
        public string ColumnData38 => GetAttendanceValueForDataIndex(38);
        public string ColumnData39 => GetAttendanceValueForDataIndex(39);
        public string ColumnData40 => GetAttendanceValueForDataIndex(40);

        /// <summary>
        /// None of the computed properties above raises its own change notice, so call this after
        /// changing DataColumnsStartDate or the records to make bound views re-read them.
        /// </summary>
        public void CallPropertyChangedOnAll()
        {
            // pass string.Empty to trigger refresh of all properties on the object
            OnPropertyChanged(string.Empty);
        }
    }
}
