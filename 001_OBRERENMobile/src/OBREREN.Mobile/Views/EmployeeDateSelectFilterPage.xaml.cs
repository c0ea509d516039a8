/*
 * Builds the page from XAML, then passes the page's navigation and the caller's view selection to
 * its view model before asking it to refresh.
 */
using System;
using OBREREN.Mobile.Models;
using OBREREN.Mobile.ViewModels;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace OBREREN.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmployeeDateSelectFilterPage : ContentPage
    {
        public EmployeeDateSelectFilterPage(string viewSelection)
        {
            InitializeComponent();
            // Reuses the view model from BindingContext when it is this type, otherwise creates a
            // new one.
            var _viewModel = BindingContext as EmployeeDateSelectFilterViewModel ?? new EmployeeDateSelectFilterViewModel();
            _viewModel.Navigation = Navigation;
            _viewModel.ViewSelection = viewSelection;
            // Runs after Navigation and ViewSelection are assigned, so the refresh sees both.
            _viewModel.RefreshData();
        }

        private void EmployeeDateSelectFilterPage_OnAppearing(object sender, EventArgs e)
        {
            
        }
    }
}
