/*
 * Page that hands a ticket record to its status view model, giving it the page's navigation before
 * loading the record.
 */
using OBREREN.Mobile.ViewModels;
using welleDex.Shared.Model;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace OBREREN.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AlertUpdateStatusPage : ContentPage
    {
        public AlertUpdateStatusPage(TicketObject record)
        {
            InitializeComponent();
            // Reuses any view model the XAML bound, otherwise creates one.
            var vm = this.BindingContext as AlertUpdateStatusViewModel ?? new AlertUpdateStatusViewModel();
            vm.Navigation = this.Navigation;
            vm.LoadData(record);
        }
    }
}
