/*
 * Sets up a page for one employee's clocking history by handing the employee, title and navigation
 * to a view model, then asking it to load data.
 */
using OBREREN.Mobile.ViewModels;

using welleDex.Shared.Model;

using Syncfusion.ListView.XForms;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace OBREREN.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmployeeClockingHistoryPage : ContentPage
    {
        public EmployeeClockingHistoryPage(EmployeeObject employee, string viewTitle)
        {
            this.InitializeComponent();

            // Uses the binding context's view model when it has this type; otherwise a new one is
            // made.
            var vm = this.BindingContext as EmployeeClockingHistoryViewModel ?? new EmployeeClockingHistoryViewModel();
            vm.Navigation = this.Navigation;
            vm.ViewTitle = viewTitle;
            vm.Employee = employee;
            // Runs only after the employee, title and navigation have been assigned.
            vm.LoadData();
        }
    }
}
