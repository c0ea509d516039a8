/*
 * Builds a page for the employees assigned to a job card, passing the given list to the view model
 * created by its XAML.
 */
using OBREREN.Mobile.ViewModels.JobCards;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using welleDex.Shared.Model;

namespace OBREREN.Mobile.Views.JobCards
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JobCardsDetailsAssignedEmployeesPage : ContentPage
    {
        public JobCardsDetailsAssignedEmployeesPage(List<JobCardsEmployeeObject> employees)
        {
            InitializeComponent();

            // InitializeComponent must run first so the XAML-set binding context exists; otherwise
            // a local view model is created.
            JobCardsDetailsAssignedEmployeesViewModel viewModel = BindingContext as JobCardsDetailsAssignedEmployeesViewModel ?? new JobCardsDetailsAssignedEmployeesViewModel();

            viewModel.Navigation = Navigation;

            // A null list skips LoadData and leaves the view model empty.
            if (employees != null)
            {
                viewModel.LoadData(employees);
            }
        }
    }
}
