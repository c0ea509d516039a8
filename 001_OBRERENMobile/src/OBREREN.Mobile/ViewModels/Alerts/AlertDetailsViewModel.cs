/*
 * Presents the details of one alert ticket for binding, with read-only text properties taken from
 * DataObj or a fallback text, and commands that open action pages for that ticket. LoadData sets
 * the ticket and re-evaluates which commands are enabled. Most actions are gated by the user's
 * update or read permission on the ticket's business unit. When an action page's view model sends
 * "REFRESH", the handler pops that page and re-fetches the ticket so bound values show the saved
 * changes. Navigation must be assigned before any command runs or any refresh message arrives,
 * because every handler uses it.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using welleDex.Shared.Common;
using welleDex.Shared.DataService;
using welleDex.Shared.Interfaces;
using welleDex.Shared.Model;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using Microsoft.AppCenter.Crashes;
using Parse;
using Xamarin.Forms;
using Acr.UserDialogs;
using System.Collections.Generic;
using OBREREN.Mobile.Views;

namespace OBREREN.Mobile.ViewModels
{
    public class AlertDetailsViewModel : ViewModelBase
    {
        /// <summary>
        /// Assigned from outside after construction; it stays null until then, and every navigation
        /// and refresh handler dereferences it.
        /// </summary>
        public INavigation Navigation;

        /// <summary>
        /// Used only by ExecuteViewData to load the attendance record the ticket links to.
        /// </summary>
        private readonly IAttendanceRecordsDataService dataService;

        #region "ATTRIBUTES"

        private TicketObject _dataObj;

        /// <summary>
        /// The display properties below have no backing fields and read straight from DataObj, so
        /// the setter raises a change for each one. Assigning the same reference raises nothing.
        /// </summary>
        public TicketObject DataObj
        {
            get { return _dataObj; }
            set
            {
                if (_dataObj != value)
                {
                    _dataObj = value;
                    RaisePropertyChanged(() => DataObj);
                    RaisePropertyChanged(() => TicketDate);
                    RaisePropertyChanged(() => TicketStatus);
                    RaisePropertyChanged(() => IssueSeverity);
                    RaisePropertyChanged(() => IssueName);
                    RaisePropertyChanged(() => BusinessUnitName);
                    RaisePropertyChanged(() => EmployeeNumberWithFullName);
                    RaisePropertyChanged(() => AlertDescription);
                    // Notes
                    RaisePropertyChanged(() => LastNote);
                    RaisePropertyChanged(() => LastNoteDate);
                    RaisePropertyChanged(() => LinkedRecordDate);
                    RaisePropertyChanged(() => LastNoteUser);
                }
            }
        }

        #endregion

        /// <summary>
        /// Each display property returns a fixed fallback while DataObj is null, so bindings never
        /// dereference a null ticket.
        /// </summary>
        public string TicketDate
        { get { return DataObj == null ? "unknown" : DataObj.TicketDateText; } }

        public string TicketStatus
        { get { return DataObj == null ? "unknown" : DataObj.TicketStatus; } }

        public string IssueSeverity
        { get { return DataObj == null ? "unknown" : DataObj.IssueSeverity; } }

        public string IssueName
        { get { return DataObj == null ? "unknown" : DataObj.IssueName; } }

        public string BusinessUnitName
        { get { return DataObj == null ? "unknown" : DataObj.BusinessUnitName; } }

        public string EmployeeNumberWithFullName
        { get { return DataObj == null ? "unknown" : DataObj.EmployeeNumberWithFullName; } }

        public string AlertDescription
        { get { return DataObj == null ? "no description" : DataObj.IssueDescription; } }

        public string LastNote
        { get { return DataObj == null || DataObj.TicketNotes == null || DataObj.TicketNotes.Count == 0 ? "<none>" : DataObj.TicketNotes[DataObj.TicketNotes.Count - 1].Note; } }

        public string LastNoteDate
        { get { return DataObj == null || DataObj.TicketNotes == null || DataObj.TicketNotes.Count == 0 ? "<none>" : DataObj.TicketNotes[DataObj.TicketNotes.Count - 1].CreatedAtText; } }

        public string LastNoteUser
        { get { return DataObj == null || DataObj.TicketNotes == null || DataObj.TicketNotes.Count == 0 ? "<none>" : DataObj.TicketNotes[DataObj.TicketNotes.Count - 1].CreatedByUserName; } }

        public string LinkedRecordDate
        { get { return DataObj == null ? "unknown" : DataObj.LinkedRecordDateText; } }

        #region "FUNCTIONS"

        /// <summary>
        /// Opens a list page with the clocking records of the given attendance record.
        /// </summary>
        private async void DisplayEmployeeInformation(AttendanceRecordObject selected)
        {
            ObservableCollection<ClockingRecordsObject> content = selected.ClockingRecordsCollection;
            await Navigation.PushAsync(new ClockingRecordsListPage(content, "Clocking Records"));
        }

        /// <summary>
        /// Re-fetches the ticket, then its notes and its updates, in that order. DataObj keeps the
        /// same reference, so the setter would not fire; the change events are raised here by hand
        /// instead. On any failure the error is sent to App Center Crashes tagged with this
        /// method's name and the loading dialog is hidden, but the user gets no message.
        /// </summary>
        private async void RefreshRecord()
        {
            try
            {
                UserDialogs.Instance.ShowLoading("Refreshing details...");
                await DataObj.FetchAsync();
                await DataObj.TicketNotes.FetchAllAsync();
                await DataObj.TicketUpdates.FetchAllAsync();

                RaisePropertyChanged(() => DataObj);
                RaisePropertyChanged(() => TicketDate);
                RaisePropertyChanged(() => TicketStatus);
                RaisePropertyChanged(() => IssueSeverity);
                RaisePropertyChanged(() => IssueName);
                RaisePropertyChanged(() => BusinessUnitName);
                RaisePropertyChanged(() => EmployeeNumberWithFullName);
                RaisePropertyChanged(() => AlertDescription);
                RaisePropertyChanged(() => LastNote);
                RaisePropertyChanged(() => LastNoteDate);
                RaisePropertyChanged(() => LinkedRecordDate);
                RaisePropertyChanged(() => LastNoteUser);

                UserDialogs.Instance.HideLoading();
            }
            catch (Exception ex)
            {
                var attributes = new Dictionary<string, string> { { "Function", "RefreshRecord" } };
                Crashes.TrackError(ex, attributes);

                UserDialogs.Instance.HideLoading();
            }
        }

        #endregion

        #region "commands functions"

        public RelayCommand ViewDataCommand { get; set; }
        public RelayCommand UpdateStatusCommand { get; set; }
        public RelayCommand ConvertToLeaveCommand { get; set; }
        public RelayCommand OverrideHoursCommand { get; set; }
        public RelayCommand UpdateSolutionCommand { get; set; }
        public RelayCommand ViewNotesCommand { get; set; }

        /// <summary>
        /// Must run before LoadData, which calls RaiseCanExecuteChanged on these commands.
        /// </summary>
        private void LoadCommands()
        {
            ViewDataCommand = new RelayCommand(ExecuteViewData, CanExecuteViewData);
            UpdateStatusCommand = new RelayCommand(ExecuteUpdateStatus, CanExecuteUpdateStatus);
            ConvertToLeaveCommand = new RelayCommand(ExecuteConvertToLeave, CanExecuteConvertToLeave);
            OverrideHoursCommand = new RelayCommand(ExecuteOverrideHours, CanExecuteOverrideHours);
            UpdateSolutionCommand = new RelayCommand(ExecuteUpdateSolution, CanExecuteUpdateSolution);

            ViewNotesCommand = new RelayCommand(ExecuteViewNotes, CanExecuteViewNotes);
        }

        private bool CanExecuteViewNotes()
        {
            return true;
        }
        private async void ExecuteViewNotes()
        {
            // Navigate to page
            await Navigation.PushAsync(new Views.Alerts.AlertDetailsNoteHistoryPage(DataObj.TicketNotes.ToList()));
        }

        /// <summary>
        /// Update solution, convert to leave and update status all need update permission for the
        /// alerts module on the ticket's business unit, and are off while no ticket is loaded.
        /// </summary>
        private bool CanExecuteUpdateSolution()
        {
            return DataObj == null ? false : UserAccess.Instance.CanUpdateRecord(PermissionsModule.SHIFTAUDIT_ALERTS, DataObj.BusinessUnit);
        }
        private async void ExecuteUpdateSolution()
        {
            // Navigate to page
            await Navigation.PushAsync(new Views.Alerts.AlertSolutionDetailsPage(DataObj));
        }

        private bool CanExecuteOverrideHours()
        {
            return false; // Disable for now
        }
        private async void ExecuteOverrideHours()
        {
            // Navigate to page
            await Navigation.PushAsync(new AlertActionOverrideHoursPage(DataObj));
        }

        private bool CanExecuteConvertToLeave()
        {
            return DataObj == null ? false : UserAccess.Instance.CanUpdateRecord(PermissionsModule.SHIFTAUDIT_ALERTS, DataObj.BusinessUnit);
        }
        private async void ExecuteConvertToLeave()
        {
            // Navigate to page
            await Navigation.PushAsync(new AlertActionConvertToLeavePage(DataObj));
        }

        private bool CanExecuteUpdateStatus()
        {
            return DataObj == null ? false : UserAccess.Instance.CanUpdateRecord(PermissionsModule.SHIFTAUDIT_ALERTS, DataObj.BusinessUnit);
        }
        private async void ExecuteUpdateStatus()
        {
            // Navigate to page
            await Navigation.PushAsync(new AlertUpdateStatusPage(DataObj));
        }

        /// <summary>
        /// View data is enabled only when the linked record type is "ATTENDANCE", a linked record
        /// id is present, and the user may read employee records for the business unit.
        /// </summary>
        private bool CanExecuteViewData()
        {
            if (DataObj != null)
            {
                bool viewRecords = (DataObj.LinkedRecordType == "ATTENDANCE") && UserAccess.Instance.CanReadRecord(PermissionsModule.SHIFTAUDIT_EMPLOYEE_RECORDS, DataObj.BusinessUnit);
                return !String.IsNullOrEmpty(DataObj.LinkedRecordId) && viewRecords;
            }
            return false;
        }
        /// <summary>
        /// Checks the ticket and linked id again before loading. A missing id and a lookup that
        /// returns null give two different alert messages, and the loading dialog is hidden before
        /// either result is shown.
        /// </summary>
        private async void ExecuteViewData()
        {
            if (DataObj != null && !String.IsNullOrEmpty(DataObj.LinkedRecordId))
            {
                UserDialogs.Instance.ShowLoading("Loading records...");

                var record = await dataService.GetRecordWithId(DataObj.LinkedRecordId);
                if (record != null)
                {
                    UserDialogs.Instance.HideLoading();
                    DisplayEmployeeInformation(record);
                }
                else
                {
                    UserDialogs.Instance.HideLoading();
                    UserDialogs.Instance.Alert("No records found!", "View Record");
                }
            }
            else
            {
                UserDialogs.Instance.Alert("No records available!", "View Record");
            }
        }

        #endregion

        #region "INITIAL LOAD"

        /// <summary>
        /// MvvmLight's SimpleIoc uses the constructor marked PreferredConstructor; it supplies a
        /// new AttendanceRecordsDataService.
        /// </summary>
        [PreferredConstructor]
        public AlertDetailsViewModel() : this(new AttendanceRecordsDataService())
        {
        }

        public AlertDetailsViewModel(IAttendanceRecordsDataService data)
        {
            dataService = data;

            LoadCommands();

            // The same handler is registered for four sender types that publish "REFRESH": it pops
            // the top page (the action page) and reloads the ticket. PopAsync is not awaited, so
            // the refresh starts while the pop is still running.
            MessagingCenter.Subscribe<AlertUpdateStatusViewModel>(this, "REFRESH", (sender) =>
            {
                Navigation.PopAsync();
                RefreshRecord();
            });
            MessagingCenter.Subscribe<AlertActionConvertToLeaveViewModel>(this, "REFRESH", (sender) =>
            {
                Navigation.PopAsync();
                RefreshRecord();
            });
            MessagingCenter.Subscribe<AlertActionOverrideHoursViewModel>(this, "REFRESH", (sender) =>
            {
                Navigation.PopAsync();
                RefreshRecord();
            });
            MessagingCenter.Subscribe<ViewModels.Alerts.AlertSolutionDetailsViewModel>(this, "REFRESH", (sender) =>
            {
                Navigation.PopAsync();
                RefreshRecord();
            });
        }

        public void LoadData(TicketObject alertObj)
        {
            // Clearing to null first makes the setter treat the assignment as a change even when
            // the same ticket is passed again, so every display property is re-raised.
            DataObj = null;
            DataObj = alertObj;

            // Update buttons
            ViewDataCommand.RaiseCanExecuteChanged();
            // ViewNotesCommand is not re-evaluated here because its CanExecute always returns
            // true.
            UpdateStatusCommand.RaiseCanExecuteChanged();
            OverrideHoursCommand.RaiseCanExecuteChanged();
            ConvertToLeaveCommand.RaiseCanExecuteChanged();
            UpdateSolutionCommand.RaiseCanExecuteChanged();
        }

        #endregion
    }
}
