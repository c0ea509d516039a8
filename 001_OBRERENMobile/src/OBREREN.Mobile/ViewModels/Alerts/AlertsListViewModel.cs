/*
 * Holds the alert tickets shown on a list page, ordered by ticket date, and derives the
 * empty-state flags and a count text whenever the list reference is replaced. LoadData replaces
 * the list with a sorted copy of a given collection, and RefreshData fills it from the alerts data
 * service. Selecting a ticket pushes its details page, then clears the selection.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using welleDex.Shared.Common;
using welleDex.Shared.DataService;
using welleDex.Shared.Interfaces;
using welleDex.Shared.Model;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.AppCenter.Crashes;
using Parse;
using Syncfusion.SfListView.XForms;
using Xamarin.Forms;
using Acr.UserDialogs;
using Plugin.Badge.Abstractions;
using Xamarin.Forms.Xaml;
using OBREREN.Mobile.Views;

namespace OBREREN.Mobile.ViewModels
{
    public class AlertsListViewModel : ViewModelBase
    {
        /// <summary>
        /// Set from outside; it must be assigned before a selection is made, since selecting
        /// navigates through it.
        /// </summary>
        public INavigation Navigation;

        private readonly IAlertsDataService dataService;

        #region "ATTRIBUTES"

        private string _viewDescriptionText;
        private bool _isRecordsAvailable;
        private bool _isNoRecordsAvailable;
        private ObservableCollection<TicketObject> _recordsList;
        private string _alertCount;

        private TicketObject _selectedRecord;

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

        /// <summary>
        /// The flags and count are recomputed only when a new collection reference is assigned, not
        /// when items are added to or removed from the current one. With three items the count is
        /// "3"; an empty list and null are treated alike, giving the empty state and "" instead of
        /// "0".
        /// </summary>
        public ObservableCollection<TicketObject> RecordsList
        {
            get { return _recordsList; }
            set
            {
                if (_recordsList != value)
                {
                    _recordsList = value;
                    RaisePropertyChanged(() => RecordsList);
                    if (_recordsList != null)
                    {
                        if (_recordsList.Count > 0)
                        {
                            IsRecordsAvailable = true;
                            IsNoRecordsAvailable = false;
                            AlertCount = $"{_recordsList.Count}";
                        }
                        else
                        {
                            IsRecordsAvailable = false;
                            IsNoRecordsAvailable = true;
                            AlertCount = "";
                        }
                    }
                    else
                    {
                        IsRecordsAvailable = false;
                        IsNoRecordsAvailable = true;
                        AlertCount = "";
                    }
                }
            }
        }

        public string AlertCount
        {
            get { return _alertCount; }
            set
            {
                if (_alertCount != value)
                {
                    _alertCount = value;
                    RaisePropertyChanged(() => AlertCount);
                }
            }
        }

        /// <summary>
        /// Only a non-null value opens the details page; assigning null just clears the selection.
        /// </summary>
        public TicketObject SelectedRecord
        {
            get { return _selectedRecord; }
            set
            {
                if (_selectedRecord != value)
                {
                    _selectedRecord = value;
                    RaisePropertyChanged(() => SelectedRecord);
                    if (_selectedRecord != null)
                    {
                        DisplayAlertInformation(_selectedRecord);
                    }
                }
            }
        }

        #endregion

        #region "FUNCTIONS"

        /// <summary>
        /// Asks the service for active alerts, passing the query and the user's IsSpecialUser flag,
        /// sorts them by TicketDate ascending and assigns a new collection so the setter updates
        /// the flags. On an exception the loading dialog is hidden and the list is left as it was.
        /// </summary>
        private async void RefreshData(ViewQuerySelectionObject query)
        {
            try
            {
                var data = await dataService.GetActiveAlertsForPermissions(query, UserAccess.Instance.IsSpecialUser);

                RecordsList = new ObservableCollection<TicketObject>(data.OrderBy(d => d.TicketDate));

                UserDialogs.Instance.HideLoading();
            }
            catch (Exception)
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Pushes the details page for the current selection and, once the push finishes, resets
        /// the selection to null so the same ticket can be chosen again. That null assignment goes
        /// through the setter but does not navigate.
        /// </summary>
        private async void DisplayAlertInformation(TicketObject selected)
        {
            await Navigation.PushAsync(new AlertDetailsPage(SelectedRecord));
            SelectedRecord = null;
        }

        #endregion

        #region "INITIAL LOAD"

        /// <summary>
        /// SimpleIoc uses this constructor, which supplies a new AlertsDataService.
        /// </summary>
        [PreferredConstructor]
        public AlertsListViewModel() : this(new AlertsDataService())
        {
        }

        public AlertsListViewModel(IAlertsDataService data)
        {
            dataService = data;

            IsRecordsAvailable = false;
            IsNoRecordsAvailable = true;
            // Starts with an empty list, which also leaves AlertCount as "".
            RecordsList = new ObservableCollection<TicketObject>();
        }

        /// <summary>
        /// Empties the current collection first, so anything still holding the old instance sees it
        /// cleared, then assigns a sorted copy. OrderBy is stable, so tickets with equal dates keep
        /// their input order.
        /// </summary>
        public void LoadData(ObservableCollection<TicketObject> collection)
        {
            RecordsList.Clear();

            RecordsList = new ObservableCollection<TicketObject>(collection.OrderBy(x => x.TicketDate));
        }

        #endregion
    }
}
