/*
 * Hides the loading dialog shortly after the page appears, then broadcasts a LOAD_ALERTS message.
 */
using System;
using OBREREN.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Threading.Tasks;
using System.Threading;
using Acr.UserDialogs;

namespace OBREREN.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DashboardSelectPage : ContentPage
    {
        public DashboardSelectPage()
        {
            InitializeComponent();

            // Reuses a view model from the XAML binding context when present, otherwise creates
            // one, and hands it this page's navigation.
            DashboardSelectionViewModel viewModel = BindingContext as DashboardSelectionViewModel ?? new DashboardSelectionViewModel();
            viewModel.Navigation = Navigation;
        }

        void DashboardSelectPage_OnAppearing(object sender, EventArgs e)
        {
            new Thread(new ThreadStart(() =>
            {
                // Waiting on a separate thread keeps the 400 ms pause from blocking appearance;
                // the hide is marshalled to the main thread for UI access.
                Task.Delay(400).Wait();

                Device.BeginInvokeOnMainThread(() => UserDialogs.Instance.HideLoading());

                MessagingCenter.Send<DashboardSelectPage>(this, "LOAD_ALERTS");
            })).Start();
        }
    }
}
