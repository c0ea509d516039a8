/*
 * Builds the dashboard menu and sends a tapped entry to its page. The constructor calls InitLists,
 * which reads the user's view permissions once from UserAccess.Instance and fills
 * ViewSelectionList with seven entries, each carrying a Route key and an ItemEnabled flag.
 * Selecting an entry sets ViewListSelectedItem, whose setter calls OpenSelectedDashboard. That
 * method resets the selection, ignores disabled entries and maps Route to the page it pushes
 * through Navigation, which the host page must set first. CanShowList lets a view decide whether
 * to show the list at all.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using GalaSoft.MvvmLight;
using Parse;
using Xamarin.Forms;
using welleDex.Shared.Common;
using OBREREN.Mobile.Views;
using OBREREN.Mobile.Views.JobCards;

namespace OBREREN.Mobile.ViewModels
{
    /// <summary>
    /// One menu entry. Title and Description are display text, Image names the icon file, Route is
    /// the key matched in OpenSelectedDashboard, and ItemEnabled holds the permission result for
    /// the entry.
    /// </summary>
    public class ViewListSelectionObject
	{
        public string Title { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// Set per entry in InitLists, but not in list order: the totals entry is third yet has 7.
        /// Nothing in this class sorts by it.
        /// </summary>
        public int Idx { get; set; }

        public bool ItemEnabled { get; set; }

        public string Route { get; set; }

        public string Image { get; set; }
    }

	public class DashboardSelectionViewModel : ViewModelBase
	{
        public INavigation Navigation;

        private ObservableCollection<ViewListSelectionObject> _viewSelectionList;
        public ObservableCollection<ViewListSelectionObject> ViewSelectionList
        {
            get
            {
                return _viewSelectionList;
            }
            set
            {
                if (_viewSelectionList != value)
                {
                    _viewSelectionList = value;
                    RaisePropertyChanged(() => ViewSelectionList);
                }
            }
        }

        private ViewListSelectionObject _viewListSelectedItem;
        public ViewListSelectionObject ViewListSelectedItem
        {
            get
            {
                return _viewListSelectedItem;
            }
            set
            {
                if (_viewListSelectedItem != value)
                {
                    _viewListSelectedItem = value;
                    RaisePropertyChanged(() => ViewListSelectedItem);

                    // OpenSelectedDashboard sets this property back to null, which re-enters the
                    // setter. The null check stops that from starting another navigation.
                    if (_viewListSelectedItem != null)
                    {
                        OpenSelectedDashboard(_viewListSelectedItem);
                    }
                }
            }
        }

        /// <summary>
        /// True in the designer so the list can be previewed without a login. Otherwise it is true
        /// only when Parse reports a signed-in user. It raises no change notification of its own.
        /// </summary>
        public bool CanShowList
        {
            get
            {
                if (IsInDesignMode)
                {
                    return true;
                }
                else if (ParseUser.CurrentUser != null)
                {
                    return true;
                }
                return false;
            }
        }


        async void OpenSelectedDashboard(ViewListSelectionObject selectedItem)
        {
            // Disabled entries stay visible but do nothing when tapped; only the selection is
            // cleared.
            if (selectedItem.ItemEnabled == false)
            {
                ViewListSelectedItem = null;
                return;
            }

            // Cleared before the await, so the highlight goes away while the page is pushed and a
            // later tap on the same entry counts as a change.
            ViewListSelectedItem = null;

            // Route strings must match the values set in InitLists exactly. An unmatched route
            // falls through the switch and nothing opens. The date filter page serves both the
            // attendance and clocking dashboards, and the period filter page serves attendance and
            // attendance totals, each route passing its own string argument.
            switch (selectedItem.Route)
            {
                case "AttendanceTotalsPeriod":
                    await Navigation.PushAsync(new EmployeePeriodSelectFilterPage("EmployeePeriodAttendanceTotalsPage"));
                    break;
                case "AttendanceDashboard":
                    await Navigation.PushAsync(new EmployeeDateSelectFilterPage("EmployeeAttendanceDashboard"));
                    break;
                case "ClockingDashboard":
                    await Navigation.PushAsync(new EmployeeDateSelectFilterPage("ClockingDashboardPage"));
                    break;
                case "AttendancePeriod":
                    await Navigation.PushAsync(new EmployeePeriodSelectFilterPage("EmployeePeriodAttendancePage"));
                    break;
                case "DeviceDashboard":
                    await Navigation.PushAsync(new DeviceDashboardPage());
                    break;
                case "JobCards":
                    await Navigation.PushAsync(new JobCardsSelectionPage());
                    break;
                case "EmployeeActivities":
                    await Navigation.PushAsync(new EmployeeActivitiesSelectionPage());
                    break;

            }
        }

        public DashboardSelectionViewModel ()
        {
            // Gives the property a non-null value before InitLists replaces it with the filled
            // collection.
            ViewSelectionList = new ObservableCollection<ViewListSelectionObject>();

            InitLists();
        }

        void InitLists()
        {
            // Permissions are read once here, so a change in access after construction shows only
            // in a new instance.
            var showEmployeeDashboard = UserAccess.Instance.CanOpenView(PermissionsModule.EmployeeDashboard);
            var showClockingDashboard = UserAccess.Instance.CanOpenView(PermissionsModule.ClockingDashboard);
            var showDeviceInfo = UserAccess.Instance.CanOpenView(PermissionsModule.DeviceRecords);
            var showJobCards = UserAccess.Instance.CanOpenView(PermissionsModule.JobCardsList);
            var showEmployeeActivities = UserAccess.Instance.CanOpenView(PermissionsModule.EmployeeActivitiesList);

            // All three attendance entries depend on the EmployeeDashboard permission, while every
            // other entry has its own module.
            ViewSelectionList = new ObservableCollection<ViewListSelectionObject>
            {
                new ViewListSelectionObject
                {
                    Title = "Employee Attendance Dashboard",
                    Description = "View employees attendance for day summary",
                    Image = "dashboard.png",
                    Idx = 1,
                    Route = "AttendanceDashboard",
                    ItemEnabled = showEmployeeDashboard
                },
                new ViewListSelectionObject
                {
                    Title = "Employee Attendance for Period",
                    Description = "View employees attendance for period",
                    Image = "attendance.png",
                    Idx = 2,
                    Route = "AttendancePeriod",
                    ItemEnabled = showEmployeeDashboard
                },
                new ViewListSelectionObject
                {
                    Title = "Employee Attendance Totals",
                    Description = "View employees attendance totals and averages for period",
                    Image = "attendance.png",
                    Idx = 7,
                    Route = "AttendanceTotalsPeriod",
                    ItemEnabled = showEmployeeDashboard
                },
                new ViewListSelectionObject
                {
                    Title = "Employee Clocking Dashboard",
                    Description = "View employees clocking for day summary",
                    Image = "clocking.png",
                    Idx = 3,
                    Route = "ClockingDashboard",
                    ItemEnabled = showClockingDashboard
                },
                new ViewListSelectionObject
                {
                    Title = "Job Cards List",
                    Description = "View job cards details",
                    Image = "jobcards.png",
                    Idx = 4,
                    Route = "JobCards",
                    ItemEnabled = showJobCards
                },
                new ViewListSelectionObject
                {
                    Title = "Employee Activities",
                    Description = "View employee activities",
                    Image = "employeeactivities.png",
                    Idx = 5,
                    Route = "EmployeeActivities",
                    ItemEnabled = showEmployeeActivities
                },
                new ViewListSelectionObject
                {
                    Title = "Scanner Information",
                    Description = "View scanner device information",
                    Image = "device.png",
                    Idx = 6,
                    Route = "DeviceDashboard",
                    ItemEnabled = showDeviceInfo
                },
            };
        }
    }
}
