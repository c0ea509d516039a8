/*
 * Filter screen where the user picks a financial period and business units before opening one of
 * two attendance pages. The constructor sets defaults, creates the empty collections and
 * ApplyCommand, then starts RefreshData. RefreshData fills the unit list once and reloads the
 * periods newest first. ExecuteApply validates the choices, picks either every listed unit or the
 * selected ones, and pushes the page named by ViewSelection.
 */
using OBREREN.Mobile.Views;
using welleDex.Shared.Common;
using welleDex.Shared.DataService;
using welleDex.Shared.Interfaces;
using welleDex.Shared.Model;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Acr.UserDialogs;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;

namespace OBREREN.Mobile.ViewModels
{
    public class EmployeePeriodSelectFilterViewModel : ViewModelBase
    {
        /// <summary>
        /// Set by the page; ExecuteApply pushes onto it.
        /// </summary>
        public INavigation Navigation;

        private readonly IBusinessUnitsDataService _businessDataService;
        private readonly IFinancialPeriodsDataService _periodsDataService;

        /// <summary>
        /// Must equal the name of one of the two attendance page types; any other value passes
        /// validation but opens nothing.
        /// </summary>
        public string ViewSelection { get; set; }

        private ObservableCollection<FinancialPeriodObject> _periodsList;
        public ObservableCollection<FinancialPeriodObject> PeriodsList
        {
            get { return _periodsList; }
            set
            {
                if (_periodsList != value)
                {
                    _periodsList = value;
                    RaisePropertyChanged(() => PeriodsList);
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

        private ObservableCollection<BusinessUnitObject> _businessUnitsList;
        public ObservableCollection<BusinessUnitObject> BusinessUnitsList
        {
            get { return _businessUnitsList; }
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
        /// Typed as object so a multi-select control can bind to it. ExecuteApply casts every item
        /// to BusinessUnitObject, so only those may be added.
        /// </summary>
        private ObservableCollection<object> _selectedBusinessUnits;
        public ObservableCollection<object> SelectedBusinessUnits
        {
            get { return _selectedBusinessUnits; }
            set
            {
                if (_selectedBusinessUnits != value)
                {
                    _selectedBusinessUnits = value;
                    RaisePropertyChanged(() => SelectedBusinessUnits);
                }
            }
        }

        private bool _useAllBusinessUnits;
        /// <summary>
        /// The setter keeps ShowBusinessUnits as its inverse: choosing all units (true) hides the
        /// unit picker.
        /// </summary>
        public bool UseAllBusinessUnits
        {
            get { return _useAllBusinessUnits; }
            set
            {
                if (_useAllBusinessUnits != value)
                {
                    _useAllBusinessUnits = value;
                    RaisePropertyChanged(() => UseAllBusinessUnits);
                    ShowBusinessUnits = !_useAllBusinessUnits;
                }
            }
        }

        private bool _showBusinessUnits;
        public bool ShowBusinessUnits
        {
            get { return _showBusinessUnits; }
            set
            {
                if (_showBusinessUnits != value)
                {
                    _showBusinessUnits = value;
                    RaisePropertyChanged(() => ShowBusinessUnits);
                }
            }
        }


        public RelayCommand ApplyCommand { get; set; }

        public void LoadCommands()
        {
            // COMMON COMMANDS (SHARED)
            ApplyCommand = new RelayCommand(ExecuteApply, CanExecuteApply);
        }

        private bool CanExecuteApply()
        {
            return true;
        }

        /// <summary>
        /// Both a period and a unit choice are required. "All units" on its own is enough for the
        /// units, otherwise at least one unit must be selected. For example, all units turned off
        /// with 0 selected shows the alert.
        /// </summary>
        private async void ExecuteApply()
        {
            if ((UseAllBusinessUnits || (SelectedBusinessUnits.Count > 0)) && SelectedPeriod != null)
            {
                // Apply Filter to Search, then navigate to Search Results
                var bus = UseAllBusinessUnits ?
                    BusinessUnitsList :
                    new ObservableCollection<BusinessUnitObject>(SelectedBusinessUnits.Cast<BusinessUnitObject>());

                // Matched against nameof, so renaming either page type keeps these cases in step.
                switch (ViewSelection)
                {
                    case nameof(EmployeePeriodAttendancePage):
                        await Navigation.PushAsync(new EmployeePeriodAttendancePage(SelectedPeriod, bus));
                        break;
                    case nameof(EmployeePeriodAttendanceTotalsPage):
                        await Navigation.PushAsync(new EmployeePeriodAttendanceTotalsPage(SelectedPeriod, bus));
                        break;
                    default:
                        break;
                }
            }
            else
            {
                // No Selection Made, alert user
                UserDialogs.Instance.Alert("Please select Period and Business Units to continue", "Selection Required");
            }
        }

        /// <summary>
        /// Not awaited by the constructor. The unit list is built only while it is empty, so
        /// repeated calls keep it, while the periods are reloaded on every call.
        /// </summary>
        private async void RefreshData()
        {
            try
            {
                UserDialogs.Instance.ShowLoading("Loading filter selections...");

                // Only filter when needed
                if (BusinessUnitsList.Count == 0)
                {
                    // Special users get every unit from the service. Others get the units whose
                    // DashboardAttendanceAccess is Read, Update or Delete, sorted by name.
                    if (UserAccess.Instance.IsSpecialUser)
                    {
                        BusinessUnitsList = new ObservableCollection<BusinessUnitObject>(
                           await _businessDataService.GetAllBusinessUnits(new ViewQuerySelectionObject()));
                    }
                    else
                    {
                        var needed = new string[] { "Read", "Update", "Delete" };
                        BusinessUnitsList = new ObservableCollection<BusinessUnitObject>(UserAccess.Instance.AllowedBusinessUnitsPermissionsForCurrentCompany
                            .Where(r => needed.Contains(r.DashboardAttendanceAccess))
                            .Select(b => b.BusinessUnit)
                            .OrderBy(s => s.BUName));
                    }


                }

                // Sorted by StartDate descending, so the first item is the period that starts
                // latest.
                var periodQuery = new ViewQuerySelectionObject()
                {
                    SortDescending = true,
                    SortField = "StartDate",
                };

                var periodsdata = await _periodsDataService.GetAllFinancialPeriodsWithData(periodQuery);

                PeriodsList = new ObservableCollection<FinancialPeriodObject>(periodsdata);

                // A selection already made is kept across reloads, and an empty result leaves it
                // null.
                if (SelectedPeriod==null)
                {
                    SelectedPeriod = PeriodsList.FirstOrDefault();
                }

                UserDialogs.Instance.HideLoading();
            }
            catch (Exception ex)
            {
                var attributes = new Dictionary<string, string> { { "Function", "RefreshData" } };
                Crashes.TrackError(ex, attributes);

                UserDialogs.Instance.HideLoading();
                UserDialogs.Instance.Alert("There was an error loading the filter selections!", "Load Error");
            }
        }

        /// <summary>
        /// The collections are created before RefreshData runs, because it reads
        /// BusinessUnitsList.Count. Defaulting to all units keeps the unit picker hidden from the
        /// start.
        /// </summary>
        public EmployeePeriodSelectFilterViewModel()
        {
            _businessDataService = new BusinessUnitsDataService();
            _periodsDataService = new FinancialPeriodsDataService();

            // Setup Defaults
            UseAllBusinessUnits = true;
            // -- End (Setup Defaults)
            BusinessUnitsList = new ObservableCollection<BusinessUnitObject>();
            SelectedBusinessUnits = new ObservableCollection<object>();

            PeriodsList = new ObservableCollection<FinancialPeriodObject>();

            // Setup Commands
            LoadCommands();

            RefreshData();
        }
    }
}
