/*
 * Lets a user pick a resolution for an alert ticket, fill in the fields it needs, and save it.
 * LoadData sets the ticket, builds the solutions for its issue category and restores a saved
 * choice. The note, leave-type and sick-leave properties read and write the ticket object
 * directly, so edits change it before saving. Choosing a solution sets a tab index, and tab 1
 * seeds the clocking date and time pickers. ApplyDataCommand is re-evaluated on each relevant
 * change. When run, it stamps the resolution, appends a note and a status-change record, saves,
 * and broadcasts a refresh message.
 */
using Acr.UserDialogs;
using welleDex.Shared.Common;
using welleDex.Shared.Model;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Parse;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Microsoft.AppCenter.Crashes;
using System.Collections.Generic;

namespace OBREREN.Mobile.ViewModels.Alerts
{
    public class AlertSolutionDetailsViewModel : ViewModelBase
    {
        public INavigation Navigation;

        #region Private Variables
        private TicketObject _dataObj;
        private ObservableCollection<AlertsSolutionObject> _solutionsList;
        private AlertsSolutionObject _selectedSolution;
        private int _selectedSolutionTab;
        private ObservableCollection<string> _leaveTypesList;
        private DateTime _manualClockingDateValue;
        private TimeSpan _manualClockingTimeValue;
        private bool _isDataAdmin;
        private bool _readOnlyNormalFields;
        #endregion

        #region Public Variables
        public TicketObject DataObj
        {
            get { return _dataObj; }
            set
            {
                if (_dataObj != value)
                {
                    _dataObj = value;
                    RaisePropertyChanged(() => DataObj);
                    // These properties read through to the ticket, so replacing the ticket must
                    // announce them all, and the command must be re-checked.
                    RaisePropertyChanged(() => SolutionNote);
                    RaisePropertyChanged(() => SelectedLeaveType);
                    RaisePropertyChanged(() => IodAvailable);
                    RaisePropertyChanged(() => IodSickLeave);
                    ApplyDataCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public ObservableCollection<AlertsSolutionObject> SolutionsList
        {
            get { return _solutionsList; }
            set
            {
                if (_solutionsList != value)
                {
                    _solutionsList = value;
                    RaisePropertyChanged(() => SolutionsList);
                }
            }
        }

        private bool SolutionChanged { get; set; }

        public AlertsSolutionObject SelectedSolution
        {
            get { return _selectedSolution; }
            set
            {
                if (_selectedSolution != value)
                {
                    _selectedSolution = value;
                    RaisePropertyChanged(() => SelectedSolution);

                    // A null selection maps to tab 0. For example, "Add Manual Clocking" carries
                    // Tab 1, so selecting it makes the tab setter seed the clocking pickers.
                    SelectedSolutionTab = _selectedSolution?.Tab ?? 0;
                    SolutionChanged = true;
                    ApplyDataCommand.RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Acts only on tab 1 with a ticket loaded. DateTime.MinValue and 1900-01-01 both count as
        /// no saved clocking, and then the pickers start at the linked record's date in local time.
        /// Otherwise they start at the saved clocking converted to local time.
        /// </summary>
        private void UpdateSolutionTabValues()
        {
            if (SelectedSolutionTab == 1 && DataObj != null)
            {
                var date_compare = new DateTime(1900, 01, 01);

                if (DataObj.SolutionManualClocking == DateTime.MinValue || DataObj.SolutionManualClocking == date_compare)
                {
                    ManualClockingDateValue = DataObj.LinkedRecordDate.GetValueOrDefault().ToLocalTime();
                    ManualClockingTimeValue = DataObj.LinkedRecordDate.GetValueOrDefault().ToLocalTime().TimeOfDay;
                }
                else
                {
                    ManualClockingDateValue = DataObj.SolutionManualClocking.ToLocalTime();
                    ManualClockingTimeValue = DataObj.SolutionManualClocking.ToLocalTime().TimeOfDay;
                }
            }
        }

        public int SelectedSolutionTab
        {
            get { return _selectedSolutionTab; }
            set
            {
                if (_selectedSolutionTab != value)
                {
                    _selectedSolutionTab = value;
                    RaisePropertyChanged(() => SelectedSolutionTab);

                    // The setter runs only when the tab number changes, so reselecting a solution
                    // with the same tab does not reseed the pickers.
                    UpdateSolutionTabValues();
                }
            }
        }

        public string SolutionNote
        {
            get { return DataObj?.SolutionNote; }
            set
            {
                if (DataObj != null && DataObj.SolutionNote != value)
                {
                    DataObj.SolutionNote = value;
                    RaisePropertyChanged(() => SolutionNote);
                    ApplyDataCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public ObservableCollection<string> LeaveTypesList
        {
            get { return _leaveTypesList; }
            set
            {
                if (_leaveTypesList != value)
                {
                    _leaveTypesList = value;
                    RaisePropertyChanged(() => LeaveTypesList);
                }
            }
        }

        /// <summary>
        /// This is true only for the "SICK" leave type. It has no setter, so the SelectedLeaveType
        /// and DataObj setters raise its change notifications.
        /// </summary>
        public bool IodAvailable => SelectedLeaveType == "SICK";

        private void UpdateIodAvailable()
        {
            // Each time the leave type changes through its property, the sick-leave flag is forced
            // to false unless the new type is "SICK".
            if (!IodAvailable)
                IodSickLeave = false;
        }

        public string SelectedLeaveType
        {
            get { return DataObj?.SolutionLeaveType; }
            set
            {
                if (DataObj != null && DataObj.SolutionLeaveType != value)
                {
                    DataObj.SolutionLeaveType = value;
                    RaisePropertyChanged(() => SelectedLeaveType);
                    RaisePropertyChanged(() => IodAvailable);

                    UpdateIodAvailable();
                    ApplyDataCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public bool IodSickLeave
        {
            // Reads as false while no ticket is loaded.
            get { return DataObj?.SolutionLeaveIod ?? false; }
            set
            {
                if (DataObj != null && DataObj.SolutionLeaveIod != value)
                {
                    DataObj.SolutionLeaveIod = value;
                    RaisePropertyChanged(() => IodSickLeave);
                }
            }
        }

        public DateTime ManualClockingDateValue
        {
            get { return _manualClockingDateValue; }
            set
            {
                if (_manualClockingDateValue != value)
                {
                    _manualClockingDateValue = value;
                    RaisePropertyChanged(() => ManualClockingDateValue);
                }
            }
        }

        public TimeSpan ManualClockingTimeValue
        {
            get { return _manualClockingTimeValue; }
            set
            {
                if (_manualClockingTimeValue != value)
                {
                    _manualClockingTimeValue = value;
                    RaisePropertyChanged(() => ManualClockingTimeValue);
                }
            }
        }

        public bool IsDataAdmin
        {
            get { return _isDataAdmin; }
            set
            {
                if (_isDataAdmin != value)
                {
                    _isDataAdmin = value;
                    RaisePropertyChanged(() => IsDataAdmin);
                }
            }
        }

        public bool ReadOnlyNormalFields
        {
            get { return _readOnlyNormalFields; }
            set
            {
                if (_readOnlyNormalFields != value)
                {
                    _readOnlyNormalFields = value;
                    RaisePropertyChanged(() => ReadOnlyNormalFields);
                }
            }
        }
        #endregion

        #region Command Properties
        public RelayCommand ApplyDataCommand { get; set; }

        void LoadCommands()
        {
            ApplyDataCommand = new RelayCommand(ExecuteApplyData, CanExecuteApplyData);
        }

        private bool CanExecuteApplyData()
        {
            // A solution and a non-empty note are required. For example, code 200 with the note
            // "x" is enabled even with no leave type.
            if (SelectedSolution == null || string.IsNullOrEmpty(SolutionNote))
                return false;

            // "Convert to Leave" (code 201) additionally needs a leave type.
            if (SelectedSolution != null && SelectedSolution.Code == 201 && string.IsNullOrEmpty(SelectedLeaveType))
                return false;

            return true;
        }

        private void ExecuteApplyData()
        {
            UpdateWithSolution();
        }

        /// <summary>
        /// Runs as async void, so callers cannot await it, and failures are handled only in its
        /// catch block. It writes the chosen code and name onto the ticket and records who made the
        /// change. It saves the ticket, then sends "REFRESH" through MessagingCenter with this view
        /// model as the sender.
        /// </summary>
        async void UpdateWithSolution()
        {
            try
            {
                UserDialogs.Instance.ShowLoading("Updating Status...");

                DataObj.ResolutionCode = SelectedSolution.Code;
                DataObj.ResolutionDescription = SelectedSolution.Name;

                TicketNoteObject t_note = new TicketNoteObject
                {
                    Ticket = DataObj,
                    Note = $"Added solution '{SelectedSolution.Name}', with note: {SolutionNote}",
                    CreatedByUserDetails = UserAccess.Instance.UserDetails
                };

                // OldTicketStatus is captured here, before TicketStatus is overwritten further
                // down, so the record keeps the prior status.
                TicketUpdateObject t_update = new TicketUpdateObject
                {
                    Ticket = DataObj,
                    NewTicketStatus = "DATA ADMIN TO ACTION",
                    OldTicketStatus = DataObj.TicketStatus,
                    ModifiedByUserDetails = UserAccess.Instance.UserDetails,
                };


                if (SelectedSolution.Code == 200) //ADD MANUAL CLOCKING
                {
                    // Combines the picked day with the picked hours and minutes as local time,
                    // dropping seconds, then stores the result as UTC. For example, a picked time
                    // of 14:37:20 becomes 14:37:00 local.
                    DateTime manual_clock = new DateTime(ManualClockingDateValue.Year, ManualClockingDateValue.Month, ManualClockingDateValue.Day, ManualClockingTimeValue.Hours, ManualClockingTimeValue.Minutes, 0, DateTimeKind.Local);
                    DataObj.SolutionManualClocking = manual_clock.ToUniversalTime();

                    // The "g" format gives the short date and short time in the current culture.
                    t_note.Note = $"Added solution '{SelectedSolution.Name}' for time: {manual_clock:g}, with note: {SolutionNote}";
                }

                // This replaces the default note text with one naming the leave type and the iod
                // flag.
                if (SelectedSolution.Code == 201) //CONVERT TO LEAVE
                    t_note.Note = $"Added solution '{SelectedSolution.Name}' with type: {DataObj.SolutionLeaveType} and iod = {DataObj.SolutionLeaveIod}, with note: {SolutionNote}";

                // The note and the update record are appended to the ticket's list fields, so the
                // single SaveAsync below sends them with the ticket.
                DataObj.AddToList("TicketNotes", t_note);
                DataObj.AddToList("TicketUpdates", t_update);
                DataObj.TicketStatus = "DATA ADMIN TO ACTION";

                await DataObj.SaveAsync();

                MessagingCenter.Send(this, "REFRESH");
            }
            catch (Exception ex)
            {
                // Failures are reported to App Center tagged "ApplySolution", the loading overlay
                // is hidden, and the user sees an alert.
                var attributes = new Dictionary<string, string> { { "Function", "ApplySolution" } };
                Crashes.TrackError(ex, attributes);

                UserDialogs.Instance.HideLoading();
                UserDialogs.Instance.Alert("There was an error saving the Alert Solution!", "Save Error");
            }
        }
        #endregion

        #region Constructor
        public AlertSolutionDetailsViewModel()
        {
            SolutionsList = new ObservableCollection<AlertsSolutionObject>();

            InitLists();

            // Must come after the list setup and before any assignment to DataObj,
            // SelectedSolution, SolutionNote or SelectedLeaveType, because those setters call
            // ApplyDataCommand.
            LoadCommands();
        }

        void InitLists()
        {
            var leave_type = new ObservableCollection<string> { "ANNUAL", "SICK", "FAMILY", "MATERNITY", "SPECIAL", "PATERNITY", "STUDY", "SPORT", "RELIGIOUS", "UNPAID", "UNPAID W/PERMISSION", "TIME OFF" };

            // Sorted alphabetically, so "ANNUAL" comes first and "UNPAID W/PERMISSION" follows
            // "UNPAID".
            LeaveTypesList = new ObservableCollection<string>(leave_type.OrderBy(i => i));
        }

        public void LoadData(TicketObject alertObj)
        {
            // Clearing the ticket first makes the setter fire even when the same ticket is loaded
            // again, so bound fields and the command refresh.
            DataObj = null;
            DataObj = alertObj;

            // The solution list is built before the saved code is looked up, so FirstOrDefault
            // searches the current category's solutions.
            CreateSolutionsList(DataObj.IssueCategory);

            if (DataObj.ResolutionCode > 0)
                SelectedSolution = SolutionsList.FirstOrDefault(x => x.Code == DataObj.ResolutionCode);

            ApplyDataCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Only the "ATTENDANCE" category yields solutions: manual clocking (code 200, tab 1),
        /// leave (201, tab 2) and other (101, tab 4). For any other category, the existing list is
        /// left as it was.
        /// </summary>
        private void CreateSolutionsList(string category)
        {
            if (category == "ATTENDANCE")
            {
                var sols = new List<AlertsSolutionObject> { new AlertsSolutionObject() { Code = 200, Name = "Add Manual Clocking", Tab = 1 },
                new AlertsSolutionObject() { Code = 201, Name = "Convert to Leave", Tab = 2 }, new AlertsSolutionObject() { Code = 101, Name = "Other", Tab = 4 } };

            SolutionsList = new ObservableCollection<AlertsSolutionObject>(sols);
        }
        }
        #endregion
    }

    /// <summary>
    /// One selectable solution. Code is written to the ticket and drives the command's rules, Name
    /// is shown and put into notes, and Tab selects the input panel.
    /// </summary>
    public class AlertsSolutionObject
    {
        public int Code { get; set; }

        public string Name { get; set; }

        public int Tab { get; set; }
    }
}
