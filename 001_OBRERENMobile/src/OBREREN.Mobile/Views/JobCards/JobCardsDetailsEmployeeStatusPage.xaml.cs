/*
 * Shows a page for a list of employee activity statuses, passing that list and the page's
 * navigation to its view model.
 */
using welleDex.Shared.Model;
using OBREREN.Mobile.ViewModels.JobCards;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace OBREREN.Mobile.Views.JobCards
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JobCardsDetailsEmployeeStatusPage : ContentPage
    {
        public JobCardsDetailsEmployeeStatusPage(List<EmployeeActivityStatus> employeeActivities)
        {
            // This must run first, so that any binding context set in the XAML exists before the
            // next line reads it.
            InitializeComponent();
            // A new view model is made only when the binding context is missing or of another
            // type.
            var vm = BindingContext as JobCardsDetailsEmployeeStatusViewModel ?? new JobCardsDetailsEmployeeStatusViewModel();
            vm.Navigation = Navigation;
            // A null list skips loading and leaves the view model's data unchanged.
            if (employeeActivities != null)
            {
                vm.LoadData(employeeActivities);
            }
        }
    }
}
