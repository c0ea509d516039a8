/*
 * A Xamarin.Forms page shows attendance items for a chosen financial period and set of business
 * units, and narrows its Syncfusion list as the user types in a search bar. The constructor gives
 * a view model the page's navigation and starts loading data. Each text change installs a filter
 * on the list's data source and refreshes it. The filter reads the search bar saved by the most
 * recent text change.
 */
using OBREREN.Mobile.ViewModels;
using Microsoft.AppCenter.Crashes;
using System;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;

namespace OBREREN.Mobile.Views
{
	[SuppressMessage("ReSharper", "RedundantExtendsListEntry")]
	[SuppressMessage("ReSharper", "RedundantNameQualifier")]
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class EmployeePeriodAttendancePage : ContentPage
    {
		/// <summary>
		/// Set on each text change so that FilterRecords, which the data source calls for each
		/// item, can read the current query. It is null until the user first types.
		/// </summary>
		private SearchBar searchBar = null;
		public EmployeePeriodAttendancePage(welleDex.Shared.Model.FinancialPeriodObject selectedPeriod, System.Collections.ObjectModel.ObservableCollection<welleDex.Shared.Model.BusinessUnitObject> selectedBusinessUnits)
        {
            InitializeComponent();
            // Reuses the view model from the XAML binding context if it is of this type, otherwise
            // creates a new one.
            var viewModel = BindingContext as EmployeePeriodAttendanceViewModel ??
                            new EmployeePeriodAttendanceViewModel();
            viewModel.Navigation = Navigation;

            // The view model starts in the no-records state before LoadData runs.
            viewModel.IsRecordsAvailable = false;
            viewModel.IsNoRecordsAvailable = true;

            viewModel.LoadData(selectedPeriod, selectedBusinessUnits);
        }

		private void EmployeePeriodAttendancePage_OnAppearing(object sender, EventArgs e)
		{
			
		}

		private void FilterText_OnTextChanged(object sender, TextChangedEventArgs e)
		{
			searchBar = sender as SearchBar;

			// DataSource may be null before the list is set up, and filtering is skipped then.
			if (listView.DataSource != null)
			{
				listView.DataSource.Filter = FilterRecords;
				listView.DataSource.RefreshFilter();
			}
		}

		private bool FilterRecords(object obj)
		{
			// A null query lets every item through.
			if (searchBar?.Text == null)
				return true;
			else
			{
				try
				{
					var record = obj as welleDex.Shared.Model.EmployeeMonthlyAttendanceObject;

					// Case-insensitive substring match on either field. For example, the query
					// "sal" keeps an item whose business unit is "Sales". Items that are not
					// attendance records are hidden.
					if (record != null && (record.EmployeeNumberWithFullName.ToLower().Contains(searchBar.Text.ToLower())
                        || record.BusinessUnitName.ToLower().Contains(searchBar.Text.ToLower())))
						return true;
					else
						return false;
				}
				catch (Exception ex)
				{
					// Any exception, such as a null name field, is reported to App Center with
					// this function name, and the item is hidden.
					var properties = new Dictionary<string, string> { { "Function", "EmployeePeriodAttendancePage_FilterRecords" } };
					Crashes.TrackError(ex, properties);

					return false;
				}
			}
		}
	}
}
