/*
 * Collects job card filter choices, namely a date range and business units, and opens the job card
 * list for them. The constructor sets a default range and turns on all business units. RefreshData
 * fills the unit list once, from the data service for special users or from the current user's
 * permissions otherwise. ApplyCommand validates the choices, builds a query and pushes the list
 * page through Navigation, which the caller must set.
 */
using OBREREN.Mobile.Views.JobCards;
using welleDex.Shared.Common;
using welleDex.Shared.DataService;
using welleDex.Shared.Interfaces;
using welleDex.Shared.Model;
using Acr.UserDialogs;
using Microsoft.AppCenter.Crashes;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Syncfusion.DataSource.Extensions;

namespace OBREREN.Mobile.ViewModels.JobCards
{
    public class JobCardsSelectionViewModel : ViewModelBase
    {
        public INavigation Navigation;

        #region Fields
        readonly IBusinessUnitsDataService _businessDataService;
        #endregion

        #region Private Variables
        private DateTime _startDate;
        private DateTime _endDate;
        private ObservableCollection<BusinessUnitObject> _businessUnitsList;
        /// <summary>
        /// Items are cast to BusinessUnitObject when the query is built, so only that type may be
        /// added here.
        /// </summary>
        private ObservableCollection<object> _selectedBusinessUnits;
        private bool _useAllBusinessUnits;
        private bool _showBusinessUnits;
        #endregion

        #region Public Variables
        public DateTime StartDate
        {
            get { return _startDate; }
            set
            {
                if (_startDate == value)
                    return;

                _startDate = value;
                RaisePropertyChanged(() => StartDate);
            }
        }

        public DateTime EndDate
        {
            get { return _endDate; }
            set
            {
                if (_endDate == value)
                    return;

                _endDate = value;
                RaisePropertyChanged(() => EndDate);
            }
        }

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

        public bool UseAllBusinessUnits
        {
            get { return _useAllBusinessUnits; }
            set
            {
                if (_useAllBusinessUnits == value)
                    return;

                _useAllBusinessUnits = value;
                RaisePropertyChanged(() => UseAllBusinessUnits);

                // Keeps the unit picker visible only while "all units" is off, so the two flags
                // stay opposites.
                ShowBusinessUnits = !_useAllBusinessUnits;
            }
        }

        public bool ShowBusinessUnits
        {
            get { return _showBusinessUnits; }
            set
            {
                if (_showBusinessUnits == value)
                    return;

                _showBusinessUnits = value;
                RaisePropertyChanged(() => ShowBusinessUnits);
            }
        }
        #endregion

        #region Methods
        public async void RefreshData()
        {
            try
            {
                // Loads only while the list is empty, so calls after a successful load do nothing.
                // A load that returns no units leaves the list empty, and the next call tries
                // again.
                if (BusinessUnitsList.Count == 0)
                {
                    UserDialogs.Instance.ShowLoading("Loading filter selections...");

                    if (UserAccess.Instance.IsSpecialUser)
                    {
                        // Special users get every business unit from the data service, using an
                        // empty query.
                        var bus = await _businessDataService.GetAllBusinessUnits(new ViewQuerySelectionObject());
                        BusinessUnitsList = new ObservableCollection<BusinessUnitObject>(bus);
                    }
                    else
                    {
                        // Other users see only units whose job-card access is "Read", "Update" or
                        // "Delete", sorted by name. Any other access value excludes the unit.
                        string[] needed = { "Read", "Update", "Delete" };

                        var bus = UserAccess.Instance.AllowedBusinessUnitsPermissionsForCurrentCompany
                            .Where(r => needed.Contains(r.JobCardsAccess))
                            .Select(b => b.BusinessUnit).OrderBy(s => s.BUName);

                        BusinessUnitsList = new ObservableCollection<BusinessUnitObject>(bus);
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

        #region Command Properties
        public RelayCommand ApplyCommand { get; set; }

        public void LoadCommands()
        {
            ApplyCommand = new RelayCommand(ExecuteApply, CanExecuteApply);
        }

        private bool CanExecuteApply()
        {
            // Always enabled; the checks happen inside ExecuteApply, which alerts the user instead
            // of disabling the button.
            return true;
        }

        private async void ExecuteApply()
        {
            // Needs either "all units" or at least one chosen unit, plus a start date other than
            // DateTime.MinValue. Failing either check falls through to the same alert.
            if (UseAllBusinessUnits || SelectedBusinessUnits.Count > 0)
            {
                if (StartDate != DateTime.MinValue)
                {
                    // "All units" sends the whole loaded BusinessUnitsList. Otherwise the chosen
                    // items are cast and copied into a new collection.
                    var bus = (UseAllBusinessUnits) ? BusinessUnitsList : SelectedBusinessUnits.Cast<BusinessUnitObject>().ToObservableCollection();

                    var query = new ViewQuerySelectionObject
                    {
                        FilterByBusinessUnits = bus,
                        FilterStartDate = StartDate,
                        FilterEndDate = EndDate
                    };

                    await Navigation.PushAsync(new JobCardsListPage(query));
                    // Returns early so the alert below shows only when validation fails.
                    return;
                }
            }

            UserDialogs.Instance.Alert("Please select Business Units to view", "Selection Required");
        }
        #endregion

        #region Constructor
        public JobCardsSelectionViewModel()
        {
            _businessDataService = new BusinessUnitsDataService();

            //Set intial dates
            var LastMonth = DateTime.Today.AddDays(-30);
            // The start is the 1st of the month containing the day 30 days ago. For example, on
            // the 10th of a month, 30 days back falls in the previous month, so the start is that
            // month's 1st. On the 31st of a 31-day month, 30 days back is the 1st of the current
            // month.
            var LastMonthFirstDate = new DateTime(LastMonth.Year, LastMonth.Month, 1);
            // The end is four months after the start, so in the example above it is the 1st of the
            // month three months after the current one.
            var fourMonthsFromLastMonthFirstDate = LastMonthFirstDate.AddMonths(4);

            StartDate = LastMonthFirstDate;
            EndDate = fourMonthsFromLastMonthFirstDate;

            // Turning "all units" on also sets ShowBusinessUnits to false, so the picker starts
            // hidden.
            UseAllBusinessUnits = true;
            BusinessUnitsList = new ObservableCollection<BusinessUnitObject>();
            SelectedBusinessUnits = new ObservableCollection<object>();

            // Runs last so that ApplyCommand exists once the view binds to it.
            LoadCommands();
        }
        #endregion
    }
}
