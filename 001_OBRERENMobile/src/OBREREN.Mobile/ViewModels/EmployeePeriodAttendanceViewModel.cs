/*
 * Loads and shows per-employee monthly attendance for one financial period, narrowed to a set of
 * business units. LoadData hands the period and units to FetchData, which sets the two header
 * texts, builds AttendanceQuery and starts RefreshData. RefreshData fetches the records through
 * the data service and assigns a new sorted AttendanceRecords collection, whose setter keeps the
 * two visibility flags opposite. Choosing a row pushes a detail page filtered to that employee
 * over the period's whole days, then clears the selection. RefreshCommand reruns RefreshData with
 * the stored query, so LoadData should run first.
 */
using OBREREN.Mobile.Views;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using welleDex.Shared.DataService;
using welleDex.Shared.Interfaces;
using welleDex.Shared.Model;
using Acr.UserDialogs;
using Microsoft.AppCenter.Crashes;
using welleDex.Shared.Common;
using Xamarin.Forms;

namespace OBREREN.Mobile.ViewModels
{
    public class EmployeePeriodAttendanceViewModel : ViewModelBase
    {
        /// <summary>
        /// Set by the owning page; it must be assigned before a row is selected, because
        /// DisplayEmployeeInformation pushes onto it.
        /// </summary>
        public INavigation Navigation;

        private readonly IEmployeeMonthlyAttendanceDataService _attendanceDataService;
         
        /// <summary>
        /// Built by FetchData and reused by every later RefreshData call, including the ones made
        /// through RefreshCommand.
        /// </summary>
        private ViewQuerySelectionObject AttendanceQuery { get; set; }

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
            get { return _isRecordsAvailable; }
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
            get { return _isNoRecordsAvailable; }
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
        /// Assigning a collection recalculates the visibility flags, but changes made in place
        /// (Clear, Add) do not pass through this setter.
        /// </summary>
        public ObservableCollection<EmployeeMonthlyAttendanceObject> AttendanceRecords
        {
            get
            {
                return _attendanceRecords;
            }
            set
            {
                if (_attendanceRecords != value)
                {
                    _attendanceRecords = value;
                    RaisePropertyChanged(() => AttendanceRecords);

                    // Null and empty are treated the same: a list of 3 items sets
                    // IsRecordsAvailable, while null or a count of 0 sets IsNoRecordsAvailable.
                    if (_attendanceRecords!=null)
                    {
                        if (_attendanceRecords.Count>0)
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

        private EmployeeMonthlyAttendanceObject _selectedAttendance;
        public EmployeeMonthlyAttendanceObject SelectedAttendance
        {
            get { return _selectedAttendance; }
            set
            {
                if (_selectedAttendance != value)
                {
                    _selectedAttendance = value;
                    RaisePropertyChanged(() => SelectedAttendance);

                    // Resetting the selection to null after navigation re-enters this setter, and
                    // this check stops that reset from opening another page.
                    if (_selectedAttendance!=null)
                    {
                        DisplayEmployeeInformation(_selectedAttendance);                        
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

        /// <summary>
        /// The query runs from midnight on the period's first day to 23:59:59 on its last day. A
        /// period ending on some day at 00:00 therefore still includes that day's entries. A
        /// missing start or end date becomes DateTime.MinValue through GetValueOrDefault.
        /// SelectedPeriod is set by FetchData before any records exist to select.
        /// </summary>
        private async void DisplayEmployeeInformation(EmployeeMonthlyAttendanceObject selected)
        {
            var employee = selected.Employee;
            var startDate = SelectedPeriod.StartDate.GetValueOrDefault();
            var endDate = SelectedPeriod.EndDate.GetValueOrDefault();
            var newStart = new DateTime(startDate.Year, startDate.Month, startDate.Day, 0, 0, 0);
            var newEnd = new DateTime(endDate.Year, endDate.Month, endDate.Day, 23, 59, 59);

            var query = new ViewQuerySelectionObject()
            {
                FilterEmployee = employee,
                FilterStartDate = newStart,
                FilterEndDate = newEnd,
            };

            // The push is awaited, so the selection is cleared only once the page is on the stack.
            await Navigation.PushAsync(new EmployeeAttendanceListPage(null, employee.EmployeeNumberWithFullName, true, query));
            // Clearing lets the same row be tapped again, since the setter ignores a value equal
            // to the current one.
            SelectedAttendance = null;
        }

        /// <summary>
        /// Declared async void, so callers cannot await it. Every exception is caught here, and the
        /// loading dialog is hidden on both the success path and the error path.
        /// </summary>
        private async void RefreshData()
        {
            try
            {
                UserDialogs.Instance.ShowLoading("Loading records...");               

                // Empties the visible list while the new data loads. Because this does not go
                // through the setter, the flags keep their previous values until the assignment
                // below.
                AttendanceRecords.Clear();

                var data = await _attendanceDataService.GetAllRecords(AttendanceQuery);

                // Replaces the collection rather than filling it, which runs the setter and
                // updates both visibility flags. Rows are sorted by EmployeeNumberWithFullName.
                AttendanceRecords = new ObservableCollection<EmployeeMonthlyAttendanceObject>(data.OrderBy(a => a.EmployeeNumberWithFullName));

                UserDialogs.Instance.HideLoading();
            }
            catch (Exception ex)
            {
                // The error is reported with the function name as an attribute, and the list stays
                // empty after the earlier Clear.
                var attributes = new Dictionary<string, string> { { "Function", "RefreshData" } };
                Crashes.TrackError(ex, attributes);

                UserDialogs.Instance.HideLoading();
                UserDialogs.Instance.Alert("There was an error loading the records!", "Load Error");
            }
        }

        /// <summary>
        /// A null period does nothing. A non-empty explicit unit list takes priority. Without one,
        /// special users get no unit filter, and other users are limited to units whose
        /// DashboardAttendanceAccess is Read, Update or Delete.
        /// </summary>
        private void FetchData(FinancialPeriodObject period, ObservableCollection<BusinessUnitObject> businessUnits = null)
        {
            if (period!=null)
            {
                SelectedPeriod = period;

                // Header Description
                ViewDescriptionText = "Attendance for " + SelectedPeriod.PeriodName;

                AttendanceQuery = new ViewQuerySelectionObject()
                {
                    FilterFinancePeriod = SelectedPeriod,
                };

                // Setup BU view description and get data query parameters ready
                if (businessUnits != null && businessUnits.Count>0)
                {
                    // ALL or Selected BUs
                    AttendanceQuery.FilterByBusinessUnits = businessUnits;

                    // Joins the names in list order with ", ": units A, B and C give "A, B, C",
                    // while a single unit is shown as its name alone.
                    if (businessUnits.Count > 1)
                    {
                        var buList = $"{businessUnits[0].BUName}";

                        for (int i = 1; i < businessUnits.Count; i++)
                        {
                            buList = $"{buList}, {businessUnits[i].BUName}";
                        }

                        ViewBusinessUnitsText = buList;
                    }
                    else
                    {
                        ViewBusinessUnitsText = $"{businessUnits[0].BUName}";
                    }
                }
                else
                {
                    // No FilterByBusinessUnits is set here, so the query for special users filters
                    // by period only.
                    if (UserAccess.Instance.IsSpecialUser)
                    {
                        ViewBusinessUnitsText = "Viewing All Business Units";
                    }
                    else
                    {
                        // get BU's based on profile (Read, Update, Delete allows to see the records here)
                        var needed = new string[] { "Read", "Update", "Delete" };
                        // Permitted units are sorted by BUName, so the label lists them
                        // alphabetically.
                        var bus = new ObservableCollection<BusinessUnitObject>(UserAccess.Instance.AllowedBusinessUnitsPermissionsForCurrentCompany
                            .Where(r => needed.Contains(r.DashboardAttendanceAccess))
                            .Select(b => b.BusinessUnit)
                            .OrderBy(s => s.BUName));

                        if (bus.Count>0)
                        {
                            AttendanceQuery.FilterByBusinessUnits = bus;

                            if (bus.Count > 1)
                            {
                                var buList = $"{bus[0].BUName}";

                                for (int i = 1; i < bus.Count; i++)
                                {
                                    buList = $"{buList}, {bus[i].BUName}";
                                }

                                ViewBusinessUnitsText = buList;
                            }
                            else
                            {
                                ViewBusinessUnitsText = $"{bus[0].BUName}";
                            }
                        }
                        else
                        {
                            ViewBusinessUnitsText = "No Business Units!!";
                        }

                    }
                }
                
                // Starts the load without awaiting it, so FetchData returns before the records
                // arrive.
                RefreshData();
            }
        }

        public RelayCommand RefreshCommand { get; set; }

        /// <summary>
        /// The empty starting collection gives RefreshData something to Clear and sets the
        /// no-records flag. RefreshCommand is always enabled.
        /// </summary>
        public EmployeePeriodAttendanceViewModel()
        {
            _attendanceDataService = new EmployeeMonthlyAttendanceDataService();
            RefreshCommand = new RelayCommand(RefreshData, () => true);

            AttendanceRecords = new ObservableCollection<EmployeeMonthlyAttendanceObject>();
        }

        /// <summary>
        /// Entry point for the page: it passes the period and units chosen on the filter screen.
        /// </summary>
        public void LoadData(FinancialPeriodObject selectedPeriod, ObservableCollection<BusinessUnitObject> businessUnits)
        {
            FetchData(selectedPeriod, businessUnits);
        }
    }
}
