/*
 * Code-behind for an alerts summary page that takes its view model from the XAML binding context
 * or creates one, and gives it the page's navigation.
 */
using System;
using OBREREN.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace OBREREN.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AlertsSummaryPage : ContentPage
    {
        AlertsSummaryViewModel _viewModel;

        public AlertsSummaryPage ()
		{
			InitializeComponent();
            // This runs after InitializeComponent so that any view model the XAML sets is already
            // in place.
            _viewModel = this.BindingContext as AlertsSummaryViewModel ?? new AlertsSummaryViewModel();
            _viewModel.Navigation = Navigation;

            // Both flags start in the empty state, so the page shows its no-records view first.
            _viewModel.IsRecordsAvailable = false;
            _viewModel.IsNoRecordsAvailable = true;
        }

        private void AlertsSummaryPage_OnAppearing(object sender, EventArgs e)
        {
        }
    }
}
