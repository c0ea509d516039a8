/*
 * Shows a list of employees sorted by their combined number-and-name text and narrows it as the
 * user types. The constructor fills the view model. Each text change stores the search bar and
 * reapplies FilterRecords, which keeps only records matching the text, ignoring case.
 */
using System;
using welleDex.Shared.Model;
using OBREREN.Mobile.ViewModels;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace OBREREN.Mobile.Views 
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClockingEmployeeListPage : ContentPage
    {
        SearchBar searchBar;
        public ClockingEmployeeListPage(ObservableCollection<EmployeeObject> employees, string viewTitle)
        {
            InitializeComponent();

            // Reuses a view model supplied by the XAML binding context, otherwise creates one.
            var viewModel = (BindingContext as ClockingEmployeeListViewModel) ?? new ClockingEmployeeListViewModel();
            viewModel.Navigation = Navigation;
            viewModel.EmployeeList = new ObservableCollection<EmployeeObject>(employees.OrderBy(e => e.EmployeeNumberWithFullName));
            viewModel.ViewTitle = viewTitle;
        }

        private void FilterText_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // Kept in a field because FilterRecords receives only the record.
            this.searchBar = sender as SearchBar;
            if (listView.DataSource != null)
            {
                // Re-evaluates every record against the current text, and does nothing while the
                // list has no data source.
                listView.DataSource.Filter = FilterRecords;
                listView.DataSource.RefreshFilter();
            }
        }

        private bool FilterRecords(object obj)
        {
            // No search bar yet, or null text, shows all records.
            if (searchBar?.Text == null)
            {
                return true;
            }

            var model = obj as EmployeeObject;
            if (model != null)
            {
                // Substring match ignoring case, so "ann" matches "12 Anna Smith". Objects that
                // aren't EmployeeObject are hidden.
                if (model.EmployeeNumberWithFullName.ToLower().Contains(searchBar.Text.ToLower()) ||
                    model.BusinessUnitName.ToLower().Contains(searchBar.Text.ToLower()))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
