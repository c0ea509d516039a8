/*
 * Loads the active alerts the user may see, limited to 200. It sorts them oldest first by
 * TicketDate and groups them by business unit name for the view. The view binds to the record
 * count, the availability flags, a badge string and a description. Two load paths exist.
 * RefreshCommand awaits RefreshAlertsList with a loading dialog. LoadData and each "LOAD_ALERTS"
 * message from DashboardSelectPage call RefreshData, which checks Alerts view permission, fetches
 * on a background task and posts collection changes to the main thread. Picking a group that has
 * tickets pushes AlertsListPage for that group, then clears the selection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using OBREREN.Mobile.Models;
using Acr.UserDialogs;
using Parse;
using Xamarin.Forms;
using Microsoft.AppCenter.Crashes;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using OBREREN.Mobile.Views;
using welleDex.Shared.Model;
using welleDex.Shared.Interfaces;
using welleDex.Shared.DataService;
using welleDex.Shared.Common;

namespace OBREREN.Mobile.ViewModels
{
    public class AlertsSummaryViewModel : ViewModelBase
    {
        public INavigation Navigation;
        private readonly IAlertsDataService dataService;
        private string _viewDescriptionText;
        /// <summary>
        /// This flag and IsNoRecordsAvailable are always set together as opposites, in UpdateCount
        /// and the constructor.
        /// </summary>
        private bool _isRecordsAvailable;
        private bool _isNoRecordsAvailable;
        private ObservableCollection<TicketObject> _recordsList;
        private ObservableCollection<AlertGroupObject> _alertGroups;
        private AlertGroupObject _selectedGroup;
        private string _alertCount;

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
        public bool IsRecordsAvailable
        {
            get => _isRecordsAvailable;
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
            get => _isNoRecordsAvailable;
            set
            {
                if (_isNoRecordsAvailable != value)
                {
                    _isNoRecordsAvailable = value;
                    RaisePropertyChanged(() => IsNoRecordsAvailable);
                }
            }
        }
        public ObservableCollection<TicketObject> RecordsList
        {
            get => _recordsList;
            set
            {
                if (_recordsList != value)
                {
                    _recordsList = value;
                    RaisePropertyChanged(() => RecordsList);
                }
            }
        }

        public ObservableCollection<AlertGroupObject> AlertGroups
        {
            get => _alertGroups;
            set
            {
                if (_alertGroups != value)
                {
                    _alertGroups = value;
                    RaisePropertyChanged(() => AlertGroups);
                }
            }
        }

        public AlertGroupObject SelectedGroup
        {
            get => _selectedGroup;
            set
            {
                if (_selectedGroup != value)
                {
                    _selectedGroup = value;
                    RaisePropertyChanged(() => SelectedGroup);
                    // Navigation starts from this setter. A null or empty group is ignored, so the
                    // null that DisplayAlertsList assigns afterwards does not navigate again.
                    if (_selectedGroup != null && _selectedGroup.CollectionCount > 0)
                    {
                        DisplayAlertsList(_selectedGroup);
                    }
                }
            }
        }

        public string AlertCount
        {
            get => _alertCount;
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
        /// Posted to the main thread because RefreshData and RefreshView may call it from other
        /// threads. A null RecordsList and an empty one give the same result: no badge and "You
        /// have 0 outstanding alerts".
        /// </summary>
        private void UpdateCount()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                if (RecordsList != null)
                {
                    if (_recordsList.Count > 0)
                    {
                        IsRecordsAvailable = true;
                        IsNoRecordsAvailable = false;
                        // The badge caps at two digits. 99 records show "99" and 100 or more show
                        // "99+".
                        AlertCount = RecordsList.Count > 99 ? "99+" : $"{RecordsList.Count}";
                        // 200 is the fetch limit both loaders set. With 150 records the text is
                        // "You have 150 outstanding alerts", and with 200 it is "You have 200+
                        // outstanding alerts".
                        ViewDescriptionText = RecordsList.Count >= 200 ? "You have 200+ outstanding alerts" :
                                                $"You have {RecordsList.Count} outstanding alerts";

                    }
                    else
                    {
                        IsRecordsAvailable = false;
                        IsNoRecordsAvailable = true;

                        AlertCount = "";
                        ViewDescriptionText = "You have 0 outstanding alerts";
                    }
                }
                else
                {
                    IsRecordsAvailable = false;
                    IsNoRecordsAvailable = true;

                    AlertCount = "";
                    ViewDescriptionText = "You have 0 outstanding alerts";
                }
            });
        }
        
        /// <summary>
        /// Both dialog helpers post to the main thread so the background task in RefreshData can
        /// use them.
        /// </summary>
        private void ShowLoading()
        {
            Device.BeginInvokeOnMainThread(() => { UserDialogs.Instance.ShowLoading("Loading alerts..."); });
        }

        private void HideLoading()
        {
            Device.BeginInvokeOnMainThread(() => { UserDialogs.Instance.HideLoading(); });
        }

        /// <summary>
        /// Runs on the calling context and touches the dialogs and collections directly, with no
        /// marshalling. If the fetch throws, the existing lists are left as they were and an error
        /// alert is shown.
        /// </summary>
        private async Task RefreshAlertsList()
        {
            try
            {
                UserDialogs.Instance.ShowLoading("Loading alerts...");
                var queryObj = new ViewQuerySelectionObject
                {
                    FetchLimit = 200
                };
                // OrderBy is stable and LINQ grouping keeps source order within each group, so
                // tickets inside every group stay oldest first.
                var recordsList = (await dataService.GetActiveAlertsForPermissions(queryObj, false)).OrderBy(d => d.TicketDate).ToList();
                var groupsList = new List<AlertGroupObject>();

                if (recordsList.Count > 0)
                {
                    // Example: tickets A (unit X), B (unit Y) and C (unit X) become X:[A, C] and
                    // Y:[B], and the groups are then sorted by unit name.
                    IEnumerable<AlertGroupObject> query = from p in recordsList
                                                          group p by p.BusinessUnitName into g
                                                          select new AlertGroupObject
                                                          {
                                                              BusinessUnitName = g.Key,
                                                              Collection = new ObservableCollection<TicketObject>(g)
                                                          };
                    groupsList.AddRange(query.OrderBy(b => b.BusinessUnitName).ToList());
                }

                // The old collection instances are emptied before new ones are assigned, so
                // anything still bound to the old instances sees them empty. The new instances
                // raise property change notifications.
                RecordsList.Clear();
                AlertGroups.Clear();
                RecordsList = new ObservableCollection<TicketObject>(recordsList);
                AlertGroups = new ObservableCollection<AlertGroupObject>(groupsList);
                // UpdateCount runs after the new RecordsList is assigned, so the badge and text
                // reflect the fresh result.
                UpdateCount();
                UserDialogs.Instance.HideLoading();

            }
            catch (Exception ex)
            {
                var attributes = new Dictionary<string, string> { { "Function", "RefreshAlertsList" } };
                Crashes.TrackError(ex, attributes);

                UserDialogs.Instance.HideLoading();
                UserDialogs.Instance.Alert("There was an error loading the alerts!", "Load Error");
            }
        }

        /// <summary>
        /// async void, so errors must be caught here. When the user lacks Alerts view permission it
        /// returns without touching the lists. inBackground defaults to true, so the LoadData and
        /// message paths show no loading dialog.
        /// </summary>
        private async void RefreshData(ViewQuerySelectionObject query, bool inBackground = true)
        {
            try
            {
                if (!UserAccess.Instance.CanOpenView(PermissionsModule.Alerts))
                {
                    return;
                }

                await Task.Run(async () =>
                {
                    if (!inBackground)
                    {
                        ShowLoading();
                    }
                    // This overwrites the caller's FetchLimit on the passed-in object.
                    query.FetchLimit = 200;
                    var recordsObj = await dataService.GetActiveAlertsForPermissions(query, false);
                    var recordsList = recordsObj.OrderBy(d => d.TicketDate).ToList();
                    var groupsList = new List<AlertGroupObject>();

                    if (recordsList.Count > 0)
                    {
                        IEnumerable<AlertGroupObject> groupQuery = from p in recordsList
                                                                   group p by p.BusinessUnitName into g
                                                                   select new AlertGroupObject
                                                                   {
                                                                       BusinessUnitName = g.Key,
                                                                       Collection = new ObservableCollection<TicketObject>(g)
                                                                   };
                        groupsList.AddRange(groupQuery.OrderBy(b => b.BusinessUnitName).ToList());
                    }

                    // Collection replacement is posted to the main thread because this code runs
                    // inside Task.Run.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        RecordsList.Clear();
                        AlertGroups.Clear();
                        RecordsList = new ObservableCollection<TicketObject>(recordsList);
                        AlertGroups = new ObservableCollection<AlertGroupObject>(groupsList);
                        UpdateCount();
                    });
                    if (!inBackground)
                    {
                        HideLoading();
                    }
                });
                
            }
            catch (Exception ex)
            {
                var attributes = new Dictionary<string, string> { { "Function", "RefreshData" } };
                Crashes.TrackError(ex, attributes);

                if (!inBackground)
                {
                    HideLoading();
                }
            }
        }

        /// <summary>
        /// Clearing the selection after the push lets the user tap the same group again. The null
        /// assignment passes through the setter's guard without navigating.
        /// </summary>
        private async void DisplayAlertsList(AlertGroupObject selected)
        {
            await Navigation.PushAsync(new AlertsListPage(selected.Collection));
            SelectedGroup = null;
        }
        #region Command
        public RelayCommand RefreshCommand { get; set; }
        #endregion Command

        #region Constructor
        /// <summary>
        /// Both collections are created before any refresh can run, because the refresh paths call
        /// Clear on them. Each "LOAD_ALERTS" message from DashboardSelectPage starts a background
        /// refresh with a fresh query.
        /// </summary>
        public AlertsSummaryViewModel()
        {
            ViewDescriptionText = "You have 0 outstanding alerts";
            AlertCount = "";
            dataService = new AlertsDataService();            
            IsRecordsAvailable = false;
            IsNoRecordsAvailable = true;
            RecordsList = new ObservableCollection<TicketObject>();
            AlertGroups = new ObservableCollection<AlertGroupObject>();
            RefreshCommand = new RelayCommand(ExecuteRefresh, CanExecuteRefresh);
            MessagingCenter.Subscribe<DashboardSelectPage>(this, "LOAD_ALERTS", sender => 
            {
                RefreshData(new ViewQuerySelectionObject());
            });
        }
        #endregion

        #region Command
        private bool CanExecuteRefresh()
        {
            return true;
        }

        private async void ExecuteRefresh()
        {
            await RefreshAlertsList();
        }
        #endregion

        public void LoadData()
        {
            var query = new ViewQuerySelectionObject();
            RefreshData(query);
        }
        /// <summary>
        /// Re-raises change notifications and recomputes counts from the current RecordsList
        /// without fetching again.
        /// </summary>
        public void RefreshView()
        {
            RaisePropertyChanged(() => RecordsList);
            RaisePropertyChanged(() => AlertGroups);
            UpdateCount();
        }
    }
}
