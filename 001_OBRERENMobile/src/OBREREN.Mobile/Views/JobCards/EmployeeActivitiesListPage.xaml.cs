/*
 * Shows employee activity records in a list and narrows them as the user types in a search bar.
 * The constructor hands navigation to the view model and loads data for the given query. Each text
 * change stores the search bar and reapplies FilterRecords, which matches the text
 * case-insensitively against four fields of each record.
 */
using welleDex.Shared.DataService;
using welleDex.Shared.Model;
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace OBREREN.Mobile.Views.JobCards
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class EmployeeActivitiesListPage : ContentPage
	{
        SearchBar searchBar;
        public EmployeeActivitiesListPage(ViewQuerySelectionObject query)
		{
			InitializeComponent ();

			// Uses the view model bound in XAML when one exists; otherwise a new instance is
			// created here.
			var vm = BindingContext as ViewModels.JobCards.EmployeeActivitiesListViewModel ?? new ViewModels.JobCards.EmployeeActivitiesListViewModel();
			vm.Navigation = Navigation;
            // A null query loads nothing.
            if (query != null)
                vm.LoadData(query);
        }

        private void FilterText_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // Kept in a field because the data source later calls FilterRecords with only the
            // item.
            searchBar = sender as SearchBar;
            if (listView.DataSource != null)
            {
                // Resetting the predicate and refreshing re-evaluates every item against the
                // current text; before a data source exists, typing has no effect.
                listView.DataSource.Filter = FilterRecords;
                listView.DataSource.RefreshFilter();
            }
        }
        private bool FilterRecords(object obj)
        {
            // With no text, every item passes.
            if (searchBar?.Text == null)
                return true;
            try
            {
                var item = obj as EmployeeActivityObject;

                // For example, typing "lab" matches an item whose business unit name is "Lab A".
                // Objects of any other type are hidden.
                if (item != null)
                    if (item.EmployeeNumberWithFullName.ToLower().Contains(searchBar.Text.ToLower()) ||
                        item.ActivityNameWithDifficulty.ToLower().Contains(searchBar.Text.ToLower()) ||
                        item.JobCardNumberText.ToLower().Contains(searchBar.Text.ToLower()) ||
                        item.BusinessUnitName.ToLower().Contains(searchBar.Text.ToLower())
                        )
                        return true;
                return false;
            }
            catch (Exception ex)
            {
                // Any exception, such as one of the four fields being null, is reported with this
                // tag and hides the item.
                var properties = new Dictionary<string, string>
                            {
                                { "Function", "EmployeeAttendanceListPage_FilterRecords"}
                            };
                Crashes.TrackError(ex, properties);
                return false;
            }
        }
    }
}
