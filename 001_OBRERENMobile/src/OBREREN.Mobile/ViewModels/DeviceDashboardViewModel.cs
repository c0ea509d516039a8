/*
 * Loads scanner device records into DeviceList for a dashboard view. The constructor creates its
 * own DeviceRecordsDataService and an empty list. LoadData clears the list and starts RefreshData,
 * which fetches all devices, sorts them and replaces the collection, with a loading dialog shown
 * meanwhile.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Acr.UserDialogs;
using Microsoft.AppCenter.Crashes;
using welleDex.Shared.Model;
using welleDex.Shared.DataService;
using welleDex.Shared.Interfaces;
using GalaSoft.MvvmLight;
using Xamarin.Forms;
using System.Linq;

namespace OBREREN.Mobile.ViewModels
{
    public class DeviceDashboardViewModel : ViewModelBase
    {
        public INavigation Navigation;

        private readonly IDeviceRecordsDataService deviceDataService;

        private ObservableCollection<DeviceDetailsObject> _deviceList;

        public ObservableCollection<DeviceDetailsObject> DeviceList
        {
            get
            {
                return _deviceList;
            }
            set
            {
                if (_deviceList != value)
                {
                    _deviceList = value;
                    RaisePropertyChanged(() => DeviceList);
                }
            }
        }

        /// <summary>
        /// This is async void, so LoadData returns before the data arrives and any failure must be
        /// handled here. Errors go to App Center crash tracking tagged with this function's name,
        /// then the loading dialog is hidden and an alert is shown.
        /// </summary>
        async void RefreshData()
        {
            try
            {
                UserDialogs.Instance.ShowLoading("Loading records...");

                DeviceList.Clear();

                // An empty ViewQuerySelectionObject is passed, so this view sets no filter values.
                var records = await deviceDataService.GetAllDevicesForDashboard(new ViewQuerySelectionObject());
                // Sorts newest LastSeenDateTime first. Assigning a new collection raises a change
                // notification for DeviceList.
                DeviceList = new ObservableCollection<DeviceDetailsObject>(records.OrderByDescending(y => y.LastSeenDateTime));

                UserDialogs.Instance.HideLoading();
            }
            catch (System.Exception ex)
            {
                var attributes = new Dictionary<string, string> { { "Function", "RefreshData" } };
                Crashes.TrackError(ex, attributes);

                UserDialogs.Instance.HideLoading();
                UserDialogs.Instance.Alert("There was an error loading the records!", "Load Error");
            }
        }

        public DeviceDashboardViewModel()
        {
            deviceDataService = new DeviceRecordsDataService();

            DeviceList = new ObservableCollection<DeviceDetailsObject>();
        }

        


        public void LoadData()
        {
            DeviceList.Clear();

                RefreshData();
        }


    }
}
