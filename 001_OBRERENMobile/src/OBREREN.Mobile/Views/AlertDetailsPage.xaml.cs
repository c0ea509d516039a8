/*
 * Shows one alert's details by getting a view model from the XAML binding context or making one,
 * then passing it page navigation and the alert.
 */
using OBREREN.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using welleDex.Shared.Model;

namespace OBREREN.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AlertDetailsPage : ContentPage
    {
        public AlertDetailsPage(TicketObject alert)
        {
            InitializeComponent();
            // InitializeComponent runs first so that a view model set in XAML is already the
            // BindingContext when it is read here.
            var vm = BindingContext as AlertDetailsViewModel ?? new AlertDetailsViewModel();
            vm.Navigation = this.Navigation;
            vm.LoadData(alert); 
        }
    }
}
