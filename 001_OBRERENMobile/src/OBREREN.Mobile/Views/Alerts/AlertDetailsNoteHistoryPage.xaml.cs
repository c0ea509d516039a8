/*
 * A page that shows a ticket's note history, handing the given notes and the page's navigation to
 * its view model.
 */
using welleDex.Shared.Model;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace OBREREN.Mobile.Views.Alerts
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AlertDetailsNoteHistoryPage : ContentPage
    {
        public AlertDetailsNoteHistoryPage(List<TicketNoteObject> notes)
        {
            InitializeComponent();

            // Reuses the view model that InitializeComponent may have set as the binding context.
            var vm = BindingContext as OBREREN.Mobile.ViewModels.Alerts.AlertDetailsNoteHistoryViewModel;
            if (vm == null) vm = new OBREREN.Mobile.ViewModels.Alerts.AlertDetailsNoteHistoryViewModel();

            // Lets the view model navigate from this page.
            vm.Navigation = Navigation;

            // Leaves the view model unloaded when notes is null.
            if (notes != null)
            {            
                vm.LoadData(notes);
            }
        }
    }
}
