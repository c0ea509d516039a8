/*
 * View model for a clocking dashboard that loads one day's clocking records and the employee list,
 * then sorts employees into groups such as clocked, not clocked, inactive, not required and from
 * another business unit. The page calls LoadData, which empties the bound collections and hands
 * off to FetchData. FetchData builds the one-day query and the business-unit filter, then starts
 * RefreshData, which fetches from the two data services and runs DoClockingCalculations to rebuild
 * every derived collection, count and chart group. The commands either rerun RefreshData with the
 * current query or push a list page showing one of those collections, so the page must set
 * Navigation first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Acr.UserDialogs;
using Microsoft.AppCenter.Crashes;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Parse;
using welleDex.Shared.Common;
using welleDex.Shared.DataService;
using welleDex.Shared.Interfaces;
using welleDex.Shared.Model;
using OBREREN.Mobile.Views;
using Xamarin.Forms;

namespace OBREREN.Mobile.ViewModels
{
    /// <summary>
    /// Bindable dashboard state. Every collection is replaced by a new instance on each
    /// recalculation, so bindings are notified through the property setters and not through
    /// collection change events.
    /// </summary>
    public class ClockingDashboardViewModel : ViewModelBase
    {
        /// <summary>
        /// Public field that the hosting page assigns. ViewSelectedDataItem pushes the detail pages
        /// onto it, so it must be set before any list command runs.
        /// </summary>
        public INavigation Navigation;

        /// <summary>
        /// Both services are created directly in the constructor. RefreshData uses them to fetch
        /// the clocking records and the employees.
        /// </summary>
        private readonly IClockingRecordsDataService _clockingData;
        private readonly IEmployeeDataService _employeeData;

        /// <summary>
        /// Heading text written by FetchData: "Clocking for Today" or "Clocking for " followed by
        /// the long date string.
        /// </summary>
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

        /// <summary>
        /// Comma-joined names of the filtered business units, or a fixed message when no filter
        /// applies or none are permitted.
        /// </summary>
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
        /// The query built by FetchData, holding the day range and the optional business-unit
        /// filter. RefreshData sends it to the clocking service, and DoClockingCalculations reads
        /// its start date for the weekend rule.
        /// </summary>
        private ViewQuerySelectionObject _clockingQuery;
        public ViewQuerySelectionObject ClockingQuery
        {
            get => _clockingQuery;
            set
            {
                if (_clockingQuery != value)
                {
                    _clockingQuery = value;
                    RaisePropertyChanged(() => ClockingQuery);
                }
            }
        }

        #region Collections

        /// <summary>
        /// Raw clocking records for the day, as returned by the service and in the order it returns
        /// them.
        /// </summary>
        private ObservableCollection<ClockingRecordsObject> _clockingRecords;
        public ObservableCollection<ClockingRecordsObject> ClockingRecords
        {
            get => _clockingRecords;
            set
            {
                // Collections are compared by reference here, so only assigning a new instance
                // raises change events. Add or Clear on the existing instance raises only the
                // collection's own events.
                if (_clockingRecords != value)
                {
                    _clockingRecords = value;
                    RaisePropertyChanged(() => ClockingRecords);
                    // ClockingRecordsCount is derived, so it is re-raised whenever a new
                    // collection is assigned. It is not re-raised when items are added to or
                    // cleared from the current instance.
                    RaisePropertyChanged(() => ClockingRecordsCount);
                }
            }
        }

        /// <summary>
        /// Returns 0 while the collection is null, otherwise the item count at the time it is read.
        /// </summary>
        public int ClockingRecordsCount
        {
            get => ClockingRecords?.Count() ?? 0;
        }

        /// <summary>
        /// Employees from the service, plus any employee referenced by a clocking who was missing
        /// from that fetch (DoClockingCalculations adds those).
        /// </summary>
        private ObservableCollection<EmployeeObject> _employeeRecords;
        public ObservableCollection<EmployeeObject> EmployeeRecords
        {
            get => _employeeRecords;
            set
            {
                if (_employeeRecords != value)
                {
                    _employeeRecords = value;
                    RaisePropertyChanged(() => EmployeeRecords);
                    RaisePropertyChanged(() => EmployeeCount);
                }
            }
        }

        public int EmployeeCount
        {
            get => EmployeeRecords?.Count() ?? 0;
        }

        /// <summary>
        /// One chart group per distinct ScannedMode value, counted over the raw records rather than
        /// the distinct ones.
        /// </summary>
        private ObservableCollection<DataGroupForChart> _clockingsCountByMode;
        public ObservableCollection<DataGroupForChart> ClockingsCountByMode
        {
            get => _clockingsCountByMode;
            set
            {
                if (_clockingsCountByMode != value)
                {
                    _clockingsCountByMode = value;
                    RaisePropertyChanged(() => ClockingsCountByMode);
                }
            }
        }

        /// <summary>
        /// Two chart groups, CLOCKED-ON and CLOCKED-OFF, built from ClockedOnCount and
        /// ClockedOffCount.
        /// </summary>
        private ObservableCollection<DataGroupForChart> _employeeStatusByMode;
        public ObservableCollection<DataGroupForChart> EmployeeStatusByMode
        {
            get => _employeeStatusByMode;
            set
            {
                if (_employeeStatusByMode != value)
                {
                    _employeeStatusByMode = value;
                    RaisePropertyChanged(() => EmployeeStatusByMode);
                }
            }
        }

        /// <summary>
        /// The first record for each ScannedId, in the order of ClockingRecords. Example: if id A
        /// has a CLOCK-ON record followed by a CLOCK-OFF record, only the CLOCK-ON record is kept,
        /// and A counts as clocked on.
        /// </summary>
        private ObservableCollection<ClockingRecordsObject> _distinctClockingRecords;
        public ObservableCollection<ClockingRecordsObject> DistinctClockingRecords
        {
            get => _distinctClockingRecords;
            set
            {
                if (_distinctClockingRecords != value)
                {
                    _distinctClockingRecords = value;
                    RaisePropertyChanged(() => DistinctClockingRecords);
                    RaisePropertyChanged(() => DistinctClockingCount);
                }
            }
        }

        public int DistinctClockingCount
        {
            get => DistinctClockingRecords?.Count() ?? 0;
        }

        /// <summary>
        /// Distinct records whose kept record has ScannedMode "CLOCK-OFF".
        /// </summary>
        private ObservableCollection<ClockingRecordsObject> _clockedOffRecords;
        public ObservableCollection<ClockingRecordsObject> ClockedOffRecords
        {
            get => _clockedOffRecords;
            set
            {
                if (_clockedOffRecords != value)
                {
                    _clockedOffRecords = value;
                    RaisePropertyChanged(() => ClockedOffRecords);
                    RaisePropertyChanged(() => ClockedOffCount);
                }
            }
        }

        public int ClockedOffCount
        {
            get => ClockedOffRecords?.Count() ?? 0;
        }

        /// <summary>
        /// Distinct records whose kept record has ScannedMode "CLOCK-ON".
        /// </summary>
        private ObservableCollection<ClockingRecordsObject> _clockedOnRecords;
        public ObservableCollection<ClockingRecordsObject> ClockedOnRecords
        {
            get => _clockedOnRecords;
            set
            {
                if (_clockedOnRecords != value)
                {
                    _clockedOnRecords = value;
                    RaisePropertyChanged(() => ClockedOnRecords);
                    RaisePropertyChanged(() => ClockedOnCount);
                }
            }
        }

        public int ClockedOnCount
        {
            get => ClockedOnRecords?.Count() ?? 0;
        }

        /// <summary>
        /// Employees with at least one distinct clocking. EmployeesClockedCount is stored
        /// separately and is smaller than this list's Count, because it subtracts inactive
        /// employees and active employees from other business units.
        /// </summary>
        private ObservableCollection<EmployeeObject> _employeesClocked;
        public ObservableCollection<EmployeeObject> EmployeesClocked
        {
            get => _employeesClocked;
            set
            {
                if (_employeesClocked != value)
                {
                    _employeesClocked = value;
                    RaisePropertyChanged(() => EmployeesClocked);
                }
            }
        }

        private int _employeesClockedCount;
        public int EmployeesClockedCount
        {
            get => _employeesClockedCount;
            set
            {
                if (_employeesClockedCount != value)
                {
                    _employeesClockedCount = value;
                    RaisePropertyChanged(() => EmployeesClockedCount);
                }
            }
        }

        private ObservableCollection<EmployeeObject> _employeesClockedInActive;
        public ObservableCollection<EmployeeObject> EmployeesClockedInActive
        {
            get => _employeesClockedInActive;
            set
            {
                if (_employeesClockedInActive != value)
                {
                    _employeesClockedInActive = value;
                    RaisePropertyChanged(() => EmployeesClockedInActive);
                }
            }
        }

        /// <summary>
        /// The setter also raises ValueTextColorInActiveClocking, because that colour depends on
        /// this count.
        /// </summary>
        private int _employeesClockedInActiveCount;
        public int EmployeesClockedInActiveCount
        {
            get => _employeesClockedInActiveCount;
            set
            {
                if (_employeesClockedInActiveCount != value)
                {
                    _employeesClockedInActiveCount = value;
                    RaisePropertyChanged(() => EmployeesClockedInActiveCount);
                    RaisePropertyChanged(() => ValueTextColorInActiveClocking);
                }
            }
        }

        private ObservableCollection<EmployeeObject> _employeesNotClocked;
        public ObservableCollection<EmployeeObject> EmployeesNotClocked
        {
            get => _employeesNotClocked;
            set
            {
                if (_employeesNotClocked != value)
                {
                    _employeesNotClocked = value;
                    RaisePropertyChanged(() => EmployeesNotClocked);
                }
            }
        }

        /// <summary>
        /// The setter also raises ValueTextColorNotClocking, because that colour depends on this
        /// count.
        /// </summary>
        private int _employeesNotClockedCount;
        public int EmployeesNotClockedCount
        {
            get => _employeesNotClockedCount;
            set
            {
                if (_employeesNotClockedCount != value)
                {
                    _employeesNotClockedCount = value;
                    RaisePropertyChanged(() => EmployeesNotClockedCount);
                    RaisePropertyChanged(() => ValueTextColorNotClocking);
                }
            }
        }

        /// <summary>
        /// Sum of the clocked, not-clocked, inactive and not-required counts. Employees from other
        /// business units are left out of this total.
        /// </summary>
        private int _employeeTotalCount;
        public int EmployeeTotalCount
        {
            get => _employeeTotalCount;
            set
            {
                if (_employeeTotalCount != value)
                {
                    _employeeTotalCount = value;
                    RaisePropertyChanged(() => EmployeeTotalCount);
                }
            }
        }

        /// <summary>
        /// Five chart groups, in this order: CLOCKED, NOT CLOCKED, INACTIVE, NOT REQUIRED, OTHER
        /// BUSINESS UNIT.
        /// </summary>
        private ObservableCollection<DataGroupForChart> _employeesClockedCounts;
        public ObservableCollection<DataGroupForChart> EmployeesClockedCounts
        {
            get => _employeesClockedCounts;
            set
            {
                if (_employeesClockedCounts != value)
                {
                    _employeesClockedCounts = value;
                    RaisePropertyChanged(() => EmployeesClockedCounts);
                }
            }
        }

        /// <summary>
        /// Raw records flagged IsInActiveClocking. Duplicates per ScannedId are kept.
        /// </summary>
        private ObservableCollection<ClockingRecordsObject> _inActiveClockingRecords;
        public ObservableCollection<ClockingRecordsObject> InActiveClockingRecords
        {
            get => _inActiveClockingRecords;
            set
            {
                if (_inActiveClockingRecords != value)
                {
                    _inActiveClockingRecords = value;
                    RaisePropertyChanged(() => InActiveClockingRecords);
                }
            }
        }

        /// <summary>
        /// Raw records where ScannedOnMatchingBusinessUnit is false. Duplicates per ScannedId are
        /// kept.
        /// </summary>
        private ObservableCollection<ClockingRecordsObject> _mismatchedBusinessUnitClockingRecords;
        public ObservableCollection<ClockingRecordsObject> MismatchedBusinessUnitClockingRecords
        {
            get => _mismatchedBusinessUnitClockingRecords;
            set
            {
                if (_mismatchedBusinessUnitClockingRecords != value)
                {
                    _mismatchedBusinessUnitClockingRecords = value;
                    RaisePropertyChanged(() => MismatchedBusinessUnitClockingRecords);
                }
            }
        }

        /// <summary>
        /// Employees with a mismatched-business-unit clocking, taken from EmployeeRecords so each
        /// appears at most once.
        /// </summary>
        private ObservableCollection<EmployeeObject> _employeeWrongBuClocking;
        public ObservableCollection<EmployeeObject> EmployeesClockingWrongBusinessUnit
        {
            get => _employeeWrongBuClocking;
            set
            {
                if (_employeeWrongBuClocking != value)
                {
                    _employeeWrongBuClocking = value;
                    RaisePropertyChanged(() => EmployeesClockingWrongBusinessUnit);
                }
            }
        }

        private int _employeesClockingWrongBusinessUnitCount;
        public int EmployeesClockingWrongBusinessUnitCount
        {
            get => _employeesClockingWrongBusinessUnitCount;
            set
            {
                if (_employeesClockingWrongBusinessUnitCount != value)
                {
                    _employeesClockingWrongBusinessUnitCount = value;
                    RaisePropertyChanged(() => EmployeesClockingWrongBusinessUnitCount);
                }
            }
        }

        /// <summary>
        /// Raw records whose ScannedMode is exactly "CLOCK-TAG".
        /// </summary>
        private ObservableCollection<ClockingRecordsObject> _tagClockingRecords;
        public ObservableCollection<ClockingRecordsObject> TagClockingRecords
        {
            get => _tagClockingRecords;
            set
            {
                if (_tagClockingRecords != value)
                {
                    _tagClockingRecords = value;
                    RaisePropertyChanged(() => TagClockingRecords);
                }
            }
        }

        private ObservableCollection<EmployeeObject> _employeesClockingTags;
        public ObservableCollection<EmployeeObject> EmployeesClockingTags
        {
            get => _employeesClockingTags;
            set
            {
                if (_employeesClockingTags != value)
                {
                    _employeesClockingTags = value;
                    RaisePropertyChanged(() => EmployeesClockingTags);
                }
            }
        }

        private int _employeeClockingTagsCount;
        public int EmployeeClockingTagsCount
        {
            get => _employeeClockingTagsCount;
            set
            {
                if (_employeeClockingTagsCount != value)
                {
                    _employeeClockingTagsCount = value;
                    RaisePropertyChanged(() => EmployeeClockingTagsCount);
                }
            }
        }

        /// <summary>
        /// Fixed colour string. The two properties below return a different string once their count
        /// is above zero.
        /// </summary>
        public string ValueTextColor => "#2196F3";
        public string ValueTextColorInActiveClocking => EmployeesClockedInActiveCount > 0 ? "#ff5252" : "#2196F3";
        public string ValueTextColorNotClocking => EmployeesNotClockedCount > 0 ? "#ff5252" : "#2196F3";

        /// <summary>
        /// Business units used as the filter: either those passed to LoadData or those derived from
        /// permissions. For a special user with no units passed, FetchData does not assign it, so
        /// it keeps its previous value.
        /// </summary>
        private ObservableCollection<BusinessUnitObject> _businessUnitsList;
        public ObservableCollection<BusinessUnitObject> BusinessUnitsList
        {
            get => _businessUnitsList;
            set
            {
                if (_businessUnitsList != value)
                {
                    _businessUnitsList = value;
                    RaisePropertyChanged(() => BusinessUnitsList);
                }
            }
        }

        /// <summary>
        /// Employees whose distinct clocking was on a business unit outside the user's allowed
        /// list, compared by ObjectId.
        /// </summary>
        private ObservableCollection<EmployeeObject> _employeesFromOtherBusinessUnit;
        public ObservableCollection<EmployeeObject> EmployeesFromOtherBusinessUnit
        {
            get => _employeesFromOtherBusinessUnit;
            set
            {
                if (_employeesFromOtherBusinessUnit != value)
                {
                    _employeesFromOtherBusinessUnit = value;
                    RaisePropertyChanged(() => EmployeesFromOtherBusinessUnit);
                }
            }
        }

        private int _employeesFromOtherBusinessUnitCount;
        public int EmployeesFromOtherBusinessUnitCount
        {
            get => _employeesFromOtherBusinessUnitCount;
            set
            {
                if (_employeesFromOtherBusinessUnitCount != value)
                {
                    _employeesFromOtherBusinessUnitCount = value;
                    RaisePropertyChanged(() => EmployeesFromOtherBusinessUnitCount);
                }
            }
        }

        /// <summary>
        /// Employees flagged as not required to clock, on the employee or on the work schedule, who
        /// also have no distinct clocking.
        /// </summary>
        private ObservableCollection<EmployeeObject> _employeesClockingNotRequired;
        public ObservableCollection<EmployeeObject> EmployeesClockingNotRequired
        {
            get => _employeesClockingNotRequired;
            set
            {
                if (_employeesClockingNotRequired != value)
                {
                    _employeesClockingNotRequired = value;
                    RaisePropertyChanged(() => EmployeesClockingNotRequired);
                }
            }
        }

        private int _employeesClockingNotRequiredCount;
        public int EmployeesClockingNotRequiredCount
        {
            get => _employeesClockingNotRequiredCount;
            set
            {
                if (_employeesClockingNotRequiredCount != value)
                {
                    _employeesClockingNotRequiredCount = value;
                    RaisePropertyChanged(() => EmployeesClockingNotRequiredCount);
                }
            }
        }
        #endregion

        /// <summary>
        /// Fetches the clockings for ClockingQuery and the employees, then recalculates. Because it
        /// is async void, FetchData and ExecuteRefresh return before the data arrives. Any
        /// exception is reported to App Center Crashes, tagged with the function name, then the
        /// loading dialog is hidden and an alert is shown.
        /// </summary>
        private async void RefreshData()
        {
            try
            {
                UserDialogs.Instance.ShowLoading("Loading records...");

                // Clearing first empties the bound list while the fetch runs. The new instance
                // assigned afterwards raises ClockingRecords and ClockingRecordsCount.
                ClockingRecords.Clear();
                var clockingRecords = await _clockingData.GetAllRecords(ClockingQuery);
                ClockingRecords = new ObservableCollection<ClockingRecordsObject>(clockingRecords);

                EmployeeRecords.Clear();
                // The employee fetch is not limited by the date or the business-unit filter; it
                // only sets FetchLimit to 200. Clocked employees beyond that set are added back in
                // DoClockingCalculations.
                var allEmployees = await _employeeData.GetAllRecordsForClockingDashboard(new ViewQuerySelectionObject{FetchLimit = 200});
                EmployeeRecords = new ObservableCollection<EmployeeObject>(allEmployees);

                // Must run after both fetches, because every derived set joins the clocking
                // records to the employee records.
                DoClockingCalculations();

                // HideLoading is called on both the success path and the error path, so the
                // spinner never stays open.
                UserDialogs.Instance.HideLoading();
            }
            catch (Exception ex)
            {
                var attributes = new Dictionary<string, string> { { "Function", "RefreshData" } };
                Crashes.TrackError(ex, attributes);

                UserDialogs.Instance.HideLoading();
                UserDialogs.Instance.Alert("There was an error loading the records!", "Load Error");
            }
        }

        /// <summary>
        /// Builds the one-day query and the business-unit filter, sets the heading texts, then
        /// starts RefreshData. With DateTime.MinValue it does nothing: no texts, no query and no
        /// refresh.
        /// </summary>
        private void FetchData(DateTime startDate, ObservableCollection<BusinessUnitObject> businessUnits = null)
        {
            if (startDate != DateTime.MinValue)
            {
                // DateTime equality compares the full time, so a startDate of today with a time
                // other than midnight takes the long-date branch.
                if (startDate == DateTime.Today)
                {
                    ViewDescriptionText = "Clocking for Today";
                }
                else
                {
                    ViewDescriptionText = "Clocking for " + startDate.ToLongDateString();
                }

                // The range covers the whole calendar day whatever the time of startDate. Example:
                // 14:30 on a given day gives 00:00:00 to 23:59:59 of that same day.
                var filterStartDate = new DateTime(startDate.Year, startDate.Month, startDate.Day, 00, 00, 00);
                var filterEndDate = new DateTime(startDate.Year, startDate.Month, startDate.Day, 23, 59, 59);

                ClockingQuery = new ViewQuerySelectionObject
                {
                    FilterStartDate = filterStartDate,
                    FilterEndDate = filterEndDate,
                };

                // Business units passed in take priority over the user's permissions.
                if (businessUnits != null && businessUnits.Count > 0)
                {
                    BusinessUnitsList = businessUnits;
                    ClockingQuery.FilterByBusinessUnits = businessUnits;

                    // Joins names with ", ". Example: A, B, C gives "A, B, C". A null first name
                    // becomes "", and a null later name adds nothing after its comma.
                    if (businessUnits.Count > 1)
                    {
                        var buText = businessUnits[0].BUName ?? "";
                        for (var x = 1; x < businessUnits.Count; x++)
                        {
                            buText = buText + ", " + businessUnits[x].BUName;
                        }
                        ViewBusinessUnitsText = buText;
                    }
                    else
                    {
                        ViewBusinessUnitsText = businessUnits[0].BUName ?? "";
                    }
                }
                else
                {
                    // A special user with no units passed gets no FilterByBusinessUnits on the
                    // query.
                    if (UserAccess.Instance.IsSpecialUser)
                    {
                        ViewBusinessUnitsText = "Viewing All Business Units";
                    }
                    else
                    {
                        // Keeps only the permissions whose DashboardClockingAccess is Read, Update
                        // or Delete, and orders their business units by BUName.
                        var needed = new[] { "Read", "Update", "Delete" };
                        BusinessUnitsList = new ObservableCollection<BusinessUnitObject>(from r in UserAccess.Instance.AllowedBusinessUnitsPermissionsForCurrentCompany where needed.Contains(r.DashboardClockingAccess) select r.BusinessUnit into s orderby s.BUName select s);
                        
                        if (BusinessUnitsList.Count > 0)
                        {
                            ClockingQuery.FilterByBusinessUnits = BusinessUnitsList;

                            if (BusinessUnitsList.Count > 1)
                            {
                                var buText = BusinessUnitsList[0].BUName ?? "";
                                for (var x = 1; x < BusinessUnitsList.Count; x++)
                                {
                                    buText = buText + ", " + BusinessUnitsList[x].BUName;
                                }
                                ViewBusinessUnitsText = buText;
                            }
                            else
                            {
                                ViewBusinessUnitsText = BusinessUnitsList[0].BUName ?? "";
                            }
                        }
                        else
                        {
                            // With no permitted units the query carries no business-unit filter,
                            // yet RefreshData still runs below.
                            ViewBusinessUnitsText = "No Business Units!!";
                        }
                    }
                }

                // Reached for every valid date, whichever business-unit branch was taken.
                RefreshData();
            }
        }

        /// <summary>
        /// Rebuilds every derived collection and count from ClockingRecords and EmployeeRecords.
        /// The order matters: distinct records come before adding missing employees,
        /// EmployeeRecords is complete before any employee subset is built, EmployeesClocked comes
        /// before EmployeesNotClocked, and the counts come after their collections.
        /// </summary>
        private void DoClockingCalculations()
        {
            // Example: 3 CLOCK-ON and 2 CLOCK-OFF raw records give two groups, CLOCK-ON with 3 and
            // CLOCK-OFF with 2.
            var clockingByMode = from x in ClockingRecords group x by x.ScannedMode into g select new DataGroupForChart(g.Key, g.Count());
            ClockingsCountByMode = new ObservableCollection<DataGroupForChart>(clockingByMode);

            InActiveClockingRecords = new ObservableCollection<ClockingRecordsObject>(from c in ClockingRecords where c.IsInActiveClocking select c);
            MismatchedBusinessUnitClockingRecords = new ObservableCollection<ClockingRecordsObject>(from c in ClockingRecords where !c.ScannedOnMatchingBusinessUnit select c);

            // One mismatched record per ScannedId, used only to build
            // EmployeesClockingWrongBusinessUnit.
            var distinctWrongBuClockingRecords = new ObservableCollection<ClockingRecordsObject>((from i in MismatchedBusinessUnitClockingRecords group i by i.ScannedId into g select g.First()));

            TagClockingRecords = new ObservableCollection<ClockingRecordsObject>(from t in ClockingRecords where t.ScannedMode == "CLOCK-TAG" select t);
            var distinctTagClockingRecords = new ObservableCollection<ClockingRecordsObject>((from i in TagClockingRecords group i by i.ScannedId into g select g.First()));

            DistinctClockingRecords =
                new ObservableCollection<ClockingRecordsObject>(from i in ClockingRecords group i by i.ScannedId into g select g.First());

            // Adds each employee referenced by a distinct clocking who is not already in
            // EmployeeRecords. The query is copied into a new collection first because its filter
            // reads EmployeeRecords, which the loop then modifies. These Add calls do not re-raise
            // EmployeeCount.
            foreach (var e in new ObservableCollection<EmployeeObject>(from t2 in DistinctClockingRecords where EmployeeRecords.All(t1 => t1.ObjectId != t2.Employee.ObjectId) select t2.Employee))
            {
                EmployeeRecords.Add(e);
            }

            // The allowed list decides which employees count as coming from another business unit.
            var needed = new[] { "Read", "Update", "Delete" };
            List<BusinessUnitObject> allowedBuList;

            // A special user is allowed all available business units. Other users get units where
            // ClockingAccess or DashboardClockingAccess is Read, Update or Delete, read from
            // UserDetails rather than from the list FetchData uses.
            if (UserAccess.Instance.IsSpecialUser)
            {
                allowedBuList = UserAccess.Instance.UserDetails.AllAvailableBusinessUnits;
            }
            else
            {
                allowedBuList = (from r in UserAccess.Instance.UserDetails.BusinessUnitPermissionsList where needed.Contains(r.ClockingAccess) || needed.Contains(r.DashboardClockingAccess) select r.BusinessUnit).ToList();
            }

            // Uses each distinct record's own BusinessUnit and Employee, so one employee can be
            // listed once for each distinct ScannedId outside the allowed units.
            var employeesMismatchedBusinessUnit = (from c in DistinctClockingRecords where allowedBuList.All(b => b.ObjectId != c.BusinessUnit.ObjectId) select c.Employee).ToList();
            EmployeesFromOtherBusinessUnit = new ObservableCollection<EmployeeObject>(employeesMismatchedBusinessUnit);

            // The mode is taken from the first record kept per ScannedId, so an id that clocked on
            // and later off counts once, under whichever record came first.
            ClockedOffRecords = new ObservableCollection<ClockingRecordsObject>(from x in DistinctClockingRecords where x.ScannedMode == "CLOCK-OFF" select x);
            ClockedOnRecords = new ObservableCollection<ClockingRecordsObject>(from x in DistinctClockingRecords where x.ScannedMode == "CLOCK-ON" select x);

            // An employee is not required to clock if either the employee flag or the
            // work-schedule flag is set.
            var clockingNotRequired = (from e in EmployeeRecords where e.ClockingNotRequired || e.WorkScheduleClockingNotRequired select e).ToList();
            EmployeesClockingNotRequired = new ObservableCollection<EmployeeObject>(from e in clockingNotRequired where DistinctClockingRecords.All(c => c.Employee.ObjectId != e.ObjectId) select e);

            // Taken from EmployeeRecords, so each clocked employee appears once even with several
            // distinct clockings.
            EmployeesClocked = new ObservableCollection<EmployeeObject>(from t2 in EmployeeRecords where DistinctClockingRecords.Any(t1 => t2.ObjectId == t1.Employee.ObjectId) select t2);

            // Employees expected to clock: neither not-required flag is set.
            var employeeRecordsForClocking = new ObservableCollection<EmployeeObject>(from y in EmployeeRecords where y.ClockingNotRequired == false && y.WorkScheduleClockingNotRequired == false select y);
            ObservableCollection<EmployeeObject> employees;
            // Saturday keeps only employees whose WorkSchedule has NormalDaySaturday, Sunday only
            // those with NormalDaySunday, and weekdays keep all. A null FilterStartDate becomes
            // DateTime.MinValue, a Monday, so it takes the weekday path.
            if (ClockingQuery?.FilterStartDate.GetValueOrDefault().DayOfWeek == DayOfWeek.Saturday || ClockingQuery?.FilterStartDate.GetValueOrDefault().DayOfWeek == DayOfWeek.Sunday)
            {
                employees = ClockingQuery.FilterStartDate.GetValueOrDefault().DayOfWeek == DayOfWeek.Saturday ? new ObservableCollection<EmployeeObject>(from s in employeeRecordsForClocking where s.WorkSchedule.NormalDaySaturday select s) : new ObservableCollection<EmployeeObject>(from s in employeeRecordsForClocking where s.WorkSchedule.NormalDaySunday select s);
            }
            else
            {
                employees = new ObservableCollection<EmployeeObject>(employeeRecordsForClocking);
            }

            // Expected employees who are not in EmployeesClocked and are marked ActiveEmployee.
            EmployeesNotClocked = new ObservableCollection<EmployeeObject>((from t2 in employees where EmployeesClocked.All(t1 => t2.ObjectId != t1.ObjectId) select t2).Where(em => em.ActiveEmployee));

            // Checks ActiveEmployee on the employee object carried by the clocking record, not on
            // the matching EmployeeRecords entry.
            EmployeesClockedInActive = new ObservableCollection<EmployeeObject>(from t2 in EmployeeRecords where DistinctClockingRecords.Any(t1 => t2.ObjectId == t1.Employee.ObjectId && t1.Employee.ActiveEmployee == false ) select t2);
            // Matched by employee ObjectId against one mismatched record per ScannedId.
            EmployeesClockingWrongBusinessUnit = new ObservableCollection<EmployeeObject>(from t2 in EmployeeRecords where distinctWrongBuClockingRecords.Any(t1 => t2.ObjectId == t1.Employee.ObjectId) select t2);

            EmployeesClockingTags = new ObservableCollection<EmployeeObject>(from t2 in EmployeeRecords where distinctTagClockingRecords.Any(t1 => t2.ObjectId == t1.Employee.ObjectId) select t2);

            // Counts are set after all collections are built, and the two colour properties update
            // through their setters.
            EmployeesFromOtherBusinessUnitCount = EmployeesFromOtherBusinessUnit.Count;
            EmployeesClockedInActiveCount = EmployeesClockedInActive.Count;
            // Example: 20 clocked, 2 inactive and 3 active employees from other business units
            // give 20 - 2 - 3 = 15. Only active other-unit employees are subtracted, so inactive
            // ones are not removed twice.
            EmployeesClockedCount = EmployeesClocked.Count - EmployeesClockedInActiveCount - EmployeesFromOtherBusinessUnit.Count(e => e.ActiveEmployee);
            EmployeesNotClockedCount = EmployeesNotClocked.Count;
            EmployeesClockingNotRequiredCount = EmployeesClockingNotRequired.Count;
            // Example: 15 clocked + 4 not clocked + 2 inactive + 1 not required = 22.
            EmployeeTotalCount = EmployeesClockedCount + EmployeesNotClockedCount + EmployeesClockedInActiveCount + EmployeesClockingNotRequiredCount;

            EmployeesClockingWrongBusinessUnitCount = EmployeesClockingWrongBusinessUnit.Count;
            EmployeeClockingTagsCount = EmployeesClockingTags.Count;

            // Counts come from the distinct records, so each ScannedId is counted once.
            var onClocking = new DataGroupForChart("CLOCKED-ON", ClockedOnCount);
            var offClocking = new DataGroupForChart("CLOCKED-OFF", ClockedOffCount);
            EmployeeStatusByMode = new ObservableCollection<DataGroupForChart>{ onClocking, offClocking };

            var empClocked = new DataGroupForChart("CLOCKED", EmployeesClockedCount);
            var empNotClocked = new DataGroupForChart("NOT CLOCKED", EmployeesNotClockedCount);
            var empClockInActive = new DataGroupForChart("INACTIVE", EmployeesClockedInActiveCount);
            var empClockingNotRequired = new DataGroupForChart("NOT REQUIRED", EmployeesClockingNotRequiredCount);
            var empOtherBuClocking = new DataGroupForChart("OTHER BUSINESS UNIT", EmployeesFromOtherBusinessUnitCount);
            // The group order here fixes the order in which the chart shows its categories.
            EmployeesClockedCounts = new ObservableCollection<DataGroupForChart> { empClocked, empNotClocked, empClockInActive, empClockingNotRequired, empOtherBuClocking };
        }

        /// <summary>
        /// Maps a fixed index from 0 to 7 to a list page and pushes it onto Navigation. Each page
        /// receives the live collection instance together with a title. Any other index does
        /// nothing, and because the method is async void the calling command does not wait for the
        /// navigation.
        /// </summary>
        private async void ViewSelectedDataItem(int selected)
        {
            switch (selected)
            {
                case 0:
                    await Navigation.PushAsync(new ClockingEmployeeListPage(EmployeesNotClocked, "Employees Not Clocked"));
                    break;
                case 1:
                    await Navigation.PushAsync(new ClockingRecordsListPage(InActiveClockingRecords, "In-Active Clocking''s"));
                    break;
                case 2:
                    await Navigation.PushAsync(new ClockingRecordsListPage(ClockingRecords, "Clocking Records"));
                    break;
                case 3:
                    await Navigation.PushAsync(new ClockingEmployeeListPage(EmployeeRecords, "All Employees"));
                    break;
                case 4:
                    await Navigation.PushAsync(new ClockingRecordsListPage(MismatchedBusinessUnitClockingRecords, "Clocked out of BU"));
                    break;
                case 5:
                    await Navigation.PushAsync(new ClockingRecordsListPage(TagClockingRecords, "TAG Clocking Records"));
                    break;
                case 6:
                    await Navigation.PushAsync(new ClockingEmployeeListPage(EmployeesFromOtherBusinessUnit, "Employees from Other BU"));
                    break;
                case 7:
                    await Navigation.PushAsync(new ClockingEmployeeListPage(EmployeesClockingNotRequired, "Clocking Not Required"));
                    break;
                default:
                    break;
            }
        }

        #region Command
        /// <summary>
        /// Bound by the view. Each CanExecute returns true, so the commands are always enabled.
        /// </summary>
        public RelayCommand RefreshCommand { get; set; }
        public RelayCommand NotClockedCommand { get; set; }
        public RelayCommand InActiveClockedCommand { get; set; }
        public RelayCommand ClockedCommand { get; set; }
        public RelayCommand AllEmployeesCommand { get; set; }
        public RelayCommand OutOfBuClockedCommand { get; set; }
        public RelayCommand TagClockedCommand { get; set; }
        public RelayCommand ExternalBuClockedCommand { get; set; }
        public RelayCommand ClockingNotRequiredCommand { get; set; }

        /// <summary>
        /// Called from the constructor so the commands exist before the view binds to them.
        /// </summary>
        private void LoadCommands()
        {
            RefreshCommand = new RelayCommand(ExecuteRefresh, CanExecuteRefresh);
            NotClockedCommand = new RelayCommand(ExecuteNotClocked, CanExecuteNotClocked);
            InActiveClockedCommand = new RelayCommand(ExecuteInActiveClocked, CanExecuteInActiveClocked);
            ClockedCommand = new RelayCommand(ExecuteClocked, CanExecuteClocked);
            AllEmployeesCommand = new RelayCommand(ExecuteAllEmployees, CanExecuteAllEmployees);
            OutOfBuClockedCommand = new RelayCommand(ExecuteOutOfBuClocked, CanExecuteOutOfBuClocked);
            TagClockedCommand = new RelayCommand(ExecuteTagClocked, CanExecuteTagClocked);
            ExternalBuClockedCommand = new RelayCommand(ExecuteExternalBuClocked, CanExecuteExternalBuClocked);
            ClockingNotRequiredCommand = new RelayCommand(ExecuteClockingNotRequired, CanExecuteClockingNotRequired);
        }

        /// <summary>
        /// The Execute handlers below each pass a fixed index to ViewSelectedDataItem. The index
        /// must match the cases there: 7 Clocking Not Required, 6 Other BU, 5 TAG, 4 Out of BU, 3
        /// All Employees, 2 Clocking Records, 1 In-Active, 0 Not Clocked.
        /// </summary>
        private bool CanExecuteClockingNotRequired()
        {
            return true;
        }
        private void ExecuteClockingNotRequired()
        {
            ViewSelectedDataItem(7);
        }

        private bool CanExecuteExternalBuClocked()
        {
            return true;
        }
        private void ExecuteExternalBuClocked()
        {
            ViewSelectedDataItem(6);
        }

        private bool CanExecuteTagClocked()
        {
            return true;
        }
        private void ExecuteTagClocked()
        {
            ViewSelectedDataItem(5);
        }

        private bool CanExecuteOutOfBuClocked()
        {
            return true;
        }
        private void ExecuteOutOfBuClocked()
        {
            ViewSelectedDataItem(4);
        }

        private bool CanExecuteAllEmployees()
        {
            return true;
        }
        private void ExecuteAllEmployees()
        {
            ViewSelectedDataItem(3);
        }

        private bool CanExecuteClocked()
        {
            return true;
        }
        private void ExecuteClocked()
        {
            ViewSelectedDataItem(2);
        }

        private bool CanExecuteInActiveClocked()
        {
            return true;
        }
        private void ExecuteInActiveClocked()
        {
            ViewSelectedDataItem(1);
        }

        private bool CanExecuteNotClocked()
        {
            return true;
        }
        private void ExecuteNotClocked()
        {
            ViewSelectedDataItem(0);
        }

        private bool CanExecuteRefresh()
        {
            return true;
        }
        /// <summary>
        /// Reruns the fetch with the current ClockingQuery without rebuilding it, so the date, the
        /// filter and the heading texts stay the same.
        /// </summary>
        private void ExecuteRefresh()
        {
            RefreshData();
        }

        #endregion Command

        /// <summary>
        /// Initializes the collections that LoadData and RefreshData clear, so those Clear calls
        /// have an instance to work on. Commands are loaded last.
        /// </summary>
        public ClockingDashboardViewModel()
        {
            _clockingData = new ClockingRecordsDataService();
            _employeeData = new EmployeeDataService();

            ClockingRecords = new ObservableCollection<ClockingRecordsObject>();
            DistinctClockingRecords = new ObservableCollection<ClockingRecordsObject>();
            InActiveClockingRecords = new ObservableCollection<ClockingRecordsObject>();
            MismatchedBusinessUnitClockingRecords = new ObservableCollection<ClockingRecordsObject>();
            TagClockingRecords = new ObservableCollection<ClockingRecordsObject>();
            EmployeeRecords = new ObservableCollection<EmployeeObject>();
            EmployeesClocked = new ObservableCollection<EmployeeObject>();
            EmployeesNotClocked = new ObservableCollection<EmployeeObject>();
            EmployeesClockedInActive = new ObservableCollection<EmployeeObject>();
            EmployeesClockedInActive = new ObservableCollection<EmployeeObject>();
            EmployeesClockingWrongBusinessUnit = new ObservableCollection<EmployeeObject>();
            EmployeesClockingTags = new ObservableCollection<EmployeeObject>();
            BusinessUnitsList = new ObservableCollection<BusinessUnitObject>();
            EmployeesFromOtherBusinessUnit = new ObservableCollection<EmployeeObject>();
            EmployeesClockingNotRequired = new ObservableCollection<EmployeeObject>();

            EmployeeStatusByMode = new ObservableCollection<DataGroupForChart>();
            EmployeesClockedCounts = new ObservableCollection<DataGroupForChart>();

            LoadCommands();
        }

        /// <summary>
        /// Entry point for the page. Each listed collection is cleared in place so bound views
        /// empty before the new fetch, then FetchData builds the query. BusinessUnitsList,
        /// ClockedOnRecords, ClockedOffRecords and ClockingsCountByMode are not cleared here.
        /// </summary>
        public void LoadData(DateTime date, ObservableCollection<BusinessUnitObject> businessUnits)
        {
            ClockingRecords.Clear();
            DistinctClockingRecords.Clear();
            InActiveClockingRecords.Clear();
            MismatchedBusinessUnitClockingRecords.Clear();
            TagClockingRecords.Clear();
            EmployeeRecords.Clear();
            EmployeesClocked.Clear();
            EmployeesNotClocked.Clear();
            EmployeesClockedInActive.Clear();
            EmployeesClockedInActive.Clear();
            EmployeesClockingWrongBusinessUnit.Clear();
            EmployeesClockingTags.Clear();
            EmployeesFromOtherBusinessUnit.Clear();
            EmployeesClockingNotRequired.Clear();

            EmployeeStatusByMode.Clear();
            EmployeesClockedCounts.Clear();

            FetchData(date, businessUnits);
        }

    }
}
