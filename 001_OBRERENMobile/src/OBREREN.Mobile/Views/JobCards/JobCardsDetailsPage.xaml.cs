/*
 * Shows one job card: the constructor takes the view model from the XAML binding context, gives it
 * this page's navigation and loads the card, and each tapped cell asks that view model to open its
 * list.
 */
using System;
using OBREREN.Mobile.ViewModels.JobCards;
using welleDex.Shared.Model;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace OBREREN.Mobile.Views.JobCards
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JobCardsDetailsPage : ContentPage
    {
        readonly JobCardsDetailsViewModel viewModel;

        public JobCardsDetailsPage(JobCardsObject jobCard)
        {
            InitializeComponent();

            // InitializeComponent must run first, because the binding context comes from the XAML;
            // a new view model is made only if none was set there.
            viewModel = BindingContext as JobCardsDetailsViewModel ?? new JobCardsDetailsViewModel();

            viewModel.Navigation = Navigation;

            // A null card skips loading.
            if (jobCard != null)
            {
                viewModel.LoadData(jobCard);
            }
        }
        
        void ViewCellActualActivities_OnTapped(object sender, EventArgs e)
        {
            viewModel?.OpenActualActivities();
        }

        void ViewCellEmployeeActivities_OnTapped(object sender, EventArgs e)
        {
            viewModel?.OpenEmployeeActivities();
        }

        void ViewCellAssignedEmployees_OnTapped(object sender, EventArgs e)
        {
            viewModel?.OpenAssignedEmployees();
        }
        void ViewCellAssignedActivities_OnTapped(object sender, EventArgs e)
        {
            viewModel?.OpenAssignedActivities();
        }
    }
}
