/*
 * Exposes a dashboard view model for binding, creating a new instance on every read.
 */
namespace OBREREN.Mobile.ViewModels
{
    public class ViewModelLocator
    {
        public ViewModelLocator()
        {
        }

        public DeviceDashboardViewModel ViewModelDeviceDashboard => new DeviceDashboardViewModel();
    }
}
