/*
 * Sets up the activity selection page: takes its view model from the binding context or makes one,
 * hands it navigation, then loads data.
 */
using OBREREN.Mobile.ViewModels.JobCards;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;

namespace OBREREN.Mobile.Views.JobCards
{
    public partial class EmployeeActivitiesSelectionPage : ContentPage
    {
        public EmployeeActivitiesSelectionPage()
        {
            InitializeComponent();
            
            // Must follow InitializeComponent, which applies any binding context declared in the
            // XAML.
            var vm = BindingContext as EmployeeActivitiesSelectionViewModel ?? new EmployeeActivitiesSelectionViewModel();
            vm.Navigation = Navigation;
            vm.RefreshData();
        }
    }
}
