/*
 * Lets the user pick a new status for one ticket, add a required note, and save both onto the
 * ticket. LoadData must run first: it sets the ticket and clears the inputs. ApplyCommand then
 * checks that both inputs are filled and calls UpdateStatus. UpdateStatus appends a note record
 * and a status-change record to the ticket, sets the new status and saves. On success a "REFRESH"
 * message is sent through MessagingCenter; on failure the ticket's pending changes are reverted,
 * the error is tracked and the user is alerted.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using Parse;
using Acr.UserDialogs;
using Microsoft.AppCenter.Crashes;
using Xamarin.Essentials;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using OBREREN.Mobile.Views;
using welleDex.Shared.Model;
using welleDex.Shared.Interfaces;
using welleDex.Shared.DataService;
using welleDex.Shared.Common;

namespace OBREREN.Mobile.ViewModels
{
    public class AlertUpdateStatusViewModel : ViewModelBase
    {
        public INavigation Navigation;
        private TicketObject _dataObj;
        private string _noteText;
        private ObservableCollection<string> _statusList;
        private string _newStatus;

        public TicketObject DataObj
        {
            get => _dataObj;
            set
            {
                if (_dataObj != value)
                {
                    _dataObj = value;
                    RaisePropertyChanged(() => DataObj);
                }
            }
        }
        public string NoteText
        {
            get => _noteText;
            set
            {
                if (_noteText != value)
                {
                    _noteText = value;
                    RaisePropertyChanged(() => NoteText);
                }
            }
        }
        public ObservableCollection<string> StatusList
        {
            get => _statusList;

            set
            {
                if (_statusList != value)
                {

                    _statusList = value;
                    RaisePropertyChanged(() => StatusList);
                }
            }

        }
        public string NewStatus
        {
            get { return _newStatus; }
            set
            {
                if (_newStatus != value)
                {
                    _newStatus = value;
                    RaisePropertyChanged(() => NewStatus);
                }
            }
        }        

        /// <summary>
        /// Returns true only when SaveAsync completes. Any exception from building, changing or
        /// saving the ticket returns false after cleanup, so callers never see an exception from
        /// here.
        /// </summary>
        private async Task<bool> UpdateStatus()
        {
            try
            {
                UserDialogs.Instance.ShowLoading("Saving update...");
                var noteObj = new TicketNoteObject
                {
                    Ticket = DataObj,
                    Note = NoteText,
                    CreatedByUserDetails = UserAccess.Instance.UserDetails
                };

                // OldTicketStatus reads DataObj.TicketStatus before the status is overwritten
                // further down, so this record holds the real previous status; moving the status
                // assignment above this would record the new status twice.
                var updateObj = new TicketUpdateObject
                {
                    Ticket = DataObj,
                    NewTicketStatus = NewStatus,
                    OldTicketStatus = DataObj.TicketStatus,
                    ModifiedByUserDetails = UserAccess.Instance.UserDetails
                };

                // These appends and the status change stay local to DataObj until SaveAsync
                // succeeds.
                DataObj.AddToList("TicketNotes", noteObj);
                DataObj.AddToList("TicketUpdates", updateObj);
                DataObj.TicketStatus = NewStatus;

                await DataObj.SaveAsync();
                UserDialogs.Instance.HideLoading();
                return true;
            }
            catch (Exception ex)
            {
                // Revert drops the unsaved appends and status change, so a failed save does not
                // leave the in-memory ticket showing an update that never reached the server.
                DataObj.Revert();
                var errorDict = new Dictionary<string, string> { { "Function", "UpdateStatus" } };
                Crashes.TrackError(ex, errorDict);
                UserDialogs.Instance.HideLoading();
                UserDialogs.Instance.Alert("There was an error saving the update!", "Save Error");
                return false;
            }
        }
        #region Commands
        public RelayCommand ApplyCommand { get; }
        #endregion Commands

        #region Constructor
        /// <summary>
        /// CanExecuteApply always returns true, so the command is always enabled and input checks
        /// happen inside ExecuteApply instead.
        /// </summary>
        public AlertUpdateStatusViewModel()
        {
            InitLists();
            ApplyCommand = new RelayCommand(ExecuteApply, CanExecuteApply);
        }
        #endregion Constructor

        #region Command Methods
        private bool CanExecuteApply()
        {
            return true;
        }
        /// <summary>
        /// async void because RelayCommand takes an Action; UpdateStatus catches its own errors, so
        /// nothing escapes here.
        /// </summary>
        private async void ExecuteApply()
        {
            // An empty string counts as missing, which matches what LoadData resets both inputs
            // to. A note of only spaces still passes.
            if (!string.IsNullOrEmpty(NewStatus) && !string.IsNullOrEmpty(NoteText))
            {
                if (await UpdateStatus())
                    MessagingCenter.Send(this, "REFRESH");
            }
            else
            {
                UserDialogs.Instance.Alert("Please select a NEW STATUS and type in a NOTE.", "Missing Details");
            }
        }
        #endregion
        private void InitLists()
        {
            // Fixed options for the picker. NewStatus is not checked against this list before
            // saving.
            StatusList = new ObservableCollection<string>
            {
                "DATA ADMIN TO ACTION",
                "SUPPORT TO ACTION",
                "PENDING",
                "ACTION REQUIRED",
                "RESOLVED",
                "CANCELLED"
            };
            
        }
        /// <summary>
        /// Resets both inputs to empty so a choice made for a previous ticket does not carry over
        /// to the next one.
        /// </summary>
        public void LoadData(TicketObject Obj)
        {
            DataObj = Obj;
            NewStatus = "";
            NoteText = "";
        }
    }
}
