/*
 * Loads a ticket record into its view model: the page reuses the view model bound as its context
 * or creates one, gives it the page's navigation, then loads the record.
 */
using OBREREN.Mobile.ViewModels;
using welleDex.Shared.Model;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace OBREREN.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AlertActionConvertToLeavePage : ContentPage
    {
        public AlertActionConvertToLeavePage(TicketObject record)
        {
            // This runs first so that any view model declared in the XAML is already the
            // BindingContext when it is read below.
            InitializeComponent();

            var viewModel = BindingContext as AlertActionConvertToLeaveViewModel ?? new
                AlertActionConvertToLeaveViewModel();
            viewModel.Navigation = Navigation;
            viewModel.LoadData(record);
        }
    }
}
