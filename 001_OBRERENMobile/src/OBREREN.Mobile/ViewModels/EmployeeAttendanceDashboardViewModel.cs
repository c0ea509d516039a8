/*
 * Builds a one-day attendance dashboard for a mobile page. LoadData hands a date and optional
 * business units to FetchData, which sets the heading texts and a query object, then calls
 * RefreshData. RefreshData loads attendance records and employees through two data services, and
 * DoAttendanceCalculations splits them into card lists, counts and chart groups. Each card command
 * calls ViewSelectedDataItem, which pushes a list page bound to the matching collection. Every
 * derived collection is replaced rather than edited, so the setters' RaisePropertyChanged calls
 * are what refresh the bindings.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Acr.UserDialogs;
using OBREREN.Mobile.Views;
using welleDex.Shared.DataService;
using welleDex.Shared.Interfaces;
using welleDex.Shared.Model;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;

namespace OBREREN.Mobile.ViewModels
{
    public class EmployeeAttendanceDashboardViewModel : ViewModelBase
    {
        #region Properties and Commands

        /// <summary>
        /// Assigned from outside and read only by ViewSelectedDataItem to push list pages, so it
        /// must be set before any card command runs.
        /// </summary>
        public INavigation Navigation;
        private readonly IAttendanceRecordsDataService _attendanceDataService;
        private readonly IEmployeeDataService _employeeDataService;

        private ObservableCollection<AttendanceRecordObject> _attendanceRecords;
        private ObservableCollection<EmployeeObject> _employeeRecords;

        /// <summary>
        /// Filter from the last FetchData call, holding a single day's window, a sort and optional
        /// business units. RefreshData passes it to both services, and DoAttendanceCalculations
        /// reads its start date to pick the weekday rule; until FetchData runs it is null.
        /// </summary>
        private ViewQuerySelectionObject AttendanceQuery { get; set; }

        /// <summary>
        /// Like the other collection properties, the setter raises a change only when a different
        /// instance is assigned, so Clear() on the current instance does not raise this property's
        /// change event.
        /// </summary>
        public ObservableCollection<AttendanceRecordObject> AttendanceRecords
        {
            get => _attendanceRecords;
            set
            {
                if (_attendanceRecords != value)
                {
                    _attendanceRecords = value;
                    RaisePropertyChanged(() => AttendanceRecords);
                }
            }
        }

        public ObservableCollection<EmployeeObject> EmployeeRecords
        {
            get => _employeeRecords;
            set
            {
                if (_employeeRecords != value)
                {
                    _employeeRecords = value;
                    RaisePropertyChanged(() => EmployeeRecords);
                }
            }
        }

        #region Top Cards

        private string _viewDescriptionText;

        public string ViewDescriptionText
        {
            get => _viewDescriptionText;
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
            get => _viewBusinessUnitsText;
            set
            {
                if (_viewBusinessUnitsText != value)
                {
                    _viewBusinessUnitsText = value;
                    RaisePropertyChanged(() => ViewBusinessUnitsText);
                }
            }
        }

        /// <summary>
        /// Fixed colour for card values; ValueTextColorAbsent falls back to the same value.
        /// </summary>
        public string ValueTextColor => "#2196F3";

        private int _clockingCount;

        public int ClockingCount
        {
            get => _clockingCount;
            set
            {
                if (_clockingCount != value)
                {
                    _clockingCount = value;
                    RaisePropertyChanged(() => ClockingCount);
                }
            }
        }

        private int _manualCaptureCount;

        public int ManualCaptureCount
        {
            get => _manualCaptureCount;
            set
            {
                if (_manualCaptureCount != value)
                {
                    _manualCaptureCount = value;
                    RaisePropertyChanged(() => ManualCaptureCount);
                }
            }
        }

        private int _sickCount;

        public int SickCount
        {
            get => _sickCount;
            set
            {
                if (_sickCount != value)
                {
                    _sickCount = value;
                    RaisePropertyChanged(() => SickCount);
                }
            }
        }

        private int _otherLeaveCount;

        public int OtherLeaveCount
        {
            get => _otherLeaveCount;
            set
            {
                if (_otherLeaveCount != value)
                {
                    _otherLeaveCount = value;
                    RaisePropertyChanged(() => OtherLeaveCount);
                }
            }
        }

        private int _absentCount;

        public int AbsentCount
        {
            get => _absentCount;
            set
            {
                if (_absentCount != value)
                {
                    _absentCount = value;
                    RaisePropertyChanged(() => AbsentCount);
                    // ValueTextColorAbsent is computed from AbsentCount, so it gets its own change
                    // notice whenever the count changes.
                    RaisePropertyChanged(() => ValueTextColorAbsent);
                }
            }
        }

        /// <summary>
        /// Red once anyone is absent and blue otherwise: AbsentCount 3 gives "#ff5252", 0 gives
        /// "#2196F3".
        /// </summary>
        public string ValueTextColorAbsent => AbsentCount > 0 ? "#ff5252" : "#2196F3";

        private int _clockingNotRequiredCount;

        public int ClockingNotRequiredCount
        {
            get => _clockingNotRequiredCount;
            set
            {
                if (_clockingNotRequiredCount != value)
                {
                    _clockingNotRequiredCount = value;
                    RaisePropertyChanged(() => ClockingNotRequiredCount);
                }
            }
        }

        #endregion

        #region Charts Data

        private ObservableCollection<DataGroupForChart> _attendanceGroupsForChart;

        public ObservableCollection<DataGroupForChart> AttendanceGroupsForChart
        {
            get => _attendanceGroupsForChart;
            set
            {
                if (_attendanceGroupsForChart != value)
                {
                    _attendanceGroupsForChart = value;
                    RaisePropertyChanged(() => AttendanceGroupsForChart);
                }
            }
        }

        #endregion

        #region Lists

        private ObservableCollection<EmployeeObject> _employeesNotRequiredToClock;

        public ObservableCollection<EmployeeObject> EmployeesNotRequiredToClock
        {
            get => _employeesNotRequiredToClock;
            set
            {
                if (_employeesNotRequiredToClock != value)
                {
                    _employeesNotRequiredToClock = value;
                    RaisePropertyChanged(() => EmployeesNotRequiredToClock);
                }
            }
        }

        private ObservableCollection<EmployeeObject> _employeesAbsent;

        public ObservableCollection<EmployeeObject> EmployeesAbsent
        {
            get => _employeesAbsent;
            set
            {
                if (_employeesAbsent != value)
                {
                    _employeesAbsent = value;
                    RaisePropertyChanged(() => EmployeesAbsent);
                }
            }
        }

        private ObservableCollection<AttendanceRecordObject> _leaveRecords;

        public ObservableCollection<AttendanceRecordObject> LeaveRecords
        {
            get => _leaveRecords;
            set
            {
                if (_leaveRecords != value)
                {
                    _leaveRecords = value;
                    RaisePropertyChanged(() => LeaveRecords);
                }
            }
        }

        private ObservableCollection<AttendanceRecordObject> _clockedEmployees;

        public ObservableCollection<AttendanceRecordObject> ClockedEmployees
        {
            get => _clockedEmployees;
            set
            {
                if (_clockedEmployees != value)
                {
                    _clockedEmployees = value;
                    RaisePropertyChanged(() => ClockedEmployees);
                }
            }
        }

        private ObservableCollection<AttendanceRecordObject> _manualCaptureRecords;

        public ObservableCollection<AttendanceRecordObject> ManualCaptureRecords
        {
            get => _manualCaptureRecords;
            set
            {
                if (_manualCaptureRecords != value)
                {
                    _manualCaptureRecords = value;
                    RaisePropertyChanged(() => ManualCaptureRecords);
                }
            }
        }

        private ObservableCollection<AttendanceRecordObject> _sickRecords;

        public ObservableCollection<AttendanceRecordObject> SickRecords
        {
            get => _sickRecords;
            set
            {
                if (_sickRecords != value)
                {
                    _sickRecords = value;
                    RaisePropertyChanged(() => SickRecords);
                }
            }
        }

        private ObservableCollection<AttendanceRecordObject> _otherLeaveRecords;

        public ObservableCollection<AttendanceRecordObject> OtherLeaveRecords
        {
            get => _otherLeaveRecords;
            set
            {
                if (_otherLeaveRecords != value)
                {
                    _otherLeaveRecords = value;
                    RaisePropertyChanged(() => OtherLeaveRecords);
                }
            }
        }

        #endregion

        /// <summary>
        /// Maps a card index to a list page: 0 absent, 1 clocked, 2 manual, 3 sick, 4 other leave,
        /// 5 clocking not required, and any other value does nothing. This order differs from the
        /// order of AttendanceGroupsForChart. Being async void, an exception from PushAsync is not
        /// caught here.
        /// </summary>
        private async void ViewSelectedDataItem(int selected)
        {
            switch (selected)
            {
                case 0:
                    // The absent and not-required lists hold EmployeeObject items, so they use
                    // ClockingEmployeeListPage, while the other four hold attendance records and
                    // use EmployeeAttendanceListPage.
                    await Navigation.PushAsync(new ClockingEmployeeListPage(EmployeesAbsent, "Employees Absent"));
                    break;
                case 1:
                    await Navigation.PushAsync(new EmployeeAttendanceListPage(ClockedEmployees, "Employees Clocked", false));
                    break;
                case 2:
                    await Navigation.PushAsync(new EmployeeAttendanceListPage(ManualCaptureRecords, "Manual Captures", false));
                    break;
                case 3:
                    await Navigation.PushAsync(new EmployeeAttendanceListPage(SickRecords, "Sick Leave", false));
                    break;
                case 4:
                    await Navigation.PushAsync(new EmployeeAttendanceListPage(OtherLeaveRecords, "Employees on Leave", false));
                    break;
                case 5:
                    await Navigation.PushAsync(new ClockingEmployeeListPage(EmployeesNotRequiredToClock, "Clocking Not Required"));
                    break;
            }
        }

        #region Commands

        public RelayCommand RefreshCommand { get; set; }
        public RelayCommand EmployeesAbsentCommand { get; set; }
        public RelayCommand EmployeesClockingNotRequiredCommand { get; set; }
        public RelayCommand EmployeesClockedCommand { get; set; }
        public RelayCommand EmployeesManualCommand { get; set; }
        public RelayCommand EmployeesSickCommand { get; set; }
        public RelayCommand EmployeesLeaveCommand { get; set; }

        /// <summary>
        /// Runs from the constructor only outside design mode, so in the designer every command
        /// property stays null.
        /// </summary>
        private void LoadCommands()
        {
            RefreshCommand = new RelayCommand(ExecuteRefresh, CanExecuteRefresh);
            EmployeesAbsentCommand = new RelayCommand(ExecuteEmployeesAbsent, CanExecuteEmployeesAbsent);
            EmployeesClockingNotRequiredCommand = new RelayCommand(ExecuteEmployeesClockingNotRequired, CanExecuteEmployeesClockingNotRequired);
            EmployeesClockedCommand = new RelayCommand(ExecuteEmployeesClocked, CanExecuteEmployeesClocked);
            EmployeesManualCommand = new RelayCommand(ExecuteEmployeesManual, CanExecuteEmployeesManual);
            EmployeesSickCommand = new RelayCommand(ExecuteEmployeesSick, CanExecuteEmployeesSick);
            EmployeesLeaveCommand = new RelayCommand(ExecuteEmployeesLeave, CanExecuteEmployeesLeave);
        }

        /// <summary>
        /// Every CanExecute method below returns true, so the buttons are never disabled by their
        /// commands.
        /// </summary>
        private bool CanExecuteEmployeesLeave()
        {
            return true;
        }

        private void ExecuteEmployeesLeave()
        {
            ViewSelectedDataItem(4);
        }

        private bool CanExecuteEmployeesSick()
        {
            return true;
        }

        private void ExecuteEmployeesSick()
        {
            ViewSelectedDataItem(3);
        }

        private bool CanExecuteEmployeesManual()
        {
            return true;
        }

        private void ExecuteEmployeesManual()
        {
            ViewSelectedDataItem(2);
        }

        private bool CanExecuteEmployeesClocked()
        {
            return true;
        }

        private void ExecuteEmployeesClocked()
        {
            ViewSelectedDataItem(1);
        }

        private bool CanExecuteEmployeesClockingNotRequired()
        {
            return true;
        }

        private void ExecuteEmployeesClockingNotRequired()
        {
            ViewSelectedDataItem(5);
        }

        private bool CanExecuteEmployeesAbsent()
        {
            return true;
        }

        private void ExecuteEmployeesAbsent()
        {
            ViewSelectedDataItem(0);
        }

        private bool CanExecuteRefresh()
        {
            return true;
        }

        /// <summary>
        /// Reloads with the existing AttendanceQuery without rebuilding it, so the date and
        /// business-unit texts stay as FetchData last set them.
        /// </summary>
        private void ExecuteRefresh()
        {
            RefreshData();
        }

        #endregion

        #endregion

        #region Methods

        /// <summary>
        /// Async void, so callers cannot await it, and every failure is handled in the catch block.
        /// The loading overlay is hidden on both the success path and the error path.
        /// </summary>
        private async void RefreshData()
        {
            try
            {
                UserDialogs.Instance.ShowLoading("Loading records...");

                // Clearing the current instance empties bound views while the service call is
                // awaited, and the later assignment swaps in a new instance. If a load throws, the
                // card lists and counts keep their previous values because the calculations are
                // skipped.
                AttendanceRecords.Clear();
                var attendanceRecords = await _attendanceDataService.GetAllRecordsForAttendanceDashboard(AttendanceQuery);
                AttendanceRecords = new ObservableCollection<AttendanceRecordObject>(attendanceRecords);

                EmployeeRecords.Clear();
                var employees = await _employeeDataService.GetAllRecordsForAttendanceDashboard(AttendanceQuery);
                EmployeeRecords = new ObservableCollection<EmployeeObject>(employees);

                // Must follow both loads, because absence is found by comparing the employee list
                // against the attendance records.
                DoAttendanceCalculations();

                UserDialogs.Instance.HideLoading();
            }
            catch (Exception ex)
            {
                // Reports the failure to App Center with the function name as a tag before telling
                // the user.
                var attributes = new Dictionary<string, string> { { "Function", "RefreshData" } };
                Crashes.TrackError(ex, attributes);

                UserDialogs.Instance.HideLoading();
                UserDialogs.Instance.Alert("There was an error loading the records!", "Load Error");
            }
        }

        /// <summary>
        /// A DateTime.MinValue date skips everything, leaving the texts and query untouched and
        /// starting no refresh. Otherwise the query is rebuilt and RefreshData runs once every
        /// business-unit branch has finished.
        /// </summary>
        private void FetchData(DateTime startDate, ObservableCollection<BusinessUnitObject> businessUnits = null)
        {
            if (startDate != DateTime.MinValue)
            {
                // Equality with DateTime.Today needs a midnight time part, so today's date
                // carrying a time such as 10:00 takes the else branch and shows the long date
                // instead of "Today".
                if (startDate == DateTime.Today)
                {
                    ViewDescriptionText = "Attendance for Today";
                }
                else
                {
                    ViewDescriptionText = "Attendance for " + startDate.ToLongDateString();
                }

                // The time is dropped to cover the whole calendar day, from 00:00:00 to 23:59:59,
                // whatever time startDate carried.
                DateTime filterStart = new DateTime(startDate.Year, startDate.Month, startDate.Day, 0, 0, 0);
                DateTime filterEnd = new DateTime(startDate.Year, startDate.Month, startDate.Day, 23, 59, 59);

                // The query sorts records newest first by StartDateTime.
                AttendanceQuery = new ViewQuerySelectionObject()
                {
                    //Fields
                    SortField = "StartDateTime",
                    SortDescending = true,

                    //Filter
                    FilterStartDate = filterStart,
                    FilterEndDate = filterEnd
                };

                // Business units are resolved in priority order: an explicit non-empty list, then
                // the special-user case with no unit filter, then the units the user may view.
                if (businessUnits != null && businessUnits.Count > 0)
                {
                    // Business Units
                    AttendanceQuery.FilterByBusinessUnits = businessUnits;

                    if (businessUnits.Count > 1)
                    {
                        // Joins names with ", ", so units named A, B and C give "A, B, C". Only a
                        // null first name is replaced with "", and a later null adds an empty
                        // piece, so [null, "B"] gives ", B".
                        string tempBUs = businessUnits[0].BUName ?? "";
                        for (var a = 1; a < businessUnits.Count; a++)
                        {
                            tempBUs = tempBUs + ", " + businessUnits[a].BUName;
                        }

                        ViewBusinessUnitsText = tempBUs;
                    }
                    else
                    {
                        ViewBusinessUnitsText = businessUnits[0].BUName ?? "";
                    }
                }
                else if (welleDex.Shared.Common.UserAccess.Instance.IsSpecialUser)
                {
                    // FilterByBusinessUnits stays unset here, so the query carries only the date
                    // window.
                    ViewBusinessUnitsText = "Viewing All Business Units";
                }
                else
                {
                    //Get users allowed bu's based on Dashboard Attendance access and limit query by those bu's
                    string[] needed = { "Read", "Update", "Delete" };
                    // Keeps permissions whose DashboardAttendanceAccess is Read, Update or Delete,
                    // takes their business units and sorts them by BUName, so the joined text
                    // below is alphabetical.
                    var allowedBUsOrdered = new ObservableCollection<BusinessUnitObject>(welleDex.Shared.Common.UserAccess.Instance.AllowedBusinessUnitsPermissionsForCurrentCompany
                        .Where(r => needed.Contains(r.DashboardAttendanceAccess))
                        .Select(b => b.BusinessUnit).OrderBy(s => s.BUName));
                                 
                    if (allowedBUsOrdered.Count > 0)
                    {
                        // Business Units
                        AttendanceQuery.FilterByBusinessUnits = allowedBUsOrdered;

                        if (allowedBUsOrdered.Count > 1)
                        {
                            string tempBUs = allowedBUsOrdered[0].BUName ?? "";
                            for (var a = 1; a < allowedBUsOrdered.Count; a++)
                            {
                                tempBUs = tempBUs + ", " + allowedBUsOrdered[a].BUName;
                            }

                            ViewBusinessUnitsText = tempBUs;
                        }
                        else
                        {
                            ViewBusinessUnitsText = allowedBUsOrdered[0].BUName ?? "";
                        }
                    }
                    else
                    {
                        // No unit filter is assigned in this case, so the query carries only the
                        // date window, and RefreshData still runs.
                        ViewBusinessUnitsText = "No Business Units!!";
                    }
                }

                RefreshData();
            }
        }

        /// <summary>
        /// Derives every card list, count and chart group from AttendanceRecords and
        /// EmployeeRecords, replacing each collection so bindings update.
        /// </summary>
        private void DoAttendanceCalculations()
        {
            //Get Leave Records
            LeaveRecords = new ObservableCollection<AttendanceRecordObject>(AttendanceRecords.Where(l => l.AttendanceType == "LEAVE"));
            // Employees are split by RatesCode.ClockingNotRequired into a not-required group and a
            // group expected to clock, so every employee needs a RatesCode.
            EmployeesNotRequiredToClock =
                new ObservableCollection<EmployeeObject>(EmployeeRecords.Where(y => y.RatesCode.ClockingNotRequired));
            var employeeRecordsForClocking =
                new ObservableCollection<EmployeeObject>(EmployeeRecords.Where(y => y.RatesCode.ClockingNotRequired == false));

            ObservableCollection<EmployeeObject> employeeRecordsForNormalDay;
            // When AttendanceQuery is null the ?. comparisons yield null, which is not equal to
            // either weekend day, so the weekday branch is taken and all clocking employees are
            // expected.
            if (AttendanceQuery?.FilterStartDate.GetValueOrDefault().DayOfWeek ==
                DayOfWeek.Saturday ||
                AttendanceQuery?.FilterStartDate.GetValueOrDefault().DayOfWeek ==
                DayOfWeek.Sunday)
            {
                if (AttendanceQuery.FilterStartDate.GetValueOrDefault().DayOfWeek ==
                    DayOfWeek.Saturday)
                {
                    // On a Saturday only employees whose WorkSchedule marks Saturday as a normal
                    // day are expected, and Sunday works the same way below.
                    employeeRecordsForNormalDay = new ObservableCollection<EmployeeObject>(employeeRecordsForClocking
                        .Where(s => s.WorkSchedule.NormalDaySaturday));
                }
                else
                {
                    employeeRecordsForNormalDay = new ObservableCollection<EmployeeObject>(employeeRecordsForClocking
                        .Where(s => s.WorkSchedule.NormalDaySunday));
                }
            }
            else
            {
                employeeRecordsForNormalDay = new ObservableCollection<EmployeeObject>(employeeRecordsForClocking);
            }

            // Expected employees count as absent only when no attendance record of any type
            // matches their ObjectId, and the next step also drops any with a leave record. For
            // example, with five expected employees where A clocked and B has a leave record,
            // three are absent. Each record needs a non-null Employee.
            var employeeRecordsForAttendanceAbsent = new ObservableCollection<EmployeeObject>(
                employeeRecordsForNormalDay.Where(t2 => AttendanceRecords.All(t1 => t2.ObjectId != t1.Employee.ObjectId))
            );

            EmployeesAbsent = new ObservableCollection<EmployeeObject>(
                employeeRecordsForAttendanceAbsent.Where(t2 => LeaveRecords.All(t1 => t2.ObjectId != t1.Employee.ObjectId))
            );

            // Counts are set after the lists so that the AbsentCount setter's colour notice
            // follows the new list.
            AbsentCount = EmployeesAbsent.Count();
            ClockingNotRequiredCount = EmployeesNotRequiredToClock.Count();

            //Get Clocked Employees
            ClockedEmployees = new ObservableCollection<AttendanceRecordObject>(AttendanceRecords.Where(z=>z.AttendanceType == "CLOCKING"));
            // ClockedEmployees and the counts below match AttendanceType exactly and
            // case-sensitively, so a record of any other type appears in no card except through
            // the absence check.
            ClockingCount = ClockedEmployees.Count;

            //Get Manual Captures
            ManualCaptureRecords = new ObservableCollection<AttendanceRecordObject>(AttendanceRecords.Where(y => y.AttendanceType == "MANUAL"));
            ManualCaptureCount = ManualCaptureRecords.Count;

            //Get Sick leave
            SickRecords = new ObservableCollection<AttendanceRecordObject>(AttendanceRecords.Where(s => s.AttendanceType == "LEAVE" && s.LeaveType == "SICK"));
            // Sick means LEAVE with LeaveType "SICK". Other leave takes every other LeaveType,
            // null included, so SickCount plus OtherLeaveCount always equals the LEAVE record
            // count, e.g. 2 sick and 3 other out of 5.
            SickCount = SickRecords.Count;

            //Get other type of Leave
            OtherLeaveRecords = new ObservableCollection<AttendanceRecordObject>(AttendanceRecords.Where(s => s.AttendanceType == "LEAVE" && s.LeaveType != "SICK"));
            OtherLeaveCount = OtherLeaveRecords.Count;

            //Chart Data
            DataGroupForChart clockingGroup = new DataGroupForChart("CLOCKING", ClockingCount);
            // Each chart group pairs a label with the count just computed, so the chart shows the
            // same numbers as the cards.
            DataGroupForChart absentGroup = new DataGroupForChart("ABSENT", AbsentCount);
            DataGroupForChart manualGroup = new DataGroupForChart("MANUAL", ManualCaptureCount);
            DataGroupForChart sickGroup = new DataGroupForChart("SICK", SickCount);
            DataGroupForChart leaveGroup = new DataGroupForChart("LEAVE", OtherLeaveCount);
            DataGroupForChart clockingNotRequiredGroup = new DataGroupForChart("CLOCKING NOT REQUIRED", ClockingNotRequiredCount);

            // The chart collection is rebuilt as a new instance on every calculation, in the order
            // clocking, absent, manual, sick, leave, not required.
            AttendanceGroupsForChart = new ObservableCollection<DataGroupForChart>()
            {
                clockingGroup, absentGroup, manualGroup, sickGroup, leaveGroup, clockingNotRequiredGroup
            };
        }

        #endregion

        /// <summary>
        /// Creates the data services directly and starts most collections empty, so RefreshData's
        /// Clear calls work before any load. ClockedEmployees and AttendanceGroupsForChart stay
        /// null until the first calculation. Design mode returns before any commands are created.
        /// </summary>
        public EmployeeAttendanceDashboardViewModel()
        {
            _attendanceDataService = new AttendanceRecordsDataService();
            _employeeDataService = new EmployeeDataService();

            AttendanceRecords = new ObservableCollection<AttendanceRecordObject>();
            EmployeeRecords = new ObservableCollection<EmployeeObject>();

            EmployeesAbsent = new ObservableCollection<EmployeeObject>();
            EmployeesNotRequiredToClock = new ObservableCollection<EmployeeObject>();

            LeaveRecords = new ObservableCollection<AttendanceRecordObject>();
            ManualCaptureRecords = new ObservableCollection<AttendanceRecordObject>();
            SickRecords = new ObservableCollection<AttendanceRecordObject>();
            OtherLeaveRecords = new ObservableCollection<AttendanceRecordObject>();

            if (IsInDesignMode) return;

            LoadCommands();
        }

        /// <summary>
        /// Public entry point for the page: passes the chosen date and units to FetchData, which
        /// does nothing for DateTime.MinValue.
        /// </summary>
        public void LoadData(DateTime date, ObservableCollection<BusinessUnitObject> businessUnits)
        {
            FetchData(date, businessUnits);
        }
    }
}
