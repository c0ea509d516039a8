/*
 * Shows an attendance dashboard page whose view model gets the page's navigation and then loads
 * data for the chosen date and business units.
 */
using System;
using System.Collections.ObjectModel;
using OBREREN.Mobile.ViewModels;
using welleDex.Shared.Model;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace OBREREN.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmployeeAttendanceDashboard : ContentPage
    {
        public EmployeeAttendanceDashboard(DateTime selectedDate, ObservableCollection<BusinessUnitObject> filteredBusinessUnits)
        {
            // Runs before the BindingContext is read, so any view model the markup declares
            // already exists.
            InitializeComponent();

            // Reuses the BindingContext when it is this view model type, otherwise creates a new
            // one.
            var viewModel = (BindingContext as EmployeeAttendanceDashboardViewModel) ?? new EmployeeAttendanceDashboardViewModel();
            viewModel.Navigation = Navigation;
            viewModel.LoadData(selectedDate, filteredBusinessUnits);
        }
    }
}
