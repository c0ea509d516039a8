using OBREREN.Mobile.ViewModels;
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using welleDex.Shared.Model;

namespace OBREREN.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClockingDashboardPage : ContentPage
    {
        public ClockingDashboardPage(DateTime selectedDate, ObservableCollection<BusinessUnitObject> filteredBusinessUnits)
        {
            // InitializeComponent must run first so that any BindingContext declared in the XAML
            // exists before the cast below reads it.
            InitializeComponent();
            // Reuses the view model set in the XAML when it has this type; otherwise a fresh one
            // is created.
            var viewModel = BindingContext as ClockingDashboardViewModel ?? new ClockingDashboardViewModel();

            // Navigation is handed over before LoadData runs.
            viewModel.Navigation = Navigation;
            viewModel.LoadData(selectedDate, filteredBusinessUnits);
        }
    }
}
