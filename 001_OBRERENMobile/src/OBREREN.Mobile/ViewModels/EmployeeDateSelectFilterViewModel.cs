/*
 * Collects a date and a set of business units, then opens the dashboard page named by
 * ViewSelection. RefreshData fills BusinessUnitsList once. Special users see every available unit;
 * other users see only units where the view's dashboard permission is Read, Update or Delete.
 * ApplyCommand runs ExecuteApply, which checks the selection and passes the date together with
 * either null (all units chosen) or the selected units to the page. ViewSelection and Navigation
 * must be set before these run.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Acr.UserDialogs;
using Microsoft.AppCenter.Crashes;
using welleDex.Shared.DataService;
using welleDex.Shared.Interfaces;
using welleDex.Shared.Model;
using OBREREN.Mobile.Views;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Syncfusion.DataSource.Extensions;
using Xamarin.Forms;

namespace OBREREN.Mobile.ViewModels
{
    public class EmployeeDateSelectFilterViewModel : ViewModelBase
    {
        public INavigation Navigation;
        /// <summary>
        /// Only "EmployeeAttendanceDashboard" and "ClockingDashboardPage" are handled. Any other
        /// value loads no units for non-special users, and Apply then navigates nowhere and shows
        /// no message.
        /// </summary>
        public string ViewSelection { get; set; }
        private DateTime _selectedDate;
        private ObservableCollection<BusinessUnitObject> _businessUnitsList;
        /// <summary>
        /// Items are stored as object and cast to BusinessUnitObject in ExecuteApply, so anything
        /// of another type would make that cast throw.
        /// </summary>
        private ObservableCollection<object> _selectedBusinessUnits;
        private bool _useAllBusinessUnits;
        private bool _showBusinessUnits;

        public DateTime SelectedDate
        {
            get => _selectedDate;
            set
            {
                if (_selectedDate == value)
                    return;

                _selectedDate = value;
                RaisePropertyChanged(() => SelectedDate);
            }
        }

        public ObservableCollection<BusinessUnitObject> BusinessUnitsList
        {
            get => _businessUnitsList;
            set
            {
                if (_businessUnitsList == value)
                    return;

                _businessUnitsList = value;
                RaisePropertyChanged(() => BusinessUnitsList);
            }
        }

        public ObservableCollection<object> SelectedBusinessUnits
        {
            get => _selectedBusinessUnits;
            set
            {
                if (_selectedBusinessUnits == value)
                    return;

                _selectedBusinessUnits = value;
                RaisePropertyChanged(() => SelectedBusinessUnits);
            }
        }

        /// <summary>
        /// ShowBusinessUnits is kept as the inverse of this flag. The link runs in one direction
        /// only: setting ShowBusinessUnits directly does not change this flag.
        /// </summary>
        public bool UseAllBusinessUnits
        {
            get => _useAllBusinessUnits;
            set
            {
                if (_useAllBusinessUnits == value)
                    return;

                _useAllBusinessUnits = value;
                RaisePropertyChanged(() => UseAllBusinessUnits);
                ShowBusinessUnits = !this._useAllBusinessUnits;
            }
        }

        public bool ShowBusinessUnits
        {
            get => _showBusinessUnits;
            set
            {
                if (_showBusinessUnits == value)
                    return;

                _showBusinessUnits = value;
                RaisePropertyChanged(() => ShowBusinessUnits);
            }
        }

        public RelayCommand ApplyCommand { get; set; }

        public void LoadCommands()
        {
            // CanExecuteApply always returns true, so the command is always enabled and checks the
            // selection only when it executes.
            ApplyCommand = new RelayCommand(ExecuteApply, CanExecuteApply, false);
        }

        private bool CanExecuteApply()
        {
            return true;
        }

        private async void ExecuteApply()
        {
            // For example, with UseAllBusinessUnits false and 0 units selected, the user gets an
            // alert and no navigation happens.
            if(UseAllBusinessUnits == false && SelectedBusinessUnits.Count < 1)
            {
                UserDialogs.Instance.Alert(message: "Please select Business Units to view", title: "Selection Required");
                return;
            }

            // bUnits stays null when all units are chosen, and that null is what the dashboard
            // page receives.
            ObservableCollection<BusinessUnitObject> bUnits = null;
            if (UseAllBusinessUnits == false && SelectedBusinessUnits.Count > 0)
            {
                // Copies the selection into a new collection, so later changes to
                // SelectedBusinessUnits do not alter the list passed to the page.
                bUnits =new ObservableCollection<BusinessUnitObject>(SelectedBusinessUnits.Cast<BusinessUnitObject>());
            }

            switch (ViewSelection)
            {
                case "EmployeeAttendanceDashboard":
                    await Navigation.PushAsync(new EmployeeAttendanceDashboard(SelectedDate, bUnits));
                    break;
                case "ClockingDashboardPage":
                    await Navigation.PushAsync(new ClockingDashboardPage(SelectedDate, bUnits));
                    break;
            }
            
        }

        public void RefreshData()
        {
            try
            {

                // Units are loaded only while the list is empty. After a non-empty load, later
                // calls do nothing; a load that finds zero units is attempted again on the next
                // call.
                if (BusinessUnitsList.Count == 0)
                {
                    UserDialogs.Instance.ShowLoading("Loading filter selections...");

                    if (welleDex.Shared.Common.UserAccess.Instance.IsSpecialUser)
                    {
                        BusinessUnitsList =
                            new ObservableCollection<BusinessUnitObject>(
                                welleDex.Shared.Common.UserAccess.Instance.UserDetails.AllAvailableBusinessUnits);
                    }
                    else
                    {
                        switch (ViewSelection)
                        {
                            case "EmployeeAttendanceDashboard":

                                // A unit is kept only when its DashboardAttendanceAccess equals
                                // one of these three strings exactly, using case-sensitive string
                                // equality. For example, "Read" is kept and "read" is dropped. The
                                // kept units are then ordered by BUName.
                                var needed = new[] {"Read", "Update", "Delete"};

                                BusinessUnitsList =
                                    welleDex.Shared.Common.UserAccess.Instance
                                        .AllowedBusinessUnitsPermissionsForCurrentCompany
                                        .Where(r => needed.Contains(r.DashboardAttendanceAccess))
                                        .Select(b => b.BusinessUnit).OrderBy(s => s.BUName)
                                        .ToObservableCollection();
                                break;
                            
                            case "ClockingDashboardPage":
                                // Reuses the same three permission values but filters on
                                // DashboardClockingAccess instead.
                                needed = new[] { "Read", "Update", "Delete" };

                                BusinessUnitsList =
                                    welleDex.Shared.Common.UserAccess.Instance
                                        .AllowedBusinessUnitsPermissionsForCurrentCompany
                                        .Where(r => needed.Contains(r.DashboardClockingAccess))
                                        .Select(b => b.BusinessUnit).OrderBy(s => s.BUName)
                                        .ToObservableCollection();
                                break;
                        }

                        
                    }

                    // Runs after the switch, so the overlay is hidden even when ViewSelection
                    // matched no case.
                    UserDialogs.Instance.HideLoading();
                }
            }
            catch (Exception ex)
            {
                // Failures are reported to App Center with the function name, and the user is
                // shown an alert. BusinessUnitsList keeps whatever it held before.
                var attributes = new Dictionary<string, string> { { "Function", "RefreshData" } };
                Crashes.TrackError(ex, attributes);

                UserDialogs.Instance.HideLoading();      
                UserDialogs.Instance.Alert("There was an error loading the filter selections!", "Load Error");
            }
        }

        /// <summary>
        /// Starts with today's date and all units chosen. Setting UseAllBusinessUnits to true makes
        /// ShowBusinessUnits false, which matches its default, so the units list starts hidden. The
        /// collections must exist before RefreshData or ExecuteApply read their Count.
        /// </summary>
        public EmployeeDateSelectFilterViewModel()
        {
            SelectedDate = DateTime.Today;
            UseAllBusinessUnits = true;
            
            BusinessUnitsList = new ObservableCollection<BusinessUnitObject>();
            SelectedBusinessUnits = new ObservableCollection<object>();

            LoadCommands();
        }
    }
}
