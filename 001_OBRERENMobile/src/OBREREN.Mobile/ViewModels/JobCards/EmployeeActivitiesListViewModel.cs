/*
 * Backs a page that lists employee activities for a query. LoadData hands the query to FetchData,
 * which shows a loading dialog, asks EmployeeActivitiesDataService for matching activities and
 * replaces RecordsList with them, newest first. Each replacement of RecordsList recomputes
 * IsRecordsAvailable and IsNoRecordsAvailable as opposites, so the view can show either the list
 * or an empty-state message. Picking an item through SelectedRecord passes it on to
 * DisplayEmployeeActivityInformation.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Acr.UserDialogs;
using Microsoft.AppCenter.Crashes;
using welleDex.Shared.DataService;
using welleDex.Shared.Model;
using GalaSoft.MvvmLight;
using Xamarin.Forms;

namespace OBREREN.Mobile.ViewModels.JobCards
{
    public class EmployeeActivitiesListViewModel : ViewModelBase
    {
        public INavigation Navigation;

        #region Properties

        private bool _isRecordsAvailable;
        public bool IsRecordsAvailable
        {
            get
            {
                return _isRecordsAvailable;
            }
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
            get
            {
                return _isNoRecordsAvailable;
            }
            set
            {
                if (_isNoRecordsAvailable != value)
                {
                    _isNoRecordsAvailable = value;
                    RaisePropertyChanged(() => IsNoRecordsAvailable);
                }
            }
        }

        /// <summary>
        /// Only assigning a new collection runs the flag logic below; adding to or clearing the
        /// current collection in place leaves both flags as they were.
        /// </summary>
        private ObservableCollection<EmployeeActivityObject> _recordsList;
        public ObservableCollection<EmployeeActivityObject> RecordsList
        {
            get
            {
                return _recordsList;
            }
            set
            {
                if (_recordsList != value)
                {
                    _recordsList = value;
                    RaisePropertyChanged(() => RecordsList);

                    // A null list is treated like an empty one: both give IsRecordsAvailable false
                    // and IsNoRecordsAvailable true.
                    if (_recordsList != null)
                    {
                        if (_recordsList.Count > 0)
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

        private EmployeeActivityObject _selectedRecord;
        public EmployeeActivityObject SelectedRecord
        {
            get
            {
                return _selectedRecord;
            }
            set
            {
                if (_selectedRecord != value)
                {
                    _selectedRecord = value;
                    RaisePropertyChanged(() => SelectedRecord);

                    // Clearing the selection to null only raises the change notification; only a
                    // non-null item reaches DisplayEmployeeActivityInformation.
                    if (_selectedRecord != null)
                    {
                        DisplayEmployeeActivityInformation(_selectedRecord);
                    }
                }
            }
        }
        #endregion

        #region Data Servicing Methods

        /// <summary>
        /// Runs as async void, so callers cannot await it. Any failure is logged to App Center with
        /// a Function tag and shown to the user as an alert, and the loading dialog is hidden on
        /// both paths.
        /// </summary>
        private async void FetchData(ViewQuerySelectionObject query)
        {
            try
            {
                UserDialogs.Instance.ShowLoading("Fetching data...");
                var dataService = new EmployeeActivitiesDataService();
                var result = await dataService.GetAllEmployeeActivities(query, false);
                // Sorts by StartDate descending, so an activity starting at 14:00 is listed before
                // one starting at 08:00 on the same day. A null result makes OrderByDescending
                // throw, which lands in the catch block.
                RecordsList = new ObservableCollection<EmployeeActivityObject>(result.OrderByDescending(d => d.StartDate));
                UserDialogs.Instance.HideLoading();

            }
            catch (Exception ex)
            {
                var attributes = new Dictionary<string, string> { { "Function", "FetchData" } };
                Crashes.TrackError(ex, attributes);

                UserDialogs.Instance.HideLoading();
                UserDialogs.Instance.Alert("There was an error loading the records!", "Load Error");
            }
        }

        #endregion

        #region User Functions

        private void DisplayEmployeeActivityInformation(EmployeeActivityObject item)
        {

        }

        #endregion

        public EmployeeActivitiesListViewModel()
        {
            // Assigning the empty collection through the setter already yields IsRecordsAvailable
            // false and IsNoRecordsAvailable true; the next two lines restate that state.
            RecordsList = new ObservableCollection<EmployeeActivityObject>();
            IsRecordsAvailable = false;
            IsNoRecordsAvailable = true;
        }

        /// <summary>
        /// Returns as soon as FetchData has started; RecordsList is replaced later, once the
        /// service call completes.
        /// </summary>
        public void LoadData(ViewQuerySelectionObject query)
        {
            FetchData(query);
        }

    }
}
