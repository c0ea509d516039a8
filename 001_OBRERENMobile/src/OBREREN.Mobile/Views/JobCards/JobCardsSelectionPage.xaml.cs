/*
 * Builds a job card selection page that takes its view model, gives it the page's navigation and
 * loads its data in the constructor.
 */
using System;
using OBREREN.Mobile.ViewModels.JobCards;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace OBREREN.Mobile.Views.JobCards
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JobCardsSelectionPage : ContentPage
    {
        public JobCardsSelectionPage()
        {
            InitializeComponent();
            // Uses the view model that the XAML set as BindingContext; if there is none, a new one
            // is made here and is not assigned to BindingContext.
            var viewModel = BindingContext as JobCardsSelectionViewModel ?? new JobCardsSelectionViewModel();
            viewModel.Navigation = Navigation;
            viewModel.RefreshData();
        }

        void JobCardsSelectionPage_OnAppearing(object sender, EventArgs e)
        {
        }
    }
}
