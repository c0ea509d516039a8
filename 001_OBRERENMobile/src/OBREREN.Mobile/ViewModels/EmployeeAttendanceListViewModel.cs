/*
 * Loads attendance records for a query into a bindable list and opens the clocking history of
 * whichever record the user selects. A caller invokes LoadData, which starts RefreshData without
 * waiting for it. RefreshData fetches records from the attendance data service and assigns a new
 * collection to AttendanceList. The AttendanceList setter then sets the two availability flags,
 * which are always opposite. When a non-null SelectedAttendance is set, DisplayEmployeeInformation
 * pushes a clocking records page through Navigation and then clears the selection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Acr.UserDialogs;
using Microsoft.AppCenter.Crashes;
using welleDex.Shared.Common;
using welleDex.Shared.DataService;
using welleDex.Shared.Interfaces;
using welleDex.Shared.Model;
using OBREREN.Mobile.Views;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Syncfusion.DataSource.Extensions;
using Xamarin.Forms;

namespace OBREREN.Mobile.ViewModels
{
    public class EmployeeAttendanceListViewModel : ViewModelBase
    {
        /// <summary>
        /// Assigned by the owner of this view model and used to push pages, so it must be set
        /// before any record is selected or that push throws.
        /// </summary>
        public INavigation Navigation;
        private readonly IAttendanceRecordsDataService _attendanceDataService;

        private string _viewTitle;
        private ObservableCollection<AttendanceRecordObject> _attendanceList;
        private AttendanceRecordObject _selectedAttendance;

        private bool _isRecordsAvailable;
        private bool _isNoRecordsAvailable;

        public string ViewTitle
        {
            get => _viewTitle;
            set
            {
                if (_viewTitle == value)
                    return;

                _viewTitle = value;
                RaisePropertyChanged(() => ViewTitle);
            }
        }

        /// <summary>
        /// The flags are derived only when a new collection is assigned: a list with 3 items gives
        /// IsRecordsAvailable true and IsNoRecordsAvailable false, while an empty or null list
        /// gives false and true. Adding to or clearing the same collection later does not update
        /// them.
        /// </summary>
        public ObservableCollection<AttendanceRecordObject> AttendanceList
        {
            get => _attendanceList;
            set
            {
                if (_attendanceList == value)
                    return;

                _attendanceList = value;
                RaisePropertyChanged(() => AttendanceList);

                if(_attendanceList != null)
                {
                    if(_attendanceList.Count > 0)
                    {
                        IsRecordsAvailable = true;
                        IsNoRecordsAvailable = false;
                    }
                    else
                    {
                        IsRecordsAvailable = false;
                        IsNoRecordsAvailable = true;
                    }
                }
                else
                {
                    IsRecordsAvailable = false;
                    IsNoRecordsAvailable = true;
                }
            }
        }

        public AttendanceRecordObject SelectedAttendance
        {
            get => _selectedAttendance;
            set
            {
                if (_selectedAttendance == value)
                    return;

                _selectedAttendance = value;
                RaisePropertyChanged(() => SelectedAttendance);

                // Only a non-null selection navigates, so the reset to null done after navigation
                // raises the change notification but opens nothing.
                if (_selectedAttendance != null)
                {
                    DisplayEmployeeInformation(_selectedAttendance);
                }
            }
        }

        public bool IsRecordsAvailable
        {
            get => _isRecordsAvailable;
            set
            {
                if (_isRecordsAvailable == value)
                    return;

                _isRecordsAvailable = value;
                RaisePropertyChanged(() => IsRecordsAvailable);
            }
        }

        public bool IsNoRecordsAvailable
        {
            get => _isNoRecordsAvailable;
            set
            {
                if (_isNoRecordsAvailable == value)
                    return;

                _isNoRecordsAvailable = value;
                RaisePropertyChanged(() => IsNoRecordsAvailable);
            }
        }

        /// <summary>
        /// Runs as async void from the property setter, so the setter returns at the first await.
        /// Setting SelectedAttendance back to null afterwards re-enters the setter and lets the
        /// same row be selected again.
        /// </summary>
        private async void DisplayEmployeeInformation(AttendanceRecordObject selected)
        {
            var clockingHistory = selected.ClockingRecordsCollection;

            await Navigation.PushAsync(new ClockingRecordsListPage(clockingHistory,"Clocking Records"));

            SelectedAttendance = null;
        }

        /// <summary>
        /// Because this is async void, LoadData returns before any data arrives, and any exception
        /// must be handled here rather than by the caller.
        /// </summary>
        private async void RefreshData(ViewQuerySelectionObject query)
        {
            try
            {
                UserDialogs.Instance.ShowLoading("Loading records...");
                AttendanceList.Clear();

                var list = await _attendanceDataService.GetAllRecords(query, false);

                // Assigning a new collection instead of adding items sends it through the setter,
                // so the flags are recomputed.
                AttendanceList = new ObservableCollection<AttendanceRecordObject>(list);

                UserDialogs.Instance.HideLoading();

            }
            catch (Exception ex)
            {
                // On failure the error is reported to App Center tagged with this function's name,
                // the loading overlay is hidden, and an alert is shown. The list stays cleared.
                var attributes = new Dictionary<string, string> { { "Function", "RefreshData" } };
                Crashes.TrackError(ex, attributes);

                UserDialogs.Instance.HideLoading();
                UserDialogs.Instance.Alert("There was an error loading the records!", "Load Error");
            }
        }

        /// <summary>
        /// The data service is created directly here. Assigning the empty list through the setter
        /// produces the same false/true flags that were just set, so it raises no further flag
        /// notifications.
        /// </summary>
        public EmployeeAttendanceListViewModel()
        {
            _attendanceDataService = new AttendanceRecordsDataService();
            IsRecordsAvailable = false;
            IsNoRecordsAvailable = true;

            AttendanceList = new ObservableCollection<AttendanceRecordObject>();
        }

        /// <summary>
        /// Public entry point, and it does not wait for the load to finish.
        /// </summary>
        public void LoadData(ViewQuerySelectionObject querySelection)
        {
            RefreshData(querySelection);
        }
    }
}
