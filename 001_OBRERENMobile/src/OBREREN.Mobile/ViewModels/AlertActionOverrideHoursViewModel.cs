/*
 * Resolves an alert by flagging its linked attendance record so that its worked time is
 * overridden. ExecuteApply requires the override switch to be on and a note typed. UpdateStatus
 * then loads the attendance record named by the ticket's LinkedRecordId, and OverrideHours flags
 * and saves it. The ticket is given a note, a status-change entry and RESOLVED status before being
 * saved. LoadData supplies the ticket first, and success sends a REFRESH message.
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
using GalaSoft.MvvmLight.Messaging;
using System.Collections.Generic;
using welleDex.Shared.Common;

namespace OBREREN.Mobile.ViewModels
{
    public class AlertActionOverrideHoursViewModel : ViewModelBase
    {
        public INavigation Navigation;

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

        private bool _overrideHoursEnabled;
        public bool OverrideHoursEnabled
        {
            get { return _overrideHoursEnabled; }
            set { if (_overrideHoursEnabled != value) { _overrideHoursEnabled = value; RaisePropertyChanged(() => OverrideHoursEnabled); } }
        }

        /// <summary>
        /// Sets the override flag and, only when the record has no work schedule, copies the
        /// employee's schedule onto it before saving; an existing schedule is left as is.
        /// </summary>
        private async Task OverrideHours(AttendanceRecordObject attObj)
        {
            attObj.FlagOverrideWorkedTime = true;
            if (attObj.WorkSchedule == null)
            {
                attObj.WorkSchedule = attObj.Employee.WorkSchedule;
            }

            await attObj.SaveAsync();
        }

        private async Task<bool> UpdateStatus()
        {
            try
            {
                UserDialogs.Instance.ShowLoading("Overriding hours...");

                var serAttRecords = new AttendanceRecordsDataService();
                // A null record stops the run here with an alert, before the record or the ticket
                // is touched.
                var attObj = await serAttRecords.GetRecordWithId(DataObj.LinkedRecordId);

                if (attObj == null)
                {
                    UserDialogs.Instance.HideLoading();
                    UserDialogs.Instance.Alert("There was an error retrieving the record to override, please contact support!", "Save Error");
                    return false;
                }

                await OverrideHours(attObj);

                UserDialogs.Instance.ShowLoading("Updating alert...");

                var note = new TicketNoteObject()
                {
                    Ticket = DataObj,
                    Note = "Hours overridden to normal, with note:" + NoteText,
                    CreatedByUserDetails = UserAccess.Instance.UserDetails,
                };

                var status = new TicketUpdateObject()
                {
                    Ticket = DataObj,
                    NewTicketStatus = "RESOLVED",
                    OldTicketStatus = DataObj.TicketStatus,
                    ModifiedByUserDetails = UserAccess.Instance.UserDetails,
                };

                // The note and the status entry are saved together with the ticket's new status in
                // the single SaveAsync below.
                DataObj.AddToList("TicketNotes", note);
                DataObj.AddToList("TicketUpdates", status);
                DataObj.TicketStatus = "RESOLVED";
                await DataObj.SaveAsync();
                UserDialogs.Instance.HideLoading();
                return true;
            }
            catch (Exception ex)
            {
                // Only the ticket is reverted; an attendance record already saved by OverrideHours
                // stays overridden.
                DataObj.Revert();
                var attributes = new Dictionary<string, string> { { "Function", "UpdateStatus" } };
                Crashes.TrackError(ex, attributes);

                UserDialogs.Instance.HideLoading();
                UserDialogs.Instance.Alert("There was an error saving the update!", "Save Error");
                return false;
            }
        }

        public RelayCommand ApplyCommand { get; private set; }

        public AlertActionOverrideHoursViewModel()
        {
            // CanExecuteApply always returns true, so the checks on the switch and the note are
            // done inside ExecuteApply.
            ApplyCommand = new RelayCommand(ExecuteApply, CanExecuteApply);
        }

        private bool CanExecuteApply()
        {
            return true;
        }

        private async void ExecuteApply()
        {
            // Both conditions are needed; otherwise the user is asked to enable the override and
            // type a note.
            if (OverrideHoursEnabled && !string.IsNullOrEmpty(NoteText))
            {
                if (await UpdateStatus())
                    MessagingCenter.Send(this, "REFRESH");
            }
            else
            {
                UserDialogs.Instance.Alert("Please enable the override and type in a NOTE.", "Missing Details");
            }
        }

        /// <summary>
        /// Clears only the note; OverrideHoursEnabled keeps whatever value it had for the previous
        /// ticket.
        /// </summary>
        public void LoadData(TicketObject obj)
        {
            DataObj = obj;
            NoteText = "";
        }
    }
}
