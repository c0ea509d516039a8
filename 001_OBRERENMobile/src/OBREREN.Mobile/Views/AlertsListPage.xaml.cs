/*
 * Shows a list of ticket records and filters it as the user types in a search bar. The constructor
 * hands the records to the view model. Each text change stores the search bar and sets
 * FilterRecords as the list's filter predicate, which reads that stored search bar's text for
 * every item.
 */
using OBREREN.Mobile.Utility;
using OBREREN.Mobile.ViewModels;
using welleDex.Shared.Model;
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.ListView.XForms;

namespace OBREREN.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AlertsListPage : ContentPage
    {
        /// <summary>
        /// Set on each text change and read by FilterRecords; while null, every record passes the
        /// filter.
        /// </summary>
        SearchBar searchBar;

        public AlertsListPage(ObservableCollection<TicketObject> records)
        {
            InitializeComponent ();

            // Uses the view model from the binding context if present, otherwise a new one.
            AlertsListViewModel model = (BindingContext as AlertsListViewModel) ?? new AlertsListViewModel();
            model.Navigation = this.Navigation;
            model.IsRecordsAvailable = false;
            model.IsNoRecordsAvailable = true;
            model.LoadData(records);                   
        }

        void FilterText_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            searchBar = (sender as SearchBar);

            if (listView.DataSource != null)
            {
                // Reassigning and refreshing makes the list re-run FilterRecords on every item
                // with the current text.
                listView.DataSource.Filter = FilterRecords;
                listView.DataSource.RefreshFilter();
            }
        }

        private bool FilterRecords(object obj)
        {
            if (searchBar?.Text == null)
            {
                return true;
            }

            try
            {
                var record = obj as TicketObject;
              
                if (record != null)
                {
                    // Matching is on lowercased text, so searching "Open" matches a status of
                    // "OPEN".
                    if (record.EmployeeNumberWithFullName.ToLower().Contains(searchBar.Text.ToLower()) ||
                        record.TicketNumber.ToString().Contains(searchBar.Text.ToLower()) ||
                         record.TicketStatus.ToLower().Contains(searchBar.Text.ToLower()) ||
                        record.BusinessUnitName.ToLower().Contains(searchBar.Text.ToLower())                                               
                        )
                        return true;
                }

                // Items that are not TicketObject, or match no field, are hidden.
                return false;

            }
            catch (Exception ex)
            {
                // Any exception is reported with the function name, and the item is hidden instead
                // of stopping the filter.
                var properties = new Dictionary<string, string>
                                { { "Function", "AlertsListPage_FilterRecords" } };
                Crashes.TrackError(ex, properties);

                return false;
            }
        }
    }
}
