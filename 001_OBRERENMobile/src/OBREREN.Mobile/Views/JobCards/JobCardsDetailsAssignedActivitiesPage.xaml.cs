/*
 * Shows a job card's assigned activities by passing the page's navigation and the given activity
 * list to its view model.
 */
using OBREREN.Mobile.ViewModels.JobCards;
using welleDex.Shared.Model;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace OBREREN.Mobile.Views.JobCards {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JobCardsDetailsAssignedActivitiesPage : ContentPage {
        public JobCardsDetailsAssignedActivitiesPage(List<JobCardsActivityObject> activities) {
            InitializeComponent();

            // Uses the view model the XAML set as BindingContext, or creates a new one if it is
            // missing.
            var vm = BindingContext as JobCardsDetailsAssignedActivitiesViewModel ?? new JobCardsDetailsAssignedActivitiesViewModel();
            vm.Navigation = Navigation;

            // A null list skips loading and leaves the view model without activities.
            if (activities != null) {
                vm.LoadData(activities);
            }
        }
    }
}
