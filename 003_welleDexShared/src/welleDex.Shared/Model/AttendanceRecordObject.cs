/*
 * Models one attendance record for an employee as a Parse object: either a clocked shift or a
 * leave entry. Stored columns are read and written through GetProperty and SetProperty, and many
 * read-only properties turn them into display text, colours and counters. The main work is
 * splitting the worked seconds into normal time and overtime. The first read of SecondsNormalTime
 * or SecondsOverTime runs CalculateHours once, which fills two cached backing fields and raises
 * change notifications for the properties that depend on them. CalculateHours combines the work
 * schedule, the public-holiday flag and the weekday rules from IsNormalWorkingDayForDayOfWeek with
 * the scan pairs counted by WorkedSecondsBetweenTimes.
 */
using Parse;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Globalization;
using System.Collections.ObjectModel;

namespace welleDex.Shared.Model
{
    /// <summary>
    /// Maps this subclass to the "AttendanceRecords" class on the Parse backend, so queries for
    /// that class come back as instances of this type.
    /// </summary>
    [ParseClassName("AttendanceRecords")]
    public class AttendanceRecordObject : ParseObject
    {
        /// <summary>
        /// Cached result of CalculateHours for normal time, in seconds; it is only changed through
        /// SecondsNormalTimeValue so change notifications are raised.
        /// </summary>
        private double _secondsNormalTimeValue;
        /// <summary>
        /// Cached result of CalculateHours for overtime, in seconds; written through
        /// SecondsOvertimeValue.
        /// </summary>
        private double _secondsOvertimeValue;
        #region Database Properties

        [ParseFieldName("BaseClientCompany")]
        public ClientCompanyObject BaseClientCompany
        {
            get { return GetProperty<ClientCompanyObject>(); }
            set { SetProperty<ClientCompanyObject>(value); }
        }
        /// <summary>
        /// Falls back to "&lt;error&gt;" when either the company pointer or its name is null, so
        /// list bindings always show some text.
        /// </summary>
        public string ClientCompanyName { get { return BaseClientCompany?.CompanyName ?? "<error>"; } }

        [ParseFieldName("BusinessUnit")]
        public BusinessUnitObject BusinessUnit
        {
            get { return GetProperty<BusinessUnitObject>(); }
            set { SetProperty<BusinessUnitObject>(value); }
        }
        /// <summary>
        /// Empty string rather than null when no business unit is linked.
        /// </summary>
        public string BusinessUnitName { get { return BusinessUnit == null ? "" : BusinessUnit.BUName; } }

        [ParseFieldName("Employee")]
        public EmployeeObject Employee
        {
            get { return GetProperty<EmployeeObject>(); }
            set { SetProperty<EmployeeObject>(value); }
        }

        public string EmployeeNumber { get { return Employee?.EmployeeNumber ?? ""; } }

        /// <summary>
        /// Joins first and last name with a space; a null name part is treated as empty by string
        /// concatenation.
        /// </summary>
        public string EmployeeName { get { return Employee == null ? "<error>" : Employee.FirstName + " " + Employee.LastName; } }

        public string EmployeeNumberWithFullName { get { return Employee == null ? "<error>" : EmployeeNumber + " " + EmployeeName; } }

        /// <summary>
        /// Example: name "Ann Lee" and number "E12" give "Ann Lee (E12)".
        /// </summary>
        public string EmployeeFullNameWithNumber { get { return Employee == null ? "<error>" : EmployeeName + " (" + EmployeeNumber + ")"; } }

        /// <summary>
        /// A new collection is built on every read from the employee's Groups, so adding to or
        /// removing from the returned collection does not change Employee.Groups.
        /// </summary>
        public ObservableCollection<GroupsObject> GroupsCollection { get { return Employee == null || Employee.Groups == null ? new ObservableCollection<GroupsObject>() : new ObservableCollection<GroupsObject>(Employee.Groups); } }

        /// <summary>
        /// Projects each group's Name into a fresh list; with no employee or no groups it returns
        /// an empty list, not null.
        /// </summary>
        public List<string> GroupsList { get { return GroupsCollection != null && GroupsCollection.Count > 0 ? GroupsCollection.Select(group => group.Name).ToList() : new List<string>(); } }

        public string EmployeeAssignedGroups { get { return Employee == null ? "" : Employee.AssignedGroupsNames; } }

        [ParseFieldName("RatesCode")]
        public RateCodesObject RatesCode
        {
            get { return GetProperty<RateCodesObject>(); }
            set { SetProperty<RateCodesObject>(value); }
        }
        public string RatesCodeName { get { return RatesCode == null ? "" : RatesCode.CodeName; } }

        public string RatesCodeMeasurement { get { return RatesCode == null ? "" : RatesCode.MeasurementType; } }

        public string PahRatesEnterpriseCode { get { return RatesCode == null ? "" : RatesCode.PAHEnterpriseCode; } }

        public string CpRatesActivity { get { return RatesCode == null ? "" : RatesCode.CPActivity; } }

        public string CpRatesField { get { return RatesCode == null ? "" : RatesCode.CPField; } }

        [ParseFieldName("WorkSchedule")]
        public EmployeeWorkScheduleObject WorkSchedule
        {
            get { return GetProperty<EmployeeWorkScheduleObject>(); }
            set { SetProperty<EmployeeWorkScheduleObject>(value); }
        }
        public string WorkScheduleName { get { return WorkSchedule?.Name ?? ""; } }

        /// <summary>
        /// Stored as a string column, unlike the DateTime start and end fields.
        /// </summary>
        [ParseFieldName("WorkDate")]
        public string WorkDate
        {
            get { return GetProperty<string>(); }
            set { SetProperty<string>(value); }
        }

        [ParseFieldName("StartDateTime")]
        public DateTime StartDateTime
        {
            get { return GetProperty<DateTime>(); }
            set { SetProperty<DateTime>(value); }
        }
        /// <summary>
        /// DateTime.MinValue stands for an unset start and yields an empty string; any other value
        /// is converted to local time before short-date formatting.
        /// </summary>
        public string StartDateText { get { return StartDateTime != DateTime.MinValue ? StartDateTime.ToLocalTime().ToShortDateString() : ""; } }
        public DateTime StartDateTimeLocal { get { return StartDateTime != DateTime.MinValue ? StartDateTime.ToLocalTime() : StartDateTime; } }
        /// <summary>
        /// Takes the date part of the stored value without local conversion, whereas
        /// StartDateTimeLocal converts first.
        /// </summary>
        public DateTime StartDate { get { return StartDateTime.Date; } }
        /// <summary>
        /// Leave entries are shown as a short date from the stored value without conversion; shifts
        /// show the local date and time in the general "G" format.
        /// </summary>
        public string StartDateTimeText { get { return AttendanceType == "LEAVE" ? StartDateTime.ToString("d") : (StartDateTime != DateTime.MinValue ? StartDateTime.ToLocalTime().ToString("G") : ""); } }

        [ParseFieldName("EndDateTime")]
        public DateTime? EndDateTime
        {
            get { return GetProperty<DateTime?>(); }
            set { SetProperty<DateTime?>(value); }
        }
        /// <summary>
        /// In the lifted comparison a null end is not equal to MinValue, so it takes the first
        /// branch and converts the default value.
        /// </summary>
        public DateTime EndDateTimeLocal { get { return EndDateTime != DateTime.MinValue ? EndDateTime.GetValueOrDefault().ToLocalTime() : EndDateTime.GetValueOrDefault(); } }
        public DateTime EndDate { get { return EndDateTime.GetValueOrDefault().Date; } }
        /// <summary>
        /// Shift end times are converted to local time; leave end times are returned as stored.
        /// </summary>
        public DateTime EndDateTimeValue { get { return AttendanceType != "LEAVE" ? EndDateTime.GetValueOrDefault().ToLocalTime() : EndDateTime.GetValueOrDefault(); } }
        public string EndDateTimeText { get { return AttendanceType == "LEAVE" ? EndDateTime.GetValueOrDefault().ToString("d") : (EndDateTime != null ? EndDateTime.GetValueOrDefault().ToLocalTime().ToString("G") : ""); } }
        /// <summary>
        /// Same as EndDateTimeText, except that a shift with no end shows "&lt;incomplete&gt;"
        /// instead of an empty string.
        /// </summary>
        public string EndDateTimeTextMobile { get { return AttendanceType == "LEAVE" ? EndDateTime.GetValueOrDefault().ToString("d") : (EndDateTime != null ? EndDateTime.GetValueOrDefault().ToLocalTime().ToString("G") : "<incomplete>"); } }
        /// <summary>
        /// Depends on the exact "&lt;incomplete&gt;" text from EndDateTimeTextMobile: red for an
        /// open shift, blue otherwise.
        /// </summary>
        public string EndDateTimeTextColor { get { return EndDateTimeTextMobile == "<incomplete>" ? "#ff5252" : "#2196F3"; } }
        public string EndDateText { get { return EndDateTime == null ? "" : EndDateTime.GetValueOrDefault().ToLocalTime().ToString("d"); } }

        [ParseFieldName("SecondsClocked")]
        public double SecondsClocked
        {
            get { return GetProperty<double>(); }
            set { SetProperty<double>(value); }
        }

        /// <summary>
        /// Converts seconds to hours, for example 30600 seconds to 8.5 hours; zero or negative
        /// values give 0.
        /// </summary>
        public double HoursClocked { get { return SecondsClocked > 0 ? (SecondsClocked / 60) / 60 : 0; } }

        /// <summary>
        /// Backed by the "SecondsWorked" column; this is separate from the calculated SecondsWorked
        /// property further down, which adds the cached normal time and overtime.
        /// </summary>
        [ParseFieldName("SecondsWorked")]
        public double SecondsWorkedStored
        {
            get { return GetProperty<double>(); }
            set { SetProperty<double>(value); }
        }

        [ParseFieldName("SecondsBreak")]
        public double SecondsBreak
        {
            get { return GetProperty<double>(); }
            set { SetProperty<double>(value); }
        }

        /// <summary>
        /// Formats the calculated HoursWorked, not the stored seconds, to three decimals; for
        /// example 8.5 gives "8.500 hrs", with separators that follow the current culture.
        /// </summary>
        public string HoursWorkedText { get { return string.Format("{0:N3} hrs", HoursWorked); } }
        /// <summary>
        /// Leave rows show their leave type instead of hours.
        /// </summary>
        public string HoursWorkedTextMobile { get { return AttendanceType == "LEAVE" ? LeaveType : HoursWorkedText; } }

        /// <summary>
        /// A shift with no positive stored seconds is shown in red; leave is always blue.
        /// </summary>
        public string HoursWorkedTextColor { get { return AttendanceType != "LEAVE" ? (SecondsWorkedStored > 0 ? "#2196F3" : "#ff5252") : "#2196F3"; } }

        /// <summary>
        /// Public holiday marker read by the weekday and overtime-type lookups: the values 1 and 3
        /// flag the start day, and any value above 1 flags the end day, so 3 flags both.
        /// </summary>
        [ParseFieldName("FlaggedPublicHoliday")]
        public int FlaggedPublicHoliday
        {
            get { return GetProperty<int>(); }
            set { SetProperty<int>(value); }
        }

        #region Attendance Type

        [ParseFieldName("AttendanceType")]
        public string AttendanceType
        {
            get { return GetProperty<string>(); }
            set { SetProperty<string>(value); }
        }
        /// <summary>
        /// For leave the specific leave type is shown, otherwise the raw attendance type.
        /// </summary>
        public string AttendanceTypeName { get { return AttendanceType == "LEAVE" ? LeaveType : AttendanceType; } }

        [ParseFieldName("LeaveType")]
        public string LeaveType
        {
            get { return GetProperty<string>(); }
            set { SetProperty<string>(value); }
        }

        #endregion

        #region Clocking Records

        [ParseFieldName("ClockingRecords")]
        public IList<ClockingRecordsObject> ClockingRecords
        {
            get { return GetProperty<IList<ClockingRecordsObject>>(); }
            set { SetProperty<IList<ClockingRecordsObject>>(value); }
        }
        /// <summary>
        /// Copies the stored list into a new observable collection on each read; it is empty when
        /// no records are stored.
        /// </summary>
        public ObservableCollection<ClockingRecordsObject> ClockingRecordsCollection { get { return ClockingRecords == null ? new ObservableCollection<ClockingRecordsObject>() : new ObservableCollection<ClockingRecordsObject>(ClockingRecords); } }
        public int ClockingCount { get { return ClockingRecords == null ? 0 : ClockingRecords.Count; } }

        #endregion

        #region Employee Activities

        [ParseFieldName("EmployeeActivities")]
        public IList<EmployeeActivityObject> EmployeeActivities
        {
            get { return GetProperty<IList<EmployeeActivityObject>>(); }
            set { SetProperty<IList<EmployeeActivityObject>>(value); }
        }
        public ObservableCollection<EmployeeActivityObject> EmployeeActivitiesCollection { get { return EmployeeActivities == null ? new ObservableCollection<EmployeeActivityObject>() : new ObservableCollection<EmployeeActivityObject>(EmployeeActivities); } }

        /// <summary>
        /// Picks the single pay code with the largest total quantity. Activities are grouped by
        /// ActivityRatesCodeName, the ActualQuantity values in each group are summed, and the
        /// largest total wins, using the enterprise code of the first activity in that group.
        /// Example: code A has 3 and 2, and code B has 4, so A wins with 5. It returns null when
        /// there are no activities or no total is above zero.
        /// </summary>
        public PlanAheadActivityObject PlanAheadActivity
        {
            get
            {
                if (EmployeeActivities != null && EmployeeActivities.Count > 0)
                {
                    //Group the activities for combining quantities
                    var groups = EmployeeActivities.GroupBy(d => d.ActivityRatesCodeName).Select(grp => grp.ToList()).ToList();

                    //Add up all the quantities that pay the same code
                    PlanAheadActivityObject pahActivity = new PlanAheadActivityObject { Quantity = 0 };
                    foreach (var activities in groups)
                    {
                        string enterpriseCode = activities[0].PahRatesEnterpriseCode;
                        float quantity = activities.Sum(z => z.ActualQuantity);
                        // The comparison is strict and starts from zero, so on a tie the group met
                        // first is kept, and groups with a total of zero or less are never chosen.
                        if (quantity > pahActivity.Quantity)
                        {
                            pahActivity.EnterpriseCode = enterpriseCode;
                            pahActivity.Quantity = quantity;
                        }
                    }

                    if (pahActivity.Quantity > 0)
                    {
                        return pahActivity;
                    }
                }

                return null;
            }
        }
        /// <summary>
        /// True when any linked activity has measurement type "ACTIVITY", compared exactly and
        /// case-sensitively; false when the list is missing.
        /// </summary>
        public bool IsActivityPayRate { get { return EmployeeActivities != null ? EmployeeActivities.Any(a => String.Equals(a.RatesCodeMeasurement, "ACTIVITY")) : false; } }

        /// <summary>
        /// Activity-based pay overrides the record's own rate code measurement.
        /// </summary>
        public string PayRateType { get { return IsActivityPayRate ? "ACTIVITY" : RatesCodeMeasurement; } }

        #endregion

        #endregion

        #region Calculated Properties

        /// <summary>
        /// Leave counts as complete as soon as it exists; a shift counts as complete only after it
        /// has a positive stored worked time.
        /// </summary>
        public bool IsCompleteCycle { get { return AttendanceType == "LEAVE" || SecondsWorkedStored > 0 ? true : false; } }

        #region Shift Counters

        /// <summary>
        /// One for any non-leave record and zero for leave.
        /// </summary>
        public int ShiftsWorked { get { return AttendanceType != "LEAVE" ? 1 : 0; } }
        /// <summary>
        /// Expresses the calculated worked seconds as a fraction of the schedule's normal day.
        /// Example: 36000 seconds against 8 normal hours (28800 seconds) gives 1.25. Leave, or a
        /// record without a schedule, gives 0.
        /// </summary>
        public double ManDaysWorked
        {
            get
            {
                if (AttendanceType != "LEAVE" && WorkSchedule != null)
                {
                    float secondsForNormalHours = WorkSchedule.NormalHours * 60 * 60;
                    double manDays = SecondsWorked / secondsForNormalHours;
                    // A schedule with zero normal hours makes the division infinite or NaN; such a
                    // result is reported as 0.
                    if (double.IsInfinity(manDays) || double.IsNaN(manDays))
                        manDays = 0;
                    return manDays;
                }
                return 0;
            }
        }
        public string ManDaysWorkedText { get { return string.Format("{0:N2}", ManDaysWorked); } }

        /// <summary>
        /// Checks the weekday of the local start time against the schedule; false when there is no
        /// schedule or the start is unset.
        /// </summary>
        public bool IsNormalDayForStart { get { return StartDate != DateTime.MinValue && WorkSchedule != null ? IsNormalWorkingDayForDayOfWeek(1, StartDateTimeLocal.DayOfWeek) : false; } }
        /// <summary>
        /// End-side version: the day is judged with flag 2, so the end-day holiday rule applies; a
        /// null end gives MinValue here and returns false.
        /// </summary>
        public bool IsNormalDayForEnd { get { return EndDate != DateTime.MinValue && WorkSchedule != null ? IsNormalWorkingDayForDayOfWeek(2, EndDateTimeLocal.DayOfWeek) : false; } }
        /// <summary>
        /// Decides whether a day counts as normal working time under the schedule. timeFlag 1 means
        /// the shift's start day and 2 means its end day. A public holiday flagged for that side
        /// returns the schedule's holiday setting; otherwise the weekday's setting is used. The
        /// caller must make sure WorkSchedule is not null, because it is dereferenced without a
        /// check.
        /// </summary>
        private bool IsNormalWorkingDayForDayOfWeek(int timeFlag, DayOfWeek day)
        {
            bool normalDay = true;

            // Example: with FlaggedPublicHoliday 2 and timeFlag 1 neither branch returns, so the
            // start day falls through to its ordinary weekday rule.
            if (FlaggedPublicHoliday > 0)
            {
                if (timeFlag == 1 && (FlaggedPublicHoliday == 1 || FlaggedPublicHoliday == 3))
                    return WorkSchedule.NormalDayPublicHoliday;
                else if (timeFlag == 2 && FlaggedPublicHoliday > 1)
                    return WorkSchedule.NormalDayPublicHoliday;
            }

            switch (day)
            {
                case DayOfWeek.Monday:
                    normalDay = WorkSchedule.NormalDayMonday;
                    break;
                case DayOfWeek.Tuesday:
                    normalDay = WorkSchedule.NormalDayTuesday;
                    break;
                case DayOfWeek.Wednesday:
                    normalDay = WorkSchedule.NormalDayWednesday;
                    break;
                case DayOfWeek.Thursday:
                    normalDay = WorkSchedule.NormalDayThursday;
                    break;
                case DayOfWeek.Friday:
                    normalDay = WorkSchedule.NormalDayFriday;
                    break;
                case DayOfWeek.Saturday:
                    normalDay = WorkSchedule.NormalDaySaturday;
                    break;
                case DayOfWeek.Sunday:
                    normalDay = WorkSchedule.NormalDaySunday;
                    break;
            }

            return normalDay;
        }
        #endregion

        /// <summary>
        /// Set at the very start of CalculateHours, so even an early return counts as calculated.
        /// Nothing in this class sets it back to false, so later changes to times, clockings or the
        /// schedule on the same instance are not recalculated.
        /// </summary>
        private bool CalculationsCompleted { get; set; } = false;

        public double SecondsNormalTimeValue
        {
            get => _secondsNormalTimeValue;
            set
            {
                // Changes of 0.001 seconds or less are ignored, so tiny floating-point differences
                // raise no events. A real change raises notifications for the raw value, the
                // seconds and the hours properties built on it.
                if (Math.Abs(_secondsNormalTimeValue - value) > 0.001)
                {
                    _secondsNormalTimeValue = value;
                    OnPropertyChanged("SecondsNormalTimeValue");
                    OnPropertyChanged("SecondsNormalTime");
                    OnPropertyChanged("HoursNormalTime");
                }
            }
        }

        public double SecondsOvertimeValue
        {
            get => _secondsOvertimeValue;
            set
            {
                // Same threshold as for normal time; the notification names match the
                // SecondsOverTime and HoursOvertime properties exactly.
                if (Math.Abs(_secondsOvertimeValue - value) > 0.001)
                {
                    _secondsOvertimeValue = value;
                    OnPropertyChanged("SecondsOvertimeValue");
                    OnPropertyChanged("SecondsOverTime");
                    OnPropertyChanged("HoursOvertime");
                }
            }
        }

        /// <summary>
        /// Lazy accessor: the first read runs CalculateHours, which sets both the normal and
        /// overtime values at once; later reads return the cache.
        /// </summary>
        public double SecondsNormalTime
        {
            get
            {
                if (CalculationsCompleted)
                    return SecondsNormalTimeValue;
                CalculateHours();
                return SecondsNormalTimeValue;
            }
        }
        /// <summary>
        /// Reading this can trigger the whole calculation through SecondsNormalTime; zero or
        /// negative seconds give 0 hours.
        /// </summary>
        public double HoursNormalTime
        {
            get
            {
                double hours = 0;
                double seconds = SecondsNormalTime;
                if (seconds > 0)
                    hours = (seconds / 60) / 60;
                return hours;
            }
        }
        /// <summary>
        /// Shares the cache and completion flag with SecondsNormalTime, so whichever of the two is
        /// read first does the calculation for both.
        /// </summary>
        public double SecondsOverTime
        {
            get
            {
                if (CalculationsCompleted)
                    return SecondsOvertimeValue;
                CalculateHours();
                return SecondsOvertimeValue;
            }
        }
        public double HoursOvertime
        {
            get
            {
                double hours = 0;
                double seconds = SecondsOverTime;
                if (seconds > 0)
                    hours = (seconds / 60) / 60;
                return hours;
            }
        }
        /// <summary>
        /// Calculated total of normal time plus overtime, which can differ from the stored
        /// SecondsWorkedStored column.
        /// </summary>
        public double SecondsWorked { get { return SecondsNormalTime + SecondsOverTime; } }
        public double HoursWorked
        {
            get
            {
                double hours = 0;
                double seconds = SecondsWorked;
                if (seconds > 0)
                    hours = (seconds / 60) / 60;
                return hours;
            }
        }

        /// <summary>
        /// Used for full-day schedules when the clockings cannot give a worked time. On the same
        /// weekday it credits exactly the schedule's normal hours, either all as normal time or all
        /// as overtime. Across midnight it splits the span at local midnight of the end day and
        /// judges each part by its own day. Example: Monday 22:00 to Tuesday 06:00 gives 2 hours on
        /// the start side and 6 hours on the end side.
        /// </summary>
        private void CalculateHoursForAutoComplete(DateTime startTime, DateTime endTime)
        {
            if (startTime.DayOfWeek == endTime.DayOfWeek)
            {
                if (!IsNormalWorkingDayForDayOfWeek(1, startTime.DayOfWeek))
                {
                    SecondsNormalTimeValue = 0;
                    // Example: 8 normal hours become 28800 seconds, all counted as overtime on a
                    // non-working day.
                    SecondsOvertimeValue = (WorkSchedule.NormalHours * 60f) * 60f;
                }
                else
                {
                    SecondsNormalTimeValue = (WorkSchedule.NormalHours * 60f) * 60f;
                    SecondsOvertimeValue = 0;
                }
            }
            else
            {
                double overtime = 0;
                double normalTime = 0;

                // Midnight at the start of the end date is the split point, built as local time to
                // match the converted start and end.
                var endDay = new DateTime(endTime.Year, endTime.Month, endTime.Day, 0, 0, 0, DateTimeKind.Local);
                if (!IsNormalWorkingDayForDayOfWeek(1, startTime.DayOfWeek))
                    overtime += endDay.Subtract(startTime).TotalSeconds;
                else
                    normalTime += endDay.Subtract(startTime).TotalSeconds;

                if (!IsNormalWorkingDayForDayOfWeek(2, endTime.DayOfWeek))
                    overtime += endTime.Subtract(endDay).TotalSeconds;
                else
                    normalTime += endTime.Subtract(endDay).TotalSeconds;

                SecondsNormalTimeValue = normalTime;
                SecondsOvertimeValue = overtime;
            }
        }

        /// <summary>
        /// Fills the normal time and overtime caches for a shift. First it resolves the local start
        /// and end times and the worked seconds from clockings. It then branches on whether start
        /// and end fall on the same weekday, and on the schedule's tolerance mode. Mode "clocking"
        /// (or an empty mode, or "specified" without an expected start) measures worked seconds
        /// against the shift length. Other modes measure them against an expected start-to-end
        /// window.
        /// </summary>
        private void CalculateHours()
        {
            CalculationsCompleted = true;

            // Leave and records without a schedule keep both cached values at zero; the completion
            // flag is already set, so this is not retried.
            if (WorkSchedule == null || AttendanceType == "LEAVE")
                return;

            DateTime startTime = StartDateTime.ToLocalTime();
            // A null or unset end becomes MinValue; the later guard uses that to skip the
            // calculation.
            DateTime endTime = EndDateTime.GetValueOrDefault() != DateTime.MinValue ? EndDateTime.GetValueOrDefault().ToLocalTime() : DateTime.MinValue;

            // A full-day schedule with no end assumes the normal shift length; for example, a
            // 07:00 start with 8 normal hours ends at 15:00.
            if (WorkSchedule.FlagFullDay && endTime == DateTime.MinValue)
                endTime = startTime.AddHours(WorkSchedule.NormalHours);

            double secondsWorkedAttendance;
            if (WorkSchedule.FlagFullDay)
            {
                // With fewer than two clockings no on/off pair can exist, so the schedule's full
                // day is credited instead.
                if (ClockingCount < 2)
                {
                    CalculateHoursForAutoComplete(startTime, endTime);
                    return;
                }

                // Only the most recent CLOCK-OFF scan matters; sorting by scan time in descending
                // order puts it first.
                List<ClockingRecordsObject> clockingOutRecords = ClockingRecords.Where(co => co.ScannedMode == "CLOCK-OFF").OrderByDescending(c => c.ScannedDateTime).ToList();
                if (clockingOutRecords.Count < 1)
                {
                    CalculateHoursForAutoComplete(startTime, endTime);
                    return;
                }

                var clockingOutRecord = clockingOutRecords[0];
                var lastClockOut = clockingOutRecord.ScannedDateTime ?? DateTime.MinValue;
                // A later clock-off stretches the end so that scans after the planned end are
                // counted.
                if (lastClockOut > endTime)
                    endTime = lastClockOut;

                // Both edge flags are false, so only complete on/off pairs inside the window
                // count; if that gives under one second, the full-day default is used.
                secondsWorkedAttendance = WorkedSecondsBetweenTimes(startTime, endTime, false, false);
                if (secondsWorkedAttendance < 1)
                {
                    CalculateHoursForAutoComplete(startTime, endTime);
                    return;
                }
            }
            else
            {
                // Schedules that are not full-day rely only on paired clockings; an unset end
                // makes the window empty and the result 0.
                secondsWorkedAttendance = WorkedSecondsBetweenTimes(startTime, endTime, false, false);
            }

            // Without a usable start, end or worked time, both cached values stay at zero.
            if (startTime == DateTime.MinValue || endTime == DateTime.MinValue || secondsWorkedAttendance < 1)
                return;

            // A break stored on the record takes precedence; otherwise the schedule's break
            // minutes are used, for example 30 minutes become 1800 seconds.
            double secondsForBreak = SecondsBreak > 0 ? SecondsBreak : WorkSchedule.BreakMinutes * 60;

            float secondsForNormalHours = WorkSchedule.NormalHours * 60 * 60;
            // Shift length including the break, for example 28800 + 1800 = 30600 seconds.
            double secondsForShiftTime = secondsForNormalHours + secondsForBreak;

            // Tolerance is given in minutes and is allowed at both ends. For example, 10 minutes
            // becomes 600 seconds, and a 30600-second shift then allows up to 31800 seconds.
            double shiftTimeTolerance = WorkSchedule.ClockingTolerance > 0 ? WorkSchedule.ClockingTolerance * 60 : 0;
            double secondsForShiftWithTolerance = secondsForShiftTime + (shiftTimeTolerance * 2);

            // Compares weekdays, not dates: matching days are treated as a single-day shift, and
            // different days are split at midnight.
            if (startTime.DayOfWeek == endTime.DayOfWeek)
            {
                // The mode text is compared in lower case; "specified" without an expected start
                // time falls back to the clocking rules.
                if (String.IsNullOrEmpty(WorkSchedule.ExpectedTimeTolerance) || WorkSchedule.ExpectedTimeTolerance.ToLower() == "clocking" 
                    || (WorkSchedule.ExpectedTimeTolerance.ToLower() == "specified" && WorkSchedule.ExpectedStartTime.GetValueOrDefault() == DateTime.MinValue))
                {
                    // Activity-paid shifts skip all capping: every worked second goes to normal
                    // time, or to overtime on a non-working day.
                    if (IsActivityPayRate)
                    {
                        if (!IsNormalWorkingDayForDayOfWeek(1, startTime.DayOfWeek))
                        {
                            SecondsNormalTimeValue = 0;
                            SecondsOvertimeValue = secondsWorkedAttendance;
                        }
                        else
                        {
                            SecondsNormalTimeValue = secondsWorkedAttendance;
                            SecondsOvertimeValue = 0;
                        }

                        return;
                    }

                    // Within shift length plus tolerance, the credit is capped at normal hours.
                    // Example: 30000 worked seconds against 28800 normal seconds gives 28800.
                    if (secondsWorkedAttendance <= secondsForShiftWithTolerance)
                    {
                        double secondsToUse = secondsWorkedAttendance <= secondsForNormalHours ? secondsWorkedAttendance : secondsForNormalHours;
                        if (!IsNormalWorkingDayForDayOfWeek(1, startTime.DayOfWeek))
                        {
                            SecondsNormalTimeValue = 0;
                            SecondsOvertimeValue = secondsToUse;
                        }
                        else
                        {
                            SecondsNormalTimeValue = secondsToUse;
                            SecondsOvertimeValue = 0;
                        }
                    }
                    else
                    {
                        // Beyond the tolerance, only time past the full shift length including the
                        // break is extra. Example: 36000 worked seconds with a 30600-second shift
                        // gives 5400 extra. On a working day that is 28800 normal and 5400
                        // overtime; on a non-working day it is 34200 overtime, or 28800 when
                        // overtime is not allowed.
                        if (!IsNormalWorkingDayForDayOfWeek(1, startTime.DayOfWeek))
                        {
                            double secondsToUse = secondsWorkedAttendance - secondsForShiftTime;

                            SecondsNormalTimeValue = 0;
                            if (WorkSchedule.OvertimeNotAllowed)
                                SecondsOvertimeValue = secondsForNormalHours;
                            else
                                SecondsOvertimeValue = secondsForNormalHours + secondsToUse;
                        }
                        else
                        {
                            SecondsNormalTimeValue = secondsForNormalHours;
                            if (WorkSchedule.OvertimeNotAllowed)
                                SecondsOvertimeValue = 0;
                            else
                                SecondsOvertimeValue = secondsWorkedAttendance - secondsForShiftTime;
                        }
                    }
                }
                else
                {
                    // In expected-time mode, a shift within tolerance is credited its worked
                    // seconds minus the break, capped at normal hours. Example: 30000 worked and
                    // 1800 break give 28200.
                    if (secondsWorkedAttendance <= secondsForShiftWithTolerance)
                    {
                        double secondsForShift = secondsForNormalHours + secondsForBreak;
                        double normalTime = 0;
                        if (secondsWorkedAttendance <= secondsForShift)
                        {
                            normalTime = secondsWorkedAttendance - secondsForBreak;
                        }
                        else
                        {
                            normalTime = secondsForNormalHours;
                        }

                        if (!IsNormalWorkingDayForDayOfWeek(1, startTime.DayOfWeek))
                        {
                            SecondsNormalTimeValue = 0;
                            SecondsOvertimeValue = normalTime;
                        }
                        else
                        {
                            SecondsNormalTimeValue = normalTime;
                            SecondsOvertimeValue = 0;
                        }

                        return;
                    }

                    double outerSeconds = 0;
                    double innerSeconds = 0;

                    // Only the hour and minute of the expected start are used, placed on the local
                    // start date to form the expected window.
                    var workStart = WorkSchedule.ExpectedStartTime.GetValueOrDefault().Hour;
                    var workMinute = WorkSchedule.ExpectedStartTime.GetValueOrDefault().Minute;
                    var startCalculateTime = new DateTime(startTime.Year, startTime.Month, startTime.Day, workStart, workMinute, 0, DateTimeKind.Local);

                    // The window spans the normal hours plus the break.
                    var endCalculateTime = startCalculateTime.AddSeconds(secondsForShiftTime);

                    // A late start with a late finish moves the window end later by the lateness.
                    // Example: expected 07:00 to 15:30 and clocked 07:20 to 16:00 gives a window
                    // end of 15:50.
                    if ((startTime > startCalculateTime && endTime > endCalculateTime) && WorkSchedule.OvertimeAdjustLateOrEarly)
                    {
                        //Shift them out
                        var difference = startTime.Subtract(startCalculateTime).TotalSeconds;
                        endCalculateTime = endCalculateTime.AddSeconds(difference);
                    }

                    // An early start with an early finish moves the window start earlier by how
                    // early the finish was. Example: expected 07:00 to 15:30 and clocked 06:30 to
                    // 15:00 gives a window start of 06:30.
                    if ((endTime < endCalculateTime && startTime < startCalculateTime) && WorkSchedule.OvertimeAdjustLateOrEarly)
                    {
                        //Shift them out
                        var difference = endCalculateTime.Subtract(endTime).TotalSeconds;
                        startCalculateTime = startCalculateTime.AddSeconds(-difference);
                    }

                    //Ignore tolerance if passed... will be calculated as overtime

                    //Handle before start
                    if (startTime < startCalculateTime)
                    {
                        var difference = startCalculateTime.Subtract(startTime);
                        if (difference.TotalSeconds > WorkSchedule.ClockingTolerance * 60)
                            outerSeconds = WorkedSecondsBetweenTimes(startTime, startCalculateTime, false, true);
                    }


                    // Time after the window uses the same tolerance rule, with addStart so that a
                    // clock-off after the window end counts from the window end.
                    if (endTime > endCalculateTime)
                    {
                        var difference = endTime.Subtract(endCalculateTime);
                        if (difference.TotalSeconds > WorkSchedule.ClockingTolerance * 60)
                            innerSeconds = WorkedSecondsBetweenTimes(endCalculateTime, endTime, true, false);
                    }

                    // With no scans inside the window, both edge flags make the full window length
                    // count. The break is then removed, and a result under one second falls back
                    // to normal hours.
                    double attendanceSeconds = WorkedSecondsBetweenTimes(startCalculateTime, endCalculateTime, true, true);
                    attendanceSeconds = attendanceSeconds - secondsForBreak;
                    if (attendanceSeconds < 1)
                        attendanceSeconds = secondsForNormalHours;

                    double overtimeSeconds = outerSeconds + innerSeconds;

                    // On a non-working day everything is overtime; when overtime is not allowed,
                    // the seconds outside the window are dropped.
                    if (!IsNormalWorkingDayForDayOfWeek(1, startTime.DayOfWeek))
                    {
                        if (WorkSchedule.OvertimeNotAllowed)
                        {
                            SecondsNormalTimeValue = 0;
                            SecondsOvertimeValue = attendanceSeconds;
                        }
                        else
                        {
                            SecondsNormalTimeValue = 0;
                            SecondsOvertimeValue = attendanceSeconds + overtimeSeconds;
                        }
                    }
                    else
                    {
                        if (WorkSchedule.OvertimeNotAllowed)
                        {
                            SecondsNormalTimeValue = attendanceSeconds;
                            SecondsOvertimeValue = 0;
                        }
                        else
                        {
                            SecondsNormalTimeValue = attendanceSeconds;
                            SecondsOvertimeValue = overtimeSeconds;
                        }
                    }
                }
            }
            else
            {
                // Each side of midnight is judged on its own day, so a Friday-night shift into
                // Saturday can be half normal and half overtime.
                bool startDayIsNormal = IsNormalWorkingDayForDayOfWeek(1, startTime.DayOfWeek);
                bool endDayIsNormal = IsNormalWorkingDayForDayOfWeek(2, endTime.DayOfWeek);

                double overTimeSeconds = 0;
                double normalTimeSeconds = 0;

                var startCalculateStartTime = startTime;
                var startCalculateEndTime = endTime;

                // Local midnight starting the end date divides the shift into a first-day part and
                // a second-day part.
                var endDayStart = new DateTime(endTime.Year, endTime.Month, endTime.Day, 0, 0, 0, DateTimeKind.Local);

                if (String.IsNullOrEmpty(WorkSchedule.ExpectedTimeTolerance) || WorkSchedule.ExpectedTimeTolerance.ToLower() == "clocking"
                    || (WorkSchedule.ExpectedTimeTolerance.ToLower() == "specified" && WorkSchedule.ExpectedStartTime.GetValueOrDefault() == DateTime.MinValue))
                {
                    // The first part counts a clock-on still open at midnight up to midnight; the
                    // second part counts from midnight to the first clock-off after it.
                    double firstDayAttendanceSeconds = WorkedSecondsBetweenTimes(startCalculateStartTime, endDayStart, false, true);
                    double secondDayAttendanceSeconds = WorkedSecondsBetweenTimes(endDayStart, startCalculateEndTime, true, false);

                    // A shift within tolerance where both days are working days is all normal
                    // time, with any excess above normal hours removed from the second day first.
                    // Example: 14400 + 16200 against 28800 leaves 1800 to remove, so the second
                    // day becomes 14400.
                    if (secondsWorkedAttendance <= secondsForShiftWithTolerance && startDayIsNormal && endDayIsNormal)
                    {
                        //Difference must go to the first
                        if ((firstDayAttendanceSeconds + secondDayAttendanceSeconds) > secondsForNormalHours)
                        {
                            double overTime = (firstDayAttendanceSeconds + secondDayAttendanceSeconds) - secondsForNormalHours;

                            //Substract from the second day
                            if (secondDayAttendanceSeconds > overTime)
                            {
                                secondDayAttendanceSeconds = secondDayAttendanceSeconds - overTime;
                            }
                            else
                            {
                                double left = overTime - secondDayAttendanceSeconds;
                                secondDayAttendanceSeconds = 0;
                                firstDayAttendanceSeconds = firstDayAttendanceSeconds - left;
                            }
                        }


                        normalTimeSeconds += (firstDayAttendanceSeconds + secondDayAttendanceSeconds);

                        SecondsNormalTimeValue = normalTimeSeconds;
                        SecondsOvertimeValue = overTimeSeconds;
                        return;
                    }

                    // Measures how far the first-day part runs past half of the normal hours and
                    // rounds that down to a multiple of the tolerance. Example: normal 28800 (half
                    // 14400), first day 15300 and tolerance 600 give a shift of 900, which rounds
                    // down to 600.
                    int shift = (int)Math.Round(firstDayAttendanceSeconds - (secondsForNormalHours / 2));
                    int toAddNegitive = (int)shiftTimeTolerance;

                    //Must round down however use the tolerance
                    int nearestMinuteDown = RoundDown(shift, toAddNegitive);

                    // Continuing the example: snapped is 14400 + 600 = 15000, and final, the
                    // normal time left for the second day, is 28800 - 15000 = 13800.
                    float snapped = (secondsForNormalHours / 2) + nearestMinuteDown;

                    float final = secondsForNormalHours - snapped;

                    // A first-day value less than one tolerance above snapped is trimmed back to
                    // it; in the example, 15300 becomes 15000.
                    if (firstDayAttendanceSeconds < snapped + shiftTimeTolerance && firstDayAttendanceSeconds > snapped)
                    {
                        firstDayAttendanceSeconds = snapped;
                    }

                    if (!startDayIsNormal)
                    {
                        overTimeSeconds = overTimeSeconds + firstDayAttendanceSeconds;
                    }
                    else
                    {
                        normalTimeSeconds += firstDayAttendanceSeconds;
                    }

                    double restSeconds = 0;
                    //Do the same for the second part
                    if (secondDayAttendanceSeconds < final + shiftTimeTolerance)
                    {
                        if (secondDayAttendanceSeconds > final)
                        {
                            secondDayAttendanceSeconds = final;
                        }
                    }
                    else
                    {
                        restSeconds = secondDayAttendanceSeconds - final;
                        secondDayAttendanceSeconds = final;
                    }

                    // Rest seconds always count as overtime on a non-working end day; on a working
                    // end day they are dropped when overtime is not allowed.
                    if (!endDayIsNormal)
                    {
                        overTimeSeconds = overTimeSeconds + secondDayAttendanceSeconds + restSeconds;
                    }
                    else
                    {
                        normalTimeSeconds += secondDayAttendanceSeconds;

                        if (!WorkSchedule.OvertimeNotAllowed)
                            overTimeSeconds = overTimeSeconds + restSeconds;
                    }

                    SecondsNormalTimeValue = normalTimeSeconds;
                    SecondsOvertimeValue = overTimeSeconds;
                }
                else
                {
                    // Expected-time mode across midnight: the window is built and shifted in the
                    // same way as for a single day, then split at midnight. Time before the window
                    // belongs to the first day and time after it to the second day.
                    var workStart = WorkSchedule.ExpectedStartTime.GetValueOrDefault().Hour;
                    var workMinute = WorkSchedule.ExpectedStartTime.GetValueOrDefault().Minute;
                    var startCalculateTime = new DateTime(startTime.Year, startTime.Month, startTime.Day, workStart, workMinute, 0, DateTimeKind.Local);
                    var endCalculateTime = startCalculateTime.AddSeconds(secondsForShiftTime);

                    double firstDayOvertimeSeconds = 0;
                    double secondDayOvertimeSeconds = 0;

                    if ((startTime > startCalculateTime && endTime > endCalculateTime) && WorkSchedule.OvertimeAdjustLateOrEarly)
                    {
                        var difference = startTime.Subtract(startCalculateTime).TotalSeconds;
                        endCalculateTime = endCalculateTime.AddSeconds(difference);
                    }

                    if ((endTime < endCalculateTime && startTime < startCalculateTime) && WorkSchedule.OvertimeAdjustLateOrEarly)
                    {
                        //Shift them out
                        var difference = endCalculateTime.Subtract(endTime).TotalSeconds;
                        startCalculateTime = startCalculateTime.AddSeconds(-difference);

                    }

                    if (startTime < startCalculateTime)
                    {
                        var difference = startCalculateTime.Subtract(startTime);
                        if (difference.TotalSeconds > WorkSchedule.ClockingTolerance * 60)
                            firstDayOvertimeSeconds = WorkedSecondsBetweenTimes(startTime, startCalculateTime, false, true);
                    }

                    if (endTime > endCalculateTime)
                    {
                        var difference = endTime.Subtract(endCalculateTime);
                        if (difference.TotalSeconds > WorkSchedule.ClockingTolerance * 60)
                            secondDayOvertimeSeconds = WorkedSecondsBetweenTimes(endCalculateTime, endTime, true, false);
                    }

                    // Both edge flags are set, so a part of the window with no scans counts its
                    // full length.
                    double firstDayAttendanceSeconds = WorkedSecondsBetweenTimes(startCalculateTime, endDayStart, true, true);
                    double secondDayAttendanceSeconds = WorkedSecondsBetweenTimes(endDayStart, endCalculateTime, true, true);

                    // A non-working first day turns its window part and its early-start time into
                    // overtime; on a working day only the early-start time can be overtime.
                    if (!startDayIsNormal)
                    {
                        overTimeSeconds += firstDayAttendanceSeconds + firstDayOvertimeSeconds;
                    }
                    else
                    {
                        normalTimeSeconds += firstDayAttendanceSeconds;

                        if (!WorkSchedule.OvertimeNotAllowed)
                            overTimeSeconds = overTimeSeconds + firstDayOvertimeSeconds;
                    }

                    // The second day follows the same rule using its own working-day flag and its
                    // late-finish seconds.
                    if (!endDayIsNormal)
                    {
                        overTimeSeconds = overTimeSeconds + secondDayAttendanceSeconds + secondDayOvertimeSeconds;
                    }
                    else
                    {
                        normalTimeSeconds += secondDayAttendanceSeconds;

                        if (!WorkSchedule.OvertimeNotAllowed)
                            overTimeSeconds = overTimeSeconds + secondDayOvertimeSeconds;
                    }

                    SecondsNormalTimeValue = normalTimeSeconds;
                    SecondsOvertimeValue = overTimeSeconds;
                }
            }
        }

        /// <summary>
        /// Subtracts the absolute remainder. Positive values round down to a multiple, for example
        /// 900 with factor 600 gives 600; negative values move further below zero, for example -900
        /// gives -1200. A factor of 0 is treated as 1, which leaves the value unchanged.
        /// </summary>
        int RoundDown(int toRound, int factor)
        {
            if (factor == 0) factor = 1;

            return toRound - (Math.Abs(toRound) % factor);
        }

        /// <summary>
        /// Sums clocked time inside a window from CLOCK-ON and CLOCK-OFF scans in time order. Each
        /// clock-on opens a span and the next clock-off closes it; a repeated clock-on restarts the
        /// span, and a clock-off with nothing open is ignored. Example: scans at 07:05 on, 12:00
        /// off, 12:30 on and 15:55 off give 17700 + 12300 = 30000 seconds. addStart and addEnd add
        /// the open time at the window edges.
        /// </summary>
        public double WorkedSecondsBetweenTimes(DateTime startTime, DateTime endTime, bool addStart, bool addEnd)
        {
            //First sum up the tracking
            double trackSeconds = 0;
            // The window is inclusive at both ends; scans with a null time fail both lifted
            // comparisons and are left out, as are all other scan modes.
            List<ClockingRecordsObject> records = ClockingRecords == null ? new List<ClockingRecordsObject>() : ClockingRecords.Where(c => (c.ScannedDateTime) >= startTime && (c.ScannedDateTime) <= endTime && (c.ScannedMode == "CLOCK-ON" || c.ScannedMode == "CLOCK-OFF")).OrderBy(c => c.ScannedDateTime).ToList();

            DateTime last = DateTime.MinValue;
            bool clockedOn = false;

            // The full window length is added only when both edges are requested and there are no
            // scans at all; with just one edge requested, an empty window gives 0.
            if (records.Count == 0 && addStart && addEnd)
                trackSeconds += endTime.Subtract(startTime).TotalSeconds;

            if (addStart)
            {
                //Handle the in between
                if (records.Count > 0)
                {
                    var startRecord = records[0];
                    // A first scan that is a clock-off means the employee was already on at the
                    // window start, so that leading time is added.
                    if (startRecord.ScannedMode == "CLOCK-OFF")
                    {
                        var before = (startRecord.ScannedDateTime ?? DateTime.MinValue).Subtract(startTime).TotalSeconds;
                        trackSeconds += before;
                    }
                }
            }

            if (addEnd)
            {
                //Handle the in between
                if (records.Count > 0)
                {
                    var endRecord = records[records.Count - 1];
                    // A last scan that is a clock-on means the span is still open at the window
                    // end, so the trailing time is added.
                    if (endRecord.ScannedMode == "CLOCK-ON")
                    {
                        var after = endTime.Subtract(endRecord.ScannedDateTime ?? DateTime.MinValue).TotalSeconds;
                        trackSeconds += after;
                    }
                }
            }

            foreach (var record in records)
            {
                if (record.ScannedMode == "CLOCK-ON")
                {
                    if (record.ScannedDateTime.GetValueOrDefault() != DateTime.MinValue)
                    {
                        last = record.ScannedDateTime ?? DateTime.MinValue;
                        clockedOn = true;
                    }
                }

                if (record.ScannedMode == "CLOCK-OFF")
                {
                    if (clockedOn)
                    {
                        var secounds = (record.ScannedDateTime ?? DateTime.MinValue).Subtract(last);
                        trackSeconds += secounds.TotalSeconds;
                        last = DateTime.MinValue;
                        clockedOn = false;
                    }
                }
            }

            return trackSeconds;
        }

        #region Overtime Types

        /// <summary>
        /// Uses the same holiday rule as the working-day check: a holiday flagged for that side
        /// selects the holiday overtime type, otherwise the type comes from the local weekday of
        /// the start (1) or end (2).
        /// </summary>
        private OvertimeTypeObject OvertimeTypeObject(int timeFlag)
        {
            if (FlaggedPublicHoliday > 0)
            {
                if (timeFlag == 1 && (FlaggedPublicHoliday == 1 || FlaggedPublicHoliday == 3))
                    return WorkSchedule.OvertimeTypePublicHoliday;
                else if (timeFlag == 2 && FlaggedPublicHoliday > 1)
                    return WorkSchedule.OvertimeTypePublicHoliday;
            }

            var day = timeFlag == 1 ? StartDateTimeLocal.DayOfWeek : EndDateTimeLocal.DayOfWeek;
            switch (day)
            {
                case DayOfWeek.Monday:
                    return WorkSchedule.OvertimeTypeMonday;
                case DayOfWeek.Tuesday:
                    return WorkSchedule.OvertimeTypeTuesday;
                case DayOfWeek.Wednesday:
                    return WorkSchedule.OvertimeTypeWednesday;
                case DayOfWeek.Thursday:
                    return WorkSchedule.OvertimeTypeThursday;
                case DayOfWeek.Friday:
                    return WorkSchedule.OvertimeTypeFriday;
                case DayOfWeek.Saturday:
                    return WorkSchedule.OvertimeTypeSaturday;
                case DayOfWeek.Sunday:
                    return WorkSchedule.OvertimeTypeSunday;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Turns the overtime type's PAHOvertime label into an export code string; unknown labels
        /// or a missing type give an empty string.
        /// </summary>
        private string OvertimeTypePahName(int timeFlag)
        {
            OvertimeTypeObject overtimeTypeObject = OvertimeTypeObject(timeFlag);
            if (overtimeTypeObject != null)
            {
                switch (overtimeTypeObject.PAHOvertime)
                {
                    case "Normal":
                        return "Norm1.0";
                    case "Sunday":
                        return "Sun2.0";
                    case "Public Holiday":
                        return "Ph2.0";
                    default:
                        return "";
                }
            }

            return "";
        }

        private string OvertimeTypeName(int timeFlag)
        {
            OvertimeTypeObject overtimeTypeObject = OvertimeTypeObject(timeFlag);
            return overtimeTypeObject == null ? "" : overtimeTypeObject.Name;
        }

        /// <summary>
        /// Keeps only the first name from a combined OvertimeType value; for example "A, B" gives
        /// "A".
        /// </summary>
        public string OvertimeTypeForCanePro
        {
            get
            {
                string overtimeType = OvertimeType;
                return !String.IsNullOrEmpty(overtimeType) ? overtimeType.Split(Convert.ToChar(","))[0] : "";
            }
        }

        /// <summary>
        /// Empty unless there is overtime. Taken together, the two checks mean that a working start
        /// day always uses the end side's type, and any other start day uses the start side's type.
        /// </summary>
        public string OvertimeTypeForPah
        {
            get
            {
                if (HoursOvertime > 0)
                {
                    if (IsNormalWorkingDayForDayOfWeek(1, StartDateTimeLocal.DayOfWeek))
                    {
                        if (IsNormalWorkingDayForDayOfWeek(2, EndDateTimeLocal.DayOfWeek))
                            return OvertimeTypePahName(2);
                    }

                    if (IsNormalWorkingDayForDayOfWeek(1, StartDateTimeLocal.DayOfWeek) && !IsNormalWorkingDayForDayOfWeek(2, EndDateTimeLocal.DayOfWeek))
                        return OvertimeTypePahName(2);

                    return OvertimeTypePahName(1);
                }
                return "";
            }
        }

        /// <summary>
        /// Same side choice as OvertimeTypeForPah, except that a non-working start day reports both
        /// sides' names when they differ; for example "Sat" and "Sun" give "Sat, Sun".
        /// </summary>
        public string OvertimeType
        {
            get
            {
                if (HoursOvertime > 0)
                {
                    if (IsNormalWorkingDayForDayOfWeek(1, StartDateTimeLocal.DayOfWeek))
                    {
                        if (IsNormalWorkingDayForDayOfWeek(2, EndDateTimeLocal.DayOfWeek))
                            return OvertimeTypeName(2);
                    }

                    if (IsNormalWorkingDayForDayOfWeek(1, StartDateTimeLocal.DayOfWeek) && !IsNormalWorkingDayForDayOfWeek(2, EndDateTimeLocal.DayOfWeek))
                        return OvertimeTypeName(2);

                    string startName = OvertimeTypeName(1);
                    string endName = OvertimeTypeName(2);

                    if (startName != endName)
                        return startName + ", " + endName;

                    return startName;
                }
                return "";
            }
        }
        #endregion

        #region Leave

        /// <summary>
        /// One for leave records and zero otherwise, so it can act as a leave count.
        /// </summary>
        public int ShiftsLeave { get { return AttendanceType.Equals("LEAVE") ? 1 : 0; } }
        public int ShiftsLeaveAnnual { get { return AttendanceType == "LEAVE" && !string.IsNullOrEmpty(LeaveType) && LeaveType == "ANNUAL" ? 1 : 0; } }
        public int ShiftsLeaveSick { get { return AttendanceType.Equals("LEAVE") && !string.IsNullOrEmpty(LeaveType) && LeaveType.Equals("SICK") ? 1 : 0; } }
        public int ShiftsLeaveOther { get { return AttendanceType.Equals("LEAVE") && !string.IsNullOrEmpty(LeaveType) && LeaveType.Equals("OTHER") ? 1 : 0; } }
        /// <summary>
        /// Counts any non-empty leave type other than "SICK", including "ANNUAL" and "OTHER".
        /// </summary>
        public int ShiftsLeaveAllExceptSick { get { return AttendanceType.Equals("LEAVE") && !string.IsNullOrEmpty(LeaveType) && !LeaveType.Equals("SICK") ? 1 : 0; } }

        #endregion
        /// <summary>
        /// The weekday name comes from the local start time and follows the current culture's day
        /// names.
        /// </summary>
        public string ShiftDayOfWeek { get { return StartDateTime != DateTime.MinValue ? StartDateTime.ToLocalTime().ToString("dddd") : ""; } }
        /// <summary>
        /// Purple only when the day name is exactly "Saturday" or "Sunday"; any other text,
        /// including an empty one, is black.
        /// </summary>
        public string ShiftDayOfWeekTextColor
        {
            get
            {
                switch (ShiftDayOfWeek)
                {
                    case "Saturday":
                        return "#800080";
                    case "Sunday":
                        return "#800080";
                    default:
                        return "#000000";
                }
            }
        }

        #endregion

        /// <summary>
        /// Always 1, so each record counts once wherever this property is added up.
        /// </summary>
        public int AttendanceCount { get { return 1; } }

        #region App Specific Properties

        /// <summary>
        /// Formats the Parse creation time in local time with a fixed invariant pattern down to
        /// milliseconds; empty when it is not set.
        /// </summary>
        public string CreatedDateTimeString { get { return CreatedAt == null || CreatedAt == DateTime.MinValue ? "" : CreatedAt.GetValueOrDefault().ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture); } }

        public string UpdatedDateTimeString { get { return UpdatedAt == null || UpdatedAt == DateTime.MinValue ? "" : UpdatedAt.GetValueOrDefault().ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture); } }

        [ParseFieldName("WorkedTimeFlag")]
        public string WorkedTimeFlag
        {
            get { return GetProperty<string>(); }
            set { SetProperty<string>(value); }
        }

        [ParseFieldName("FlagIgnoreModeIssues")]
        public bool FlagIgnoreModeIssues
        {
            get { return GetProperty<bool>(); }
            set { SetProperty<bool>(value); }
        }

        [ParseFieldName("FlagOverrideWorkedTime")]
        public bool FlagOverrideWorkedTime
        {
            get { return GetProperty<bool>(); }
            set { SetProperty<bool>(value); }
        }

        [ParseFieldName("FlagIgnoreDataValidation")]
        public bool FlagIgnoreDataValidation
        {
            get { return GetProperty<bool>(); }
            set { SetProperty<bool>(value); }
        }

        #region Clocked Business Units

        [ParseFieldName("ClockedInBusinessUnits")]
        public IList<BusinessUnitObject> ClockedInBusinessUnits
        {
            get { return GetProperty<IList<BusinessUnitObject>>(); }
            set { SetProperty<IList<BusinessUnitObject>>(value); }
        }
        public ObservableCollection<BusinessUnitObject> ClockedInBusinessUnitsCollection { get { return ClockedInBusinessUnitsList == null ? new ObservableCollection<BusinessUnitObject>() : new ObservableCollection<BusinessUnitObject>(ClockedInBusinessUnitsList); } }
        /// <summary>
        /// Returns the stored business-unit list when there is one. Otherwise it takes each
        /// clocking's adjusted business unit, one entry per clocking, so duplicates are possible.
        /// With neither, it returns an empty list.
        /// </summary>
        public List<BusinessUnitObject> ClockedInBusinessUnitsList
        {
            get 
            {
                if (ClockedInBusinessUnits != null)
                    return ClockedInBusinessUnits.ToList();

                if (ClockingRecords != null)
                    return ClockingRecords.Select(a => a.ClockedInBusinessUnitAdjusted).ToList();

                return new List<BusinessUnitObject>();  
            }
        }
        /// <summary>
        /// Removes duplicate units by ObjectId, sorts them by name and joins the names with commas.
        /// Example: "North", "East" and "North" give "East, North". Leave without clocked units
        /// shows the record's own business unit.
        /// </summary>
        public string ClockedInBusinessUnitsNames
        {
            get
            {
                var bus = ClockedInBusinessUnitsList;
                if (bus != null && bus.Count > 0)
                {
                    List<BusinessUnitObject> uniqueUnits = bus.GroupBy(i => i.ObjectId).Select(g => g.First()).ToList();
                    if (uniqueUnits.Count == 1)
                        return uniqueUnits[0].BUName;
                    else if (uniqueUnits.Count > 1)
                    {
                        List<BusinessUnitObject> sortedUnits = uniqueUnits.OrderBy(x => x.BUName).ToList();
                        string str = "";
                        for (int i = 0; i < sortedUnits.Count; i++)
                        {
                            if (i == 0)
                                str = sortedUnits[i].BUName;
                            else
                                str += ", " + sortedUnits[i].BUName;
                        }
                        return str;
                    }
                    else
                        return "";
                }
                else if (AttendanceType == "LEAVE")
                    return BusinessUnitName;
                else
                    return "";
            }
        }

        /// <summary>
        /// True when any clocked unit belongs to a different client company than this record,
        /// compared by ObjectId.
        /// </summary>
        public bool ClockedInFromExternalCompany { get { return ClockedInBusinessUnitsList.Any(z => z.BaseClientCompany.ObjectId != BaseClientCompany.ObjectId); } }
        /// <summary>
        /// True when any clocked unit is not the record's own business unit, compared by ObjectId.
        /// </summary>
        public bool ClockedOutOfBusinessUnit { get { return ClockedInBusinessUnitsList.Any(z => z.ObjectId != BusinessUnit.ObjectId); } }

        #endregion

        #endregion
    }
}
