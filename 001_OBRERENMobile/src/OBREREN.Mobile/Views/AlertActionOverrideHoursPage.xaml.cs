/*
 * Page that hands a ticket record and its own navigation to a view model for loading.
 */
using OBREREN.Mobile.ViewModels;
using welleDex.Shared.Model;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace OBREREN.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AlertActionOverrideHoursPage : ContentPage
    {
        public AlertActionOverrideHoursPage(TicketObject record)
        {
            InitializeComponent();

            // Reuses any view model that the XAML set as BindingContext during
            // InitializeComponent, or else creates one.
            var viewModel = BindingContext as AlertActionOverrideHoursViewModel ?? new AlertActionOverrideHoursViewModel();
            viewModel.Navigation = this.Navigation;
            // Navigation is assigned first, so it is already set while the record loads.
            viewModel.LoadData(record);
        }
    }
}
