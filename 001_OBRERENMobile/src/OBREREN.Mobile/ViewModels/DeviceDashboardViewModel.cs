using System.Collections.ObjectModel;
using Acr.UserDialogs;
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

        async void RefreshData()
        {
            try
            {
                UserDialogs.Instance.ShowLoading("Loading records...");

                DeviceList.Clear();

                var records = await deviceDataService.GetAllDevicesForDashboard(new ViewQuerySelectionObject());
                DeviceList = new ObservableCollection<DeviceDetailsObject>(records.OrderByDescending(y => y.LastSeenDateTime));

                UserDialogs.Instance.HideLoading();
            }
            catch (System.Exception)
            {
                UserDialogs.Instance.HideLoading();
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
