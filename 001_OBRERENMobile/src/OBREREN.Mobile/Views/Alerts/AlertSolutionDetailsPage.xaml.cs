/*
 * Page that, once its XAML is built, gives its navigation and the passed ticket record to its
 * details view model.
 */
using welleDex.Shared.Model;
using OBREREN.Mobile.ViewModels.Alerts;
using Syncfusion.XForms.TabView;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace OBREREN.Mobile.Views.Alerts
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AlertSolutionDetailsPage : ContentPage
    {
        public AlertSolutionDetailsPage(TicketObject record)
        {
            InitializeComponent();
            // Uses a new view model when the XAML binding context is missing or of another type.
            var viewModel = BindingContext as AlertSolutionDetailsViewModel ?? new AlertSolutionDetailsViewModel();
            viewModel.Navigation = Navigation;

            viewModel.LoadData(record);
        }
    }
}
