/*
 * Shows the job cards matching a query and opens the details page for the one the user taps.
 * LoadData starts an asynchronous fetch that replaces RecordsList with the results, newest start
 * date first. Replacing the collection recomputes the two opposite flags that switch between the
 * list and an empty-state message. Selecting a record pushes its details page, then clears the
 * selection so the same card can be tapped again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using welleDex.Shared.DataService;
using welleDex.Shared.Model;
using Acr.UserDialogs;
using Microsoft.AppCenter.Crashes;
using GalaSoft.MvvmLight;
using Xamarin.Forms;
using Xamarin.Essentials;
using OBREREN.Mobile.Views.JobCards;

namespace OBREREN.Mobile.ViewModels.JobCards
{
    public class JobCardsListViewModel : ViewModelBase
    {
        /// <summary>
        /// Must be set before a record is selected, because the details page is pushed through it.
        /// </summary>
        public INavigation Navigation;

        #region Private Variables
        private bool _isRecordsAvailable;
        private bool _isNoRecordsAvailable;
        private ObservableCollection<JobCardsObject> _recordsList;
        private JobCardsObject _selectedRecord;
        #endregion

        #region Public Variables
        public bool IsRecordsAvailable
        {
            get { return _isRecordsAvailable; }
            set
            {
                // An unchanged value returns early, so no duplicate notification is raised.
                if (_isRecordsAvailable == value)
                    return;

                _isRecordsAvailable = value;
                RaisePropertyChanged(() => IsRecordsAvailable);
            }
        }

        public bool IsNoRecordsAvailable
        {
            get { return _isNoRecordsAvailable; }
            set
            {
                if (_isNoRecordsAvailable == value)
                    return;

                _isNoRecordsAvailable = value;
                RaisePropertyChanged(() => IsNoRecordsAvailable);
            }
        }

        public ObservableCollection<JobCardsObject> RecordsList
        {
            get { return _recordsList; }
            set
            {
                if (_recordsList != value)
                {
                    _recordsList = value;
                    RaisePropertyChanged(() => RecordsList);

                    // Null and empty collections both show the empty state. The flags change only
                    // when the collection is replaced, not when items are added to it.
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

        public JobCardsObject SelectedRecord
        {
            get { return _selectedRecord; }
            set
            {
                if (_selectedRecord != value)
                {
                    _selectedRecord = value;
                    RaisePropertyChanged(() => SelectedRecord);

                    // Null is skipped, so clearing the selection after navigating does not trigger
                    // another navigation.
                    if (_selectedRecord != null)
                        DisplayJobCardInformation(_selectedRecord);
                }
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Runs as async void, so LoadData returns before the records arrive. The loading overlay
        /// is hidden on both the success path and the failure path. Failures are logged to App
        /// Center tagged "FetchData" and shown to the user as an alert.
        /// </summary>
        private async void FetchData(ViewQuerySelectionObject query)
        {
            try
            {
                UserDialogs.Instance.ShowLoading("Fetching data...");

                //Fetch the required information
                IEnumerable<JobCardsObject> recordsList = await new JobCardsDataService().GetAllJobCards(query);

                // Sorted by StartDate, newest first. For example, cards starting on the 3rd and on
                // the 10th list the 10th first.
                RecordsList = new ObservableCollection<JobCardsObject>(recordsList.OrderByDescending(d => d.StartDate));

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

        private async void DisplayJobCardInformation(JobCardsObject item)
        {
            await Navigation.PushAsync(new JobCardsDetailsPage(item));

            // The selection is cleared only after the push has finished.
            SelectedRecord = null;
        }
        #endregion

        #region Constructor
        public JobCardsListViewModel()
        {
            // Starts in the empty state until a fetch fills the list.
            RecordsList = new ObservableCollection<JobCardsObject>();
            IsRecordsAvailable = false;
            IsNoRecordsAvailable = true;
        }

        public void LoadData(ViewQuerySelectionObject query)
        {
            FetchData(query);
        }
        #endregion
    }
}
