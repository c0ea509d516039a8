/*
 * Shows clocking records newest-first and filters them live from a search bar. Each text change
 * stores the sending search bar, which FilterRecords reads, and re-runs the filter over the list
 * view's data source.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using OBREREN.Mobile.Controls;
using OBREREN.Mobile.ViewModels;
using welleDex.Shared.Model;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace OBREREN.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClockingRecordsListPage : ContentPage
    {
        /// <summary>
        /// Set by the text-change handler so FilterRecords, which only receives the item, can read
        /// the current query.
        /// </summary>
        private SearchBar searchBar;

        public ClockingRecordsListPage(ObservableCollection<ClockingRecordsObject> clockingRecords, string viewTitle)
        {
            InitializeComponent();

            Acr.UserDialogs.UserDialogs.Instance.ShowLoading("Loading...");

            var viewModel = BindingContext as ClockingRecordsListViewModel;
            if (viewModel == null)
            {
                viewModel = new ClockingRecordsListViewModel();
            }

            viewModel.Navigation = Navigation;
            viewModel.ViewTitle = viewTitle;
            // Orders the records by ScannedDateTime, latest first.
            viewModel.ClockingList = new ObservableCollection<ClockingRecordsObject>(clockingRecords.OrderByDescending(e => e.ScannedDateTime));
            Acr.UserDialogs.UserDialogs.Instance.HideLoading();
        }

        private void FilterText_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            searchBar = sender as SearchBar;
            if (listView.DataSource != null)
            {
                listView.DataSource.Filter = FilterRecords;
                // Assigning the predicate alone does not re-evaluate rows; RefreshFilter applies
                // it to the current data.
                listView.DataSource.RefreshFilter();
            }
        }

        private bool FilterRecords(object obj)
        {
            // Null text, as before any typing, keeps every row.
            if (searchBar?.Text == null)
            {
                return true;
            }

            // A null field makes ToLower throw, hiding that record even if a later field would
            // match.
            try
            {
                var item = obj as ClockingRecordsObject;
                if (item != null)
                {
                    // Case-insensitive substring match on three fields; an empty query keeps every
                    // row because Contains("") is true.
                    if (item.EmployeeNumberWithFullName.ToLower().Contains(searchBar.Text.ToLower()) ||
                        item.ScannedMode.ToLower().Contains(searchBar.Text.ToLower()) ||
                        item.BusinessUnitName.ToLower().Contains(searchBar.Text.ToLower()))
                    {
                        return true;
                    }
                }

                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
