/*
 * Builds a screen of attendance totals for one financial period, optionally narrowed to a set of
 * business units. LoadData passes the period and units to FetchData, which stores the period,
 * builds the shared AttendanceQuery, sets the header texts and starts RefreshData. RefreshData
 * loads the attendance records and the public holidays with that same query, then DoCalculations
 * turns them into day counts, sums and per-employee averages. Each figure is a bindable property
 * whose setter raises change events for both the number and its formatted text twin, so the view
 * updates through those setters alone.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

using Acr.UserDialogs;
using Microsoft.AppCenter.Crashes;


using welleDex.Shared.Common;
using welleDex.Shared.DataService;
using welleDex.Shared.Interfaces;
using welleDex.Shared.Model;

using GalaSoft.MvvmLight;

using Parse;

using Syncfusion.XForms.Buttons;

using Xamarin.Essentials;
using Xamarin.Forms;

namespace OBREREN.Mobile.ViewModels
{
    public class EmployeePeriodAttendanceTotalsViewModel : ViewModelBase
    {
        public INavigation Navigation;
        private readonly IEmployeeMonthlyAttendanceDataService _attendanceDataService;
        private readonly IPublicHolidaysDataService holidaysDataService;
        #region Data Files & Queries
        /// <summary>
        /// Built fresh by FetchData on every load and then read by both data service calls in
        /// RefreshData, so it must be set before RefreshData runs.
        /// </summary>
        private ViewQuerySelectionObject AttendanceQuery { get; set; }
        #endregion



        #region Screen Variables

        private string _viewDescriptionText;
        public string ViewDescriptionText
        {
            get { return _viewDescriptionText; }
            set
            {
                if (_viewDescriptionText != value)
                {
                    _viewDescriptionText = value;
                    RaisePropertyChanged(() => ViewDescriptionText);
                }
            }
        }

        private string _viewBusinessUnitsText;
        public string ViewBusinessUnitsText
        {
            get { return _viewBusinessUnitsText; }
            set
            {
                if (_viewBusinessUnitsText != value)
                {
                    _viewBusinessUnitsText = value;
                    RaisePropertyChanged(() => ViewBusinessUnitsText);
                }
            }
        }

        private bool _isRecordsAvailable;
        public bool IsRecordsAvailable
        {
            get => _isRecordsAvailable;
            set
            {
                if (_isRecordsAvailable != value)
                {
                    _isRecordsAvailable = value;
                    RaisePropertyChanged(() => IsRecordsAvailable);
                }
            }
        }

        private bool _isNoRecordsAvailable;
        public bool IsNoRecordsAvailable
        {
            get => _isNoRecordsAvailable;
            set
            {
                if (_isNoRecordsAvailable != value)
                {
                    _isNoRecordsAvailable = value;
                    RaisePropertyChanged(() => IsNoRecordsAvailable);
                }
            }
        }

        private ObservableCollection<EmployeeMonthlyAttendanceObject> _attendanceRecords;
        /// <summary>
        /// The setter keeps IsRecordsAvailable and IsNoRecordsAvailable as opposites: a null or
        /// empty collection shows the empty state, and one or more items shows the list. The flags
        /// are only recalculated when a different collection instance is assigned, so adding to or
        /// clearing the existing collection leaves them as they were.
        /// </summary>
        public ObservableCollection<EmployeeMonthlyAttendanceObject> AttendanceRecords
        {
            get => _attendanceRecords;
            set
            {
                if (_attendanceRecords != value)
                {
                    _attendanceRecords = value;
                    RaisePropertyChanged(() => AttendanceRecords);

                    if (_attendanceRecords != null)
                    {
                        if (_attendanceRecords.Count > 0)
                        {
                            IsRecordsAvailable = true;
                            IsNoRecordsAvailable = false;
                        }
                        else
                        {
                            IsRecordsAvailable = false;
                            IsNoRecordsAvailable = true;
                        }
                    }
                    else
                    {
                        IsRecordsAvailable = false;
                        IsNoRecordsAvailable = true;
                    }
                }
            }
        }

        private FinancialPeriodObject _selectedPeriod;
        public FinancialPeriodObject SelectedPeriod
        {
            get { return _selectedPeriod; }
            set
            {
                if (_selectedPeriod != value)
                {
                    _selectedPeriod = value;
                    RaisePropertyChanged(() => SelectedPeriod);
                }
            }
        }

        private double _totalHours;
        /// <summary>
        /// Double-valued totals use a 0.001 tolerance instead of equality, so a new value within
        /// 0.001 of the stored one is ignored and raises no change event; the same pattern repeats
        /// for every double total and average below.
        /// </summary>
        public double TotalHours
        {
            get { return _totalHours; }
            set
            {
                if (Math.Abs(_totalHours - value) > 0.001)
                {
                    _totalHours = value;
                    RaisePropertyChanged(() => TotalHours);
                    RaisePropertyChanged(() => TotalHoursText);
                }
            }
        }
        /// <summary>
        /// N3 gives three decimals with group separators, so 1234.5 displays as 1,234.500 in a
        /// culture that uses commas and points.
        /// </summary>
        public string TotalHoursText { get => $"{TotalHours:N3}"; }

        private double _totalDaysPresent;
        public double TotalDaysPresent
        {
            get { return _totalDaysPresent; }
            set
            {
                if (Math.Abs(_totalDaysPresent - value) > 0.001)
                {
                    _totalDaysPresent = value;
                    RaisePropertyChanged(() => TotalDaysPresent);
                    RaisePropertyChanged(() => TotalDaysPresentText);
                }
            }
        }
        /// <summary>
        /// N1 shows days present to one decimal, so 42.25 displays as 42.3 under the usual rounding
        /// of standard numeric formats.
        /// </summary>
        public string TotalDaysPresentText { get => $"{TotalDaysPresent:N1}"; }

        private double _totalManDays;
        public double TotalManDays
        {
            get { return _totalManDays; }
            set
            {
                if (Math.Abs(_totalManDays - value) > 0.001)
                {
                    _totalManDays = value;
                    RaisePropertyChanged(() => TotalManDays);
                    RaisePropertyChanged(() => TotalManDaysText);
                }
            }
        }
        public string TotalManDaysText { get => $"{TotalManDays:N3}"; }

        private double _totalEmployees;
        public double TotalEmployees
        {
            get { return _totalEmployees; }
            set
            {
                if (Math.Abs(_totalEmployees - value) > 0.001)
                {
                    _totalEmployees = value;
                    RaisePropertyChanged(() => TotalEmployees);
                    RaisePropertyChanged(() => TotalEmployeesText);
                }
            }
        }
        /// <summary>
        /// Though held as a double, the employee count is always a whole number here, and N0 prints
        /// it with no decimals.
        /// </summary>
        public string TotalEmployeesText { get => $"{TotalEmployees:N0}"; }

        private double _totalOvertimeHours;
        public double TotalOvertimeHours
        {
            get { return _totalOvertimeHours; }
            set
            {
                if (Math.Abs(_totalOvertimeHours - value) > 0.001)
                {
                    _totalOvertimeHours = value;
                    RaisePropertyChanged(() => TotalOvertimeHours);
                    RaisePropertyChanged(() => TotalOvertimeHoursText);
                }
            }
        }
        public string TotalOvertimeHoursText { get => $"{TotalOvertimeHours:N3}"; }

        private double _totalDoubleTimeHours;
        public double TotalDoubleTimeHours
        {
            get { return _totalDoubleTimeHours; }
            set
            {
                if (Math.Abs(_totalDoubleTimeHours - value) > 0.001)
                {
                    _totalDoubleTimeHours = value;
                    RaisePropertyChanged(() => TotalDoubleTimeHours);
                    RaisePropertyChanged(() => TotalDoubleTimeHoursText);
                }
            }
        }
        public string TotalDoubleTimeHoursText { get => $"{TotalDoubleTimeHours:N3}"; }

        private double _aveDaysPerEmployee;
        public double AveDaysPerEmployee
        {
            get { return _aveDaysPerEmployee; }
            set
            {
                if (Math.Abs(_aveDaysPerEmployee - value) > 0.001)
                {
                    _aveDaysPerEmployee = value;
                    RaisePropertyChanged(() => AveDaysPerEmployee);
                    RaisePropertyChanged(() => AveDaysPerEmployeeText);
                }
            }
        }
        public string AveDaysPerEmployeeText { get => $"{AveDaysPerEmployee:N3}"; }

        private double _aveManDaysPerEmployee;
        public double AveManDaysPerEmployee
        {
            get { return _aveManDaysPerEmployee; }
            set
            {
                if (Math.Abs(_aveManDaysPerEmployee - value) > 0.001)
                {
                    _aveManDaysPerEmployee = value;
                    RaisePropertyChanged(() => AveManDaysPerEmployee);
                    RaisePropertyChanged(() => AveManDaysPerEmployeeText);
                }
            }
        }
        public string AveManDaysPerEmployeeText { get => $"{AveManDaysPerEmployee:N3}"; }

        private double _aveHoursPerEmployee;
        public double AveHoursPerEmployee
        {
            get { return _aveHoursPerEmployee; }
            set
            {
                if (Math.Abs(_aveHoursPerEmployee - value) > 0.001)
                {
                    _aveHoursPerEmployee = value;
                    RaisePropertyChanged(() => AveHoursPerEmployee);
                    RaisePropertyChanged(() => AveHoursPerEmployeeText);
                }
            }
        }
        public string AveHoursPerEmployeeText { get => $"{AveHoursPerEmployee:N3}"; }

        private double _aveHoursDayPerEmployee;
        public double AveHoursDayPerEmployee
        {
            get { return _aveHoursDayPerEmployee; }
            set
            {
                if (Math.Abs(_aveHoursDayPerEmployee - value) > 0.001)
                {
                    _aveHoursDayPerEmployee = value;
                    RaisePropertyChanged(() => AveHoursDayPerEmployee);
                    RaisePropertyChanged(() => AveHoursDayPerEmployeeText);
                }
            }
        }
        public string AveHoursDayPerEmployeeText { get => $"{AveHoursDayPerEmployee:N3}"; }

        private int _periodDays;
        /// <summary>
        /// Number of calendar days counted by DoCalculations, including both ends of the period;
        /// the Saturday, Sunday and holiday counts below are all counted within this same range.
        /// </summary>
        public int PeriodDays
        {
            get { return _periodDays; }
            set
            {
                if (_periodDays != value)
                {
                    _periodDays = value;
                    RaisePropertyChanged(() => PeriodDays);
                    RaisePropertyChanged(() => PeriodDaysText);
                }
            }
        }
        public string PeriodDaysText { get => $"{PeriodDays}"; }

        private int _periodSaturdays;
        public int PeriodSaturdays
        {
            get { return _periodSaturdays; }
            set
            {
                if (_periodSaturdays != value)
                {
                    _periodSaturdays = value;
                    RaisePropertyChanged(() => PeriodSaturdays);
                    RaisePropertyChanged(() => PeriodSaturdaysText);
                }
            }
        }
        public string PeriodSaturdaysText { get => $"{PeriodSaturdays}"; }

        private int _periodSundays;
        public int PeriodSundays
        {
            get { return _periodSundays; }
            set
            {
                if (_periodSundays != value)
                {
                    _periodSundays = value;
                    RaisePropertyChanged(() => PeriodSundays);
                    RaisePropertyChanged(() => PeriodSundaysText);
                }
            }
        }
        public string PeriodSundaysText { get => $"{PeriodSundays}"; }

        private int _periodHolidays;
        public int PeriodHolidays
        {
            get { return _periodHolidays; }
            set
            {
                if (_periodHolidays != value)
                {
                    _periodHolidays = value;
                    RaisePropertyChanged(() => PeriodHolidays);
                    RaisePropertyChanged(() => PeriodHolidaysText);
                }
            }
        }
        public string PeriodHolidaysText { get => $"{PeriodHolidays}"; }

        private List<DateTime> _holidaysList;
        /// <summary>
        /// Holiday dates for the queried period, kept in date order; DoCalculations matches days
        /// against it with exact DateTime equality, so the time part of each value must agree as
        /// well as the date.
        /// </summary>
        public List<DateTime> HolidaysList
        {
            get { return _holidaysList; }
            set
            {
                if (_holidaysList != value)
                {
                    _holidaysList = value;
                    RaisePropertyChanged(() => HolidaysList);
                }
            }
        }


        #endregion
        #region Constructor & Methods

        /// <summary>
        /// The data services are created directly here, not injected. Assigning an empty collection
        /// goes through the setter, so the view starts in the no-records state, and HolidaysList is
        /// non-null before any load runs.
        /// </summary>
        public EmployeePeriodAttendanceTotalsViewModel()
        {
            _attendanceDataService = new EmployeeMonthlyAttendanceDataService();
            holidaysDataService = new PublicHolidaysDataService();
            AttendanceRecords = new ObservableCollection<EmployeeMonthlyAttendanceObject>();
            HolidaysList = new List<DateTime>();
        }

        /// <summary>
        /// Runs as async void, so callers cannot await it or see its exceptions; every failure is
        /// caught below, logged to App Center and shown as an alert.
        /// </summary>
        private async void RefreshData()
        {
            try
            {
                UserDialogs.Instance.ShowLoading("Loading records...");

                // Clears the old rows right away so the list empties while the new query runs; the
                // view's record flags stay as they were until the new collection is assigned two
                // lines down.
                AttendanceRecords.Clear();

                // ConfigureAwait(true) resumes on the captured context, so the property setters
                // that follow run on the UI thread where bindings expect them.
                var records = await _attendanceDataService.GetAllRecords(AttendanceQuery).ConfigureAwait(true);
                // Replacing the collection instead of filling the old one makes the setter
                // recalculate the record flags; rows are sorted by employee number and name for
                // display.
                AttendanceRecords = new ObservableCollection<EmployeeMonthlyAttendanceObject>(records.OrderBy(a => a.EmployeeNumberWithFullName));

                var phResults = new List<PublicHolidayObject>(await holidaysDataService.GetAllPublicHolidays(AttendanceQuery).ConfigureAwait(true));
                phResults = new List<PublicHolidayObject>(phResults.OrderBy(i => i.HolidayDate));
                // Only the dates are kept, already in ascending order, for the membership checks
                // in DoCalculations.
                HolidaysList = phResults.Select(a => a.HolidayDate).ToList();

                // Must come after both loads above, since it reads AttendanceRecords and
                // HolidaysList and uses the SelectedPeriod stored by FetchData.
                DoCalculations();

                UserDialogs.Instance.HideLoading();
            }
            catch (Exception ex)
            {
                // The Function attribute tags the App Center error report with this method's name;
                // the loading dialog is hidden here too so a failed load does not leave it on
                // screen.
                var attributes = new Dictionary<string, string> { { "Function", "RefreshData" } };
                Crashes.TrackError(ex, attributes);

                UserDialogs.Instance.HideLoading();
                UserDialogs.Instance.Alert("There was an error loading the records!", "Load Error");
            }

        }

        /// <summary>
        /// Counts calendar, weekend and holiday days for the period up to today, then sums the
        /// attendance rows and divides by the number of distinct employees. It expects
        /// SelectedPeriod to be non-null, which FetchData ensures before RefreshData calls this.
        /// </summary>
        private void DoCalculations()
        {
            var periodStartDate = SelectedPeriod.StartDate.GetValueOrDefault();
            // An end date in the future is replaced by today, so a period still in progress is
            // only counted up to today. For example, a 1 to 31 March period viewed on 10 March
            // ends on 10 March.
            var periodEndDate = SelectedPeriod.EndDate.GetValueOrDefault().Date > DateTime.Today ? DateTime.Today : SelectedPeriod.EndDate.GetValueOrDefault();

            // The +1 includes both ends: 1 March to 10 March gives a difference of 9 days and a
            // PeriodDays of 10. Days counts only whole days, so a time part on either date can
            // change the result.
            PeriodDays = periodEndDate.Subtract(periodStartDate).Days + 1;

            var saturdayCount = 0;
            var sundayCount = 0;
            var holidayCount = 0;
            for (var index = 0; index < PeriodDays; index++)
            {
                var date = periodStartDate.AddDays(index);
                // A holiday that falls on a weekend is counted both as a holiday and as a Saturday
                // or Sunday, so these counts can overlap.
                if (HolidaysList.Contains(date))
                {
                    holidayCount++;
                }
                switch (date.DayOfWeek)
                {
                    case DayOfWeek.Sunday:
                        sundayCount++;
                        break;
                    case DayOfWeek.Saturday:
                        saturdayCount++;
                        break;
                }
            }
            // The counts are built in locals and assigned once each, so the view gets one change
            // event per figure instead of one per loop step.
            PeriodSaturdays = saturdayCount;
            PeriodSundays = sundayCount;
            PeriodHolidays = holidayCount;

            TotalDaysPresent = AttendanceRecords.Sum(x => x.TotalDaysAttendance);
            TotalManDays = AttendanceRecords.Sum(x => x.TotalManDays);
            TotalHours = AttendanceRecords.Sum(x => x.TotalHours);
            TotalOvertimeHours = AttendanceRecords.Sum(x => x.TotalOvertimeHours);
            // Employees are counted as distinct ObjectId values across the loaded rows, not as the
            // number of rows.
            TotalEmployees = AttendanceRecords.Select(e => e.ObjectId).Distinct().Count();

            // Each average divides a period total by the distinct employee count. For example, 3
            // employees with 45 days present and 360 hours give 15 days and 120 hours per
            // employee.
            AveDaysPerEmployee = TotalDaysPresent / TotalEmployees;
            AveManDaysPerEmployee = TotalManDays / TotalEmployees;
            AveHoursPerEmployee = TotalHours / TotalEmployees;
            // Hours per day comes from the two averages above, not from the raw totals. In the
            // example, 120 hours divided by 15 days gives 8 hours per day.
            AveHoursDayPerEmployee = AveHoursPerEmployee / AveDaysPerEmployee;
        }

        /// <summary>
        /// Does nothing at all when period is null, so the current figures and texts stay on
        /// screen. Otherwise the period is stored first, because the query, the header text and
        /// DoCalculations all read SelectedPeriod.
        /// </summary>
        private void FetchData(FinancialPeriodObject period, ObservableCollection<BusinessUnitObject> businessUnits = null)
        {
            if (period != null)
            {
                SelectedPeriod = period;

                ViewDescriptionText = $"Attendance for {SelectedPeriod.PeriodName}";
                AttendanceQuery = new ViewQuerySelectionObject
                {
                    FilterFinancePeriod = SelectedPeriod
                };

                // Units passed by the caller win and are added to the query filter. Without them,
                // the query has no unit filter and only the header text is taken from the user's
                // access.
                if (businessUnits != null && businessUnits.Count > 0)
                {
                    AttendanceQuery.FilterByBusinessUnits = businessUnits;

                    if (businessUnits.Count > 1)
                    {
                        // Names are joined with a comma and a space, so North, South and East read
                        // as "North, South, East". A null first name becomes empty, while a later
                        // null name leaves an empty gap between commas.
                        var buText = businessUnits[0].BUName ?? "";
                        for (var index = 1; index < businessUnits.Count; index++)
                        {
                            buText = $"{buText}, {businessUnits[index].BUName}";
                        }
                        ViewBusinessUnitsText = buText;
                    }
                    else
                    {
                        ViewBusinessUnitsText = businessUnits[0].BUName ?? "";
                    }
                }
                else if (UserAccess.Instance.IsSpecialUser)
                {
                    ViewBusinessUnitsText = "Viewing All Business Units";
                }
                else if (UserAccess.Instance.AllowedBusinessUnits.Count > 1)
                {
                    // Builds the same comma-separated list from the user's allowed business units,
                    // in their stored order.
                    var buText = UserAccess.Instance.AllowedBusinessUnits[0].BUName ?? "";
                    for (var index = 1; index < UserAccess.Instance.AllowedBusinessUnits.Count; index++)
                    {
                        buText = $"{buText}, {UserAccess.Instance.AllowedBusinessUnits[index].BUName}";
                    }
                    ViewBusinessUnitsText = buText;
                }
                else
                {
                    // Reached when the user has at most one allowed unit, and it reads the first
                    // entry of that list.
                    ViewBusinessUnitsText = UserAccess.Instance.AllowedBusinessUnits[0].BUName ?? "";
                }

                // Starts loading without waiting for it, so this method returns before the records
                // arrive and the totals are set later, when the load completes.
                RefreshData();
            }
        }

        #endregion
        #region Public methods
        /// <summary>
        /// Public entry point the view calls with the chosen period and business units; a null or
        /// empty unit collection means no unit filter.
        /// </summary>
        public void LoadData(FinancialPeriodObject selectedPeriod, ObservableCollection<BusinessUnitObject> businessUnits)
        {
            FetchData(selectedPeriod, businessUnits);
        }
        #endregion
    }

    /// <summary>
    /// A plain holder for one row of totals per business unit, using the same day, man-day and hour
    /// figures as the view model above; the view model in this file never builds one.
    /// </summary>
    public class AttendanceTotalsRecord
    {
        public string BusinessUnit { get; set; }

        public double TotalDays { get; set; }

        public double TotalManDays { get; set; }

        public double TotalHours { get; set; }

        public double TotalOtHours { get; set; }

        public double TotalDtHours { get; set; }
    }
}
