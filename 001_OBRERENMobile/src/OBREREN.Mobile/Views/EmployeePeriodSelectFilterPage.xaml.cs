/*
 * Builds a page that passes its navigation service and a caller-supplied view selection string to
 * an EmployeePeriodSelectFilterViewModel, reusing the XAML's binding context when it is one,
 * otherwise creating one.
 */
using OBREREN.Mobile.ViewModels;
using System;
using Syncfusion.ListView.XForms;
using Syncfusion.ListView.XForms.Control.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace OBREREN.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmployeePeriodSelectFilterPage : ContentPage
    {
        public EmployeePeriodSelectFilterPage(string viewSelection)
        {
            // Runs first because it loads the XAML, including any binding context the next line
            // reads.
            InitializeComponent();

            var viewModel = BindingContext as EmployeePeriodSelectFilterViewModel ?? new EmployeePeriodSelectFilterViewModel();

            viewModel.Navigation = Navigation;
            viewModel.ViewSelection = viewSelection;
        }

        private void EmployeePeriodSelectFilterPage_OnAppearing(object sender, EventArgs e)
        {

        }
    }
}
