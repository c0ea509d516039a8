/*
 * Resolves an attendance alert by turning its linked attendance record into a one-day leave entry.
 * ExecuteApply checks that a leave type and a note are filled in. UpdateStatus then loads the
 * attendance record named by the ticket's LinkedRecordId. ConvertToLeave builds and saves the
 * leave, deducts a day from the employee's matching balance and rewrites the record as leave. The
 * ticket then gets a note, a status-change entry and RESOLVED status. LoadData must be called
 * first to supply the ticket and clear the form, and a successful run sends a REFRESH message.
 */
using System;
using welleDex.Shared.DataService;
using welleDex.Shared.Model;
using System.Threading.Tasks;
using Acr.UserDialogs;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Xamarin.Forms;
using Microsoft.AppCenter.Crashes;
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight.Messaging;
using System.Collections.Generic;
using welleDex.Shared.Common;

namespace OBREREN.Mobile.ViewModels
{
    public class AlertActionConvertToLeaveViewModel : ViewModelBase
    {
        public INavigation Navigation;

        /// <summary>
        /// The alert being resolved; it is set by LoadData and saved with a note and a status
        /// update when the conversion succeeds.
        /// </summary>
        private TicketObject _dataObj;
        public TicketObject DataObj
        {
            get { return _dataObj; }
            set { if (_dataObj != value) { _dataObj = value; RaisePropertyChanged(() => DataObj); } }
        }

        private string _noteText;
        public string NoteText
        {
            get { return _noteText; }
            set { if (_noteText != value) { _noteText = value; RaisePropertyChanged(() => NoteText); } }
        }

        /// <summary>
        /// The choices offered for the leave type, filled by InitLists in the constructor.
        /// </summary>
        private ObservableCollection<string> _leaveTypeList;
        public ObservableCollection<string> LeaveTypeList
        {
            get { return _leaveTypeList; }
            set { if (_leaveTypeList != value) { _leaveTypeList = value; RaisePropertyChanged(() => LeaveTypeList); } }
        }

        private string _leaveStatus;
        public string LeaveStatus
        {
            get { return _leaveStatus; }
            // Changing the type re-evaluates IodAvailable and clears IodSickLeave unless the new
            // type is SICK; e.g. choosing SICK with the flag on and then ANNUAL leaves the flag
            // false.
            set { if (_leaveStatus != value) { _leaveStatus = value; RaisePropertyChanged(() => LeaveStatus);
                    RaisePropertyChanged(() => IodAvailable);
                    UpdateIodAvailable();
                } }
        }

        /// <summary>
        /// Derived only from LeaveStatus, so it has no backing field; the exact uppercase string
        /// SICK is required.
        /// </summary>
        public bool IodAvailable
        {
            get { return LeaveStatus == "SICK"; }
        }

        private void UpdateIodAvailable()
        {
            if (!IodAvailable)
            {
                IodSickLeave = false;
            }
        }

        /// <summary>
        /// Copied into the leave's FlaggedIod; when true, sick leave is recorded without reducing
        /// the sick balance.
        /// </summary>
        private bool _iodSickLeave;
        public bool IodSickLeave
        {
            get { return _iodSickLeave; }
            set { if (_iodSickLeave != value) { _iodSickLeave = value; RaisePropertyChanged(() => IodSickLeave); } }
        }

        /// <summary>
        /// Deducts one day from the employee's balance for the leave's category, storing the prior
        /// balance in LeaveAvailableBefore and the new one in LeaveBalance; e.g. an annual balance
        /// of 10 gives before 10 and after 9. Categories with no case here (UNPAID, UNPAID
        /// W/PERMISSION, TIME OFF) and null inputs change nothing. Only the in-memory objects
        /// change; the caller saves them.
        /// </summary>
        private void UpdateEmployeeLeaveBalance(EmployeeLeaveObject leave, EmployeeObject employee)
        {
            try
            {
                if (employee != null && leave != null && !string.IsNullOrEmpty(leave.LeaveCategory))
                {
                    switch (leave.LeaveCategory)
                    {
                        case "ANNUAL":
                            leave.LeaveAvailableBefore = employee.LeaveBalanceAnnual;
                            employee.LeaveBalanceAnnual -= 1;
                            leave.LeaveBalance = employee.LeaveBalanceAnnual;
                            break;
                        case "SICK":
                            leave.LeaveAvailableBefore = employee.LeaveBalanceSick;
                            // With FlaggedIod set, sick leave records the prior balance but
                            // neither deducts nor sets LeaveBalance.
                            if (!leave.FlaggedIod)
                            {
                                employee.LeaveBalanceSick -= 1;
                                leave.LeaveBalance = employee.LeaveBalanceSick;
                            }
                            break;
                        case "MATERNITY":
                            leave.LeaveAvailableBefore = employee.LeaveBalanceMaternity;
                            employee.LeaveBalanceMaternity -= 1;
                            leave.LeaveBalance = employee.LeaveBalanceMaternity;
                            break;
                        case "PATERNITY":
                            leave.LeaveAvailableBefore = employee.LeaveBalancePaternity;
                            employee.LeaveBalancePaternity -= 1;
                            leave.LeaveBalance = employee.LeaveBalancePaternity;
                            break;
                        case "FAMILY":
                            leave.LeaveAvailableBefore = employee.LeaveBalanceFamily;
                            employee.LeaveBalanceFamily -= 1;
                            leave.LeaveBalance = employee.LeaveBalanceFamily;
                            break;
                        case "STUDY":
                            leave.LeaveAvailableBefore = employee.LeaveBalanceStudy;
                            employee.LeaveBalanceStudy -= 1;
                            leave.LeaveBalance = employee.LeaveBalanceStudy;
                            break;
                        case "SPORT":
                            leave.LeaveAvailableBefore = employee.LeaveBalanceSport;
                            employee.LeaveBalanceSport -= 1;
                            leave.LeaveBalance = employee.LeaveBalanceSport;
                            break;
                        case "RELIGIOUS":
                            leave.LeaveAvailableBefore = employee.LeaveBalanceReligious;
                            employee.LeaveBalanceReligious -= 1;
                            leave.LeaveBalance = employee.LeaveBalanceReligious;
                            break;
                        case "SPECIAL":
                            leave.LeaveAvailableBefore = employee.LeaveBalanceSpecial;
                            employee.LeaveBalanceSpecial -= 1;
                            leave.LeaveBalance = employee.LeaveBalanceSpecial;
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are reported and swallowed, so the caller goes on to save the leave even
                // if this step failed.
                var attributes = new Dictionary<string, string> { { "Function", "UpdateLeaveBalance" } };
                Crashes.TrackError(ex, attributes);
            }
        }

        /// <summary>
        /// Builds a leave covering the whole calendar day of the attendance start, saves it, saves
        /// the employee's adjusted balance, then rewrites the attendance record as leave.
        /// Exceptions are not caught here and surface in UpdateStatus.
        /// </summary>
        private async Task ConvertToLeave(AttendanceRecordObject attObj)
        {
            //date handler
            var attDate = attObj.StartDateTime.Date;
            // The day runs from 00:00:01 to 23:59:59; e.g. a record starting at 14:30 becomes a
            // leave spanning that same day from one second past midnight to its last second.
            var leaveStartDate = new DateTime(attDate.Year, attDate.Month, attDate.Day, 0, 0, 1);
            var leaveEndDate = new DateTime(attDate.Year, attDate.Month, attDate.Day, 23, 59, 59);

            //make and save leave
            var leave = new EmployeeLeaveObject()
            {
                LeaveCategory = LeaveStatus,
                StartDate = leaveStartDate,
                EndDate = leaveEndDate,
                FlaggedIod = IodSickLeave,
                BaseClientCompany = attObj.BaseClientCompany,
                BusinessUnit = attObj.BusinessUnit,
                Employee = attObj.Employee,
                Status = "PROCESSED",
                RatesCode = attObj.RatesCode,
            };
            // Links the leave to the date and to the attendance record it replaces.
            leave.AddToList("LeaveDates", attDate);
            leave.AddToList("AttendanceRecords", attObj);
            // Must run before the saves below so that the leave and the employee are stored with
            // the new balance.
            UpdateEmployeeLeaveBalance(leave, attObj.Employee);
            await leave.SaveAsync();
            // attObj.Employee is the object the balance was deducted on, so saving it persists the
            // deduction.
            await attObj.Employee.SaveAsync();

            //update att record
            attObj.AttendanceType = "LEAVE";
            attObj.LeaveType = LeaveStatus;
            // attDate was captured before this overwrite, so the leave and the record keep the
            // same original day.
            attObj.StartDateTime = leaveStartDate;
            attObj.EndDateTime = leaveEndDate;
            await attObj.SaveAsync();
        }

        /// <summary>
        /// Returns true only when the record was found and every save completed; on false, the user
        /// has already been shown an alert.
        /// </summary>
        private async Task<bool> UpdateStatus()
        {
            try
            {
                UserDialogs.Instance.ShowLoading("Converting to leave...");

                var serAttRecords = new AttendanceRecordsDataService();
                // The ticket's LinkedRecordId names the attendance record; a null result ends the
                // run before any data is changed.
                var attObj = await serAttRecords.GetRecordWithId(DataObj.LinkedRecordId);

                if (attObj == null)
                {
                    UserDialogs.Instance.HideLoading();
                    UserDialogs.Instance.Alert("There was an error retrieving the record to convert, please contact support!", "Save Error");
                    return false;
                }

                await ConvertToLeave(attObj);

                // Calling ShowLoading again only swaps the message; the loading display stays up
                // until HideLoading below.
                UserDialogs.Instance.ShowLoading("Updating alert...");

                var note = new TicketNoteObject()
                {
                    Ticket = DataObj,
                    Note = "Converted to leave, with note:" + NoteText,
                    CreatedByUserDetails = UserAccess.Instance.UserDetails,
                };

                var status = new TicketUpdateObject()
                {
                    Ticket = DataObj,
                    NewTicketStatus = "RESOLVED",
                    OldTicketStatus = DataObj.TicketStatus,
                    ModifiedByUserDetails = UserAccess.Instance.UserDetails,
                };

                // The note and the update entry are attached to the ticket and saved with it in
                // the single SaveAsync call.
                DataObj.AddToList("TicketNotes", note);
                DataObj.AddToList("TicketUpdates", status);
                DataObj.TicketStatus = "RESOLVED";
                await DataObj.SaveAsync();
                UserDialogs.Instance.HideLoading();
                return true;
            }
            catch (Exception ex)
            {
                // Revert is called only on the ticket; leave, employee and attendance saves that
                // already finished are not undone here.
                DataObj.Revert();
                var attributes = new Dictionary<string, string> { { "Function", "UpdateStatus" } };
                Crashes.TrackError(ex, attributes);

                UserDialogs.Instance.HideLoading();
                UserDialogs.Instance.Alert("There was an error saving the update!", "Save Error");
                return false;
            }
        }

        public RelayCommand ApplyCommand { get; private set; }

        public AlertActionConvertToLeaveViewModel()
        {
            InitLists();
            // CanExecuteApply always returns true, so the command is always enabled and the input
            // checks live in ExecuteApply.
            ApplyCommand = new RelayCommand(ExecuteApply, CanExecuteApply);
        }

        private bool CanExecuteApply()
        {
            return true;
        }

        /// <summary>
        /// async void because it is a command handler; UpdateStatus catches its own errors. Both a
        /// leave type and a non-empty note are required.
        /// </summary>
        private async void ExecuteApply()
        {
            if (!string.IsNullOrEmpty(LeaveStatus) && !string.IsNullOrEmpty(NoteText))
            { 
                // The REFRESH message is sent only on success, with this view model as the sender.
                if (await UpdateStatus())
                    MessagingCenter.Send(this, "REFRESH");
            }
            else
            {
                UserDialogs.Instance.Alert("Please select a LEAVE TYPE and type in a NOTE.", "Missing Details");
            }
        }

        private void InitLists()
        {
            // The first nine entries match the cases in UpdateEmployeeLeaveBalance; the last three
            // convert without any balance change.
            LeaveTypeList = new ObservableCollection<string>()
            {
                "ANNUAL",
                "SICK",
                "FAMILY",
                "MATERNITY",
                "SPECIAL",
                "PATERNITY",
                "STUDY",
                "SPORT",
                "RELIGIOUS",
                "UNPAID",
                "UNPAID W/PERMISSION",
                "TIME OFF",
            };
        }

        /// <summary>
        /// Call before showing the form: it sets the ticket and clears the type and note. Clearing
        /// a previously set type also clears IodSickLeave through the LeaveStatus setter.
        /// </summary>
        public void LoadData(TicketObject obj)
        {
            DataObj = obj;
            LeaveStatus = "";
            NoteText = "";
        }
    }
}
