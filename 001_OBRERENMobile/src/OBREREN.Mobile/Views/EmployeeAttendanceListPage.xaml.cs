/*
 * Shows attendance records in a Xamarin.Forms list page whose view model either loads the records
 * from a query or takes a passed collection sorted by descending EmployeeNumberWithFullName.
 * Typing in the search bar applies a case-insensitive filter across four text fields of each
 * record, and any filtering exception is reported to App Center.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using OBREREN.Mobile.ViewModels;
using welleDex.Shared.DataService;
using welleDex.Shared.Model;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace OBREREN.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmployeeAttendanceListPage : ContentPage
    {
        /// <summary>
        /// Set by the text-changed handler so FilterRecords can read the current search text; stays
        /// null until the first change.
        /// </summary>
        private SearchBar searchBar;
        public EmployeeAttendanceListPage(ObservableCollection<AttendanceRecordObject> attendanceRecords, string viewTitle, bool loadQuery = false, ViewQuerySelectionObject query = null)
        {
            InitializeComponent();

            // Uses the view model already bound from XAML if there is one; otherwise a new one is
            // created here.
            var vm = BindingContext as EmployeeAttendanceListViewModel ?? new EmployeeAttendanceListViewModel();
            vm.Navigation = Navigation;
            vm.IsRecordsAvailable = false;
            vm.IsNoRecordsAvailable = true;
            // When loading by query, attendanceRecords is ignored and the method returns before
            // sorting it.
            if (loadQuery)
            {
                vm.ViewTitle = viewTitle;
                vm.LoadData(query);
                return;
            }
            vm.AttendanceList = new ObservableCollection<AttendanceRecordObject>(attendanceRecords.OrderByDescending(e => e.EmployeeNumberWithFullName));
            vm.ViewTitle = viewTitle;
        }

        void FilterText_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            searchBar = sender as SearchBar;

            if (listView.DataSource != null)
            {
                listView.DataSource.Filter = FilterRecords;
                // Re-runs FilterRecords over every item after each keystroke.
                listView.DataSource.RefreshFilter();
            }
        }

        private bool FilterRecords(object obj)
        {
            // No text shows every record; an empty string also keeps every record, since
            // Contains("") is true.
            if (searchBar?.Text == null)
            {
                return true;
            }

            try
            {
                var data = obj as AttendanceRecordObject;

                if (data != null)
                {
                    // Any one field matching is enough, e.g. "sick" keeps a record whose LeaveType
                    // is "Sick Leave".
                    if (data.EmployeeNumberWithFullName.ToLower().Contains(searchBar.Text.ToLower()) ||
                        data.AttendanceType.ToLower().Contains(searchBar.Text.ToLower()) ||
                        data.LeaveType.ToLower().Contains(searchBar.Text.ToLower()) ||
                        data.BusinessUnitName.ToLower().Contains(searchBar.Text.ToLower()))
                    {
                        return true;
                    }
                }

                return false;
            }
            catch (Exception ex)
            {
                // A failure, such as a null field, is logged under this tag and the record is
                // hidden.
                var attributes = new System.Collections.Generic.Dictionary<string, string>
                {
                    { "Function", "EmployeeAttendanceListPage_FilterRecords" }
                };
                Crashes.TrackError(ex, attributes);
                return false;
            }
        }
    }
}
