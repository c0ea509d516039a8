/*
 * A page that hands a financial period and business units to its view model, which starts in a
 * no-records state and then loads data.
 */
using System;
using System.Collections.ObjectModel;
using OBREREN.Mobile.ViewModels;
using welleDex.Shared.Model;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace OBREREN.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmployeePeriodAttendanceTotalsPage : ContentPage
    {
        public EmployeePeriodAttendanceTotalsPage (
            FinancialPeriodObject selectedPeriod,
            ObservableCollection<BusinessUnitObject> selectedBusinessUnits)
        {
            InitializeComponent ();

            // Uses the view model already set as BindingContext, or a new one when none of this
            // type is set.
            EmployeePeriodAttendanceTotalsViewModel viewModel = BindingContext as EmployeePeriodAttendanceTotalsViewModel ?? new EmployeePeriodAttendanceTotalsViewModel();
            viewModel.Navigation = Navigation;
            // The flags show no records until LoadData runs.
            viewModel.IsRecordsAvailable = false;
            viewModel.IsNoRecordsAvailable = true;
            viewModel.LoadData(selectedPeriod, selectedBusinessUnits);
        }

        void EmployeePeriodAttendanceTotalsPage_OnAppearing(object sender, EventArgs e)
        {
        }
    }
}
