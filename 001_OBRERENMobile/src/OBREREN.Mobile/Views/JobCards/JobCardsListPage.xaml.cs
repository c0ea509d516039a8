/*
 * Shows a list of job cards and filters it as the user types. The constructor passes the page's
 * navigation to the view model and loads data only when a query is given. Each search text change
 * stores the search bar and reapplies FilterRecords, which reads that bar's text for every row.
 */
using OBREREN.Mobile.ViewModels.JobCards;
using welleDex.Shared.DataService;
using welleDex.Shared.Model;
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace OBREREN.Mobile.Views.JobCards
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JobCardsListPage : ContentPage
    {
        /// <summary>
        /// Null until the first text change, so FilterRecords keeps every row until then.
        /// </summary>
        SearchBar searchBar;
        public JobCardsListPage(ViewQuerySelectionObject query)
        {
            InitializeComponent();
            JobCardsListViewModel viewModel = BindingContext as JobCardsListViewModel ?? new JobCardsListViewModel();
            viewModel.Navigation = Navigation;
            if (query != null)
            {
                viewModel.LoadData(query);
            }
        }

        void FilterText_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            searchBar = sender as SearchBar;
            if (listView.DataSource != null)
            {
                listView.DataSource.Filter = FilterRecords;
                listView.DataSource.RefreshFilter();
            }
        }

        bool FilterRecords(object obj)
        {
            // Empty text also keeps every row, since any string contains the empty string.
            if (searchBar?.Text == null)
                return true;
            try
            {
                JobCardsObject model = obj as JobCardsObject;
                if (model != null)
                {
                    // Case-insensitive substring match on number or unit name, so typing "12"
                    // keeps card 3120.
                    if (model.JobCardNumber.ToString().ToLower().Contains(searchBar.Text.ToLower()) || model.BusinessUnitName.ToLower().Contains(searchBar.Text.ToLower()))
                    {
                        return true;
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                Dictionary<string, string> eventProperties = new Dictionary<string, string>
                {
                    { "Function", "JobCardsListPage_FilterRecords" }
                };
                // The failure is reported and the row is hidden rather than the filter pass
                // stopping.
                Crashes.TrackError(ex, eventProperties);
                return false;
            }
        }
    }
}
