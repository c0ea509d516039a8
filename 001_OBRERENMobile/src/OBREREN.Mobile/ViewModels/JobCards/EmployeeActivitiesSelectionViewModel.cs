/*
 * Drives the filter page for employee activities, where the user picks a day and either all
 * business units or a subset of them. ApplyCommand turns that choice into a
 * ViewQuerySelectionObject and pushes an EmployeeActivitiesListPage with it. RefreshData fills
 * BusinessUnitsList, either from the data service for special users or from the current company's
 * permissions. UseAllBusinessUnits drives ShowBusinessUnits, so the view can hide the subset
 * picker while all units are in use. The constructor creates the collections and the command these
 * rely on, and Navigation must be assigned before the command runs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Acr.UserDialogs;
using Microsoft.AppCenter.Crashes;
using welleDex.Shared.Common;
using welleDex.Shared.DataService;
using welleDex.Shared.Interfaces;
using welleDex.Shared.Model;
using OBREREN.Mobile.Views.JobCards;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Xamarin.Forms;

namespace OBREREN.Mobile.ViewModels.JobCards
{
    public class EmployeeActivitiesSelectionViewModel : ViewModelBase
    {
        /// <summary>
        /// Must be set by the hosting page before ApplyCommand executes, because ExecuteApply
        /// pushes the list page through it.
        /// </summary>
        public INavigation Navigation;

        private readonly IBusinessUnitsDataService _businessDataService;


        #region Properties

        public string ViewSelection { get; set; }

        private DateTime _selectedDate;
        public DateTime SelectedDate
        {
            get
            {
                return _selectedDate;
            }
            set
            {
                if (_selectedDate != value)
                {
                    _selectedDate = value;
                    RaisePropertyChanged(() => SelectedDate);
                }
            }
        }

        private ObservableCollection<BusinessUnitObject> _businessUnitsList;
        public ObservableCollection<BusinessUnitObject> BusinessUnitsList
        {
            get
            {
                return _businessUnitsList;
            }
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
        /// Holds items as object and is cast to BusinessUnitObject in ExecuteApply; an item of any
        /// other type makes that cast throw.
        /// </summary>
        private ObservableCollection<object> _selectedBusinessUnits;

        public ObservableCollection<object> SelectedBusinessUnits
        {
            get
            {
                return _selectedBusinessUnits;
            }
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
        public bool UseAllBusinessUnits
        {
            get
            {
                return _useAllBusinessUnits;
            }
            set
            {
                if (_useAllBusinessUnits != value)
                {
                    _useAllBusinessUnits = value;
                    RaisePropertyChanged(() => UseAllBusinessUnits);
                    // Keeps ShowBusinessUnits the inverse of UseAllBusinessUnits. It is only
                    // updated here, so setting ShowBusinessUnits directly breaks the pairing until
                    // UseAllBusinessUnits next changes.
                    ShowBusinessUnits = !_useAllBusinessUnits;
                }
            }
        }

        private bool _showBusinessUnits;

        public bool ShowBusinessUnits
        {
            get
            {
                return _showBusinessUnits;
            }
            set
            {
                if (_showBusinessUnits != value)
                {
                    _showBusinessUnits = value;
                    RaisePropertyChanged(() => ShowBusinessUnits);
                }
            }
        }
        #endregion

        #region Dropdown data Methods

        public async void RefreshData()
        {
            try
            {
                // Loads only while the list is empty, so calls after a successful load do nothing,
                // while a load that produced no units is retried on the next call.
                if (BusinessUnitsList.Count == 0)
                {
                    UserDialogs.Instance.ShowLoading("Loading filter selections...");
                    // Special users get every business unit from the service, using an empty query
                    // and in the order the service returns them.
                    if (UserAccess.Instance.IsSpecialUser)
                    {
                        var businessUnits = await _businessDataService.GetAllBusinessUnits(new ViewQuerySelectionObject());
                        BusinessUnitsList = new ObservableCollection<BusinessUnitObject>(businessUnits);
                    }
                    else
                    {
                        var needed = new[] { "Read", "Update", "Delete" };

                        // Keeps only permissions whose EmployeeActivitiesAccess is exactly Read,
                        // Update or Delete; any other value, including null, drops that unit. The
                        // remaining units are sorted by BUName.
                        var permissions = UserAccess.Instance.AllowedBusinessUnitsPermissionsForCurrentCompany.Where(r => needed.Contains(r.EmployeeActivitiesAccess)).Select(b => b.BusinessUnit).OrderBy(s => s.BUName);

                        BusinessUnitsList = new ObservableCollection<BusinessUnitObject>(permissions);

                    }

                    UserDialogs.Instance.HideLoading();
                }
            }
            catch (Exception ex)
            {
                var attributes = new Dictionary<string, string> { { "Function", "RefreshData" } };
                Crashes.TrackError(ex, attributes);

                UserDialogs.Instance.HideLoading();
                UserDialogs.Instance.Alert("There was an error loading the filter selections!", "Load Error");
            }

        }

        #endregion

        #region Commands

        public RelayCommand ApplyCommand { get; set; }


        public void LoadCommands()
        {
            ApplyCommand = new RelayCommand(ExecuteApply, CanExecuteApply);
        }

        /// <summary>
        /// Returns true in every case, so the command stays enabled and the checks happen inside
        /// ExecuteApply.
        /// </summary>
        private bool CanExecuteApply()
        {
            return true;
        }

        private async void ExecuteApply()
        {
            // Proceeds when either all units are chosen or at least one is selected, and the date
            // is set. Otherwise the same alert is shown, whichever part is missing.
            if ((UseAllBusinessUnits || SelectedBusinessUnits.Count > 0) && SelectedDate != DateTime.MinValue)
            {
                // With UseAllBusinessUnits set, BusinessUnitsList itself is passed on; otherwise
                // the selected objects are cast into a fresh collection.
                var selectedBusinessUnits = UseAllBusinessUnits ? BusinessUnitsList : new ObservableCollection<BusinessUnitObject>(SelectedBusinessUnits.Cast<BusinessUnitObject>().ToList());
                // Drops the time of day from SelectedDate, so a chosen day D becomes the range D
                // 00:00:00 to D 23:59:59.
                var startDate = new DateTime(SelectedDate.Year, SelectedDate.Month, SelectedDate.Day, 0, 0, 0);
                var endDate = new DateTime(SelectedDate.Year, SelectedDate.Month, SelectedDate.Day, 23, 59, 59);

                var query = new ViewQuerySelectionObject { FilterByBusinessUnits = selectedBusinessUnits, FilterStartDate = startDate, FilterEndDate = endDate };
                await Navigation.PushAsync(new EmployeeActivitiesListPage(query));
            }
            else
            {
                UserDialogs.Instance.Alert("Please select Business Units to view", "Selection Required");
            }

        }

        #endregion

        /// <summary>
        /// SelectedDate starts at today, and UseAllBusinessUnits starts as true, which also leaves
        /// ShowBusinessUnits false. The empty BusinessUnitsList is what lets the first RefreshData
        /// call load data.
        /// </summary>
        public EmployeeActivitiesSelectionViewModel()
        {
            _businessDataService = new BusinessUnitsDataService();
            SelectedDate = DateTime.Today;
            UseAllBusinessUnits = true;
            BusinessUnitsList = new ObservableCollection<BusinessUnitObject>();
            SelectedBusinessUnits = new ObservableCollection<object>();
            LoadCommands();
        }
    }
}
