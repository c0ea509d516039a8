/*
 * Page showing employee activity statuses: it takes an existing or new view model, hands it the
 * page's navigation and loads the supplied list.
 */
using Xamarin.Forms;
using OBREREN.Mobile.ViewModels.JobCards;
using System.Collections.Generic;
using welleDex.Shared.Model;

namespace OBREREN.Mobile.Views.JobCards
{
    public partial class JobCardsDetailsActivitiesStatusPage : ContentPage
    {
        public JobCardsDetailsActivitiesStatusPage(List<EmployeeActivityStatus> activities)
        {
            InitializeComponent();

            // This runs after InitializeComponent, so a view model declared in the XAML is reused.
            var viewModel = BindingContext as JobCardsDetailsActivitiesStatusViewModel ?? new JobCardsDetailsActivitiesStatusViewModel();
            viewModel.Navigation = Navigation;
            // A null list skips loading.
            if (activities != null)
            {
                viewModel.LoadData(activities);
            }
        }
    }
}
