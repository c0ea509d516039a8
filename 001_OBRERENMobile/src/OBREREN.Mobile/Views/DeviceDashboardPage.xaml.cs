/*
 * Builds the dashboard page, passes navigation to its view model, then loads data.
 */
using OBREREN.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace OBREREN.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeviceDashboardPage : ContentPage
    {
        public DeviceDashboardPage()
        {
            InitializeComponent();

            // Uses a new view model when the binding context is null or another type.
            var viewmodel = BindingContext as DeviceDashboardViewModel ?? new DeviceDashboardViewModel();
            viewmodel.Navigation = Navigation;
            viewmodel.LoadData();
        }
    }
}
