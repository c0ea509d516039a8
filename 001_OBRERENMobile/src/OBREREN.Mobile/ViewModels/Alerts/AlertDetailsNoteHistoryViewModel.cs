/*
 * Holds one alert's note history for display. Callers hand a list of notes to LoadData, which
 * wraps it in an observable collection. The RecordsList setter then derives two opposite flags
 * that tell the view whether to show the list or an empty-state message. The constructor starts
 * with an empty collection, so the empty state shows until notes arrive.
 */
using welleDex.Shared.DataService;
using welleDex.Shared.Model;
using Acr.UserDialogs;
using GalaSoft.MvvmLight;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Essentials;

namespace OBREREN.Mobile.ViewModels.Alerts
{
    public class AlertDetailsNoteHistoryViewModel : ViewModelBase
    {
        public INavigation Navigation;

        #region Private Variables
        private bool _isRecordsAvailable;
        private bool _isNoRecordsAvailable;
        private ObservableCollection<TicketNoteObject> _recordsList;
        #endregion

        #region Public Variables
        public bool IsRecordsAvailable
        {
            get { return _isRecordsAvailable; }
            set
            {
                // An unchanged value returns early, so no redundant change notification is raised.
                if (_isRecordsAvailable == value)
                    return;

                _isRecordsAvailable = value;
                RaisePropertyChanged(() => IsRecordsAvailable);
            }
        }

        public bool IsNoRecordsAvailable
        {
            get { return _isNoRecordsAvailable; }
            set
            {
                if (_isNoRecordsAvailable == value)
                    return;

                _isNoRecordsAvailable = value;
                RaisePropertyChanged(() => IsNoRecordsAvailable);
            }
        }

        public ObservableCollection<TicketNoteObject> RecordsList
        {
            get { return _recordsList; }
            set
            {
                if (_recordsList != value)
                {
                    _recordsList = value;
                    RaisePropertyChanged(() => RecordsList);

                    // A null collection and an empty collection both count as no records, and only
                    // a count above zero shows the list. The flags are computed only when the
                    // whole collection is replaced, so items added to it later do not update them.
                    if (_recordsList != null)
                    {
                        if (_recordsList.Count > 0)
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
        }
        #endregion

        #region Constructor
        public AlertDetailsNoteHistoryViewModel()
        {
            RecordsList = new ObservableCollection<TicketNoteObject>();
            IsRecordsAvailable = false;
            IsNoRecordsAvailable = true;
        }

        public void LoadData(List<TicketNoteObject> notes)
        {
            // A null list is ignored and the previous notes stay. An empty list still replaces
            // them and switches the view to the empty state.
            if (notes != null)
                RecordsList = new ObservableCollection<TicketNoteObject>(notes);
        }
        #endregion
    }
}
