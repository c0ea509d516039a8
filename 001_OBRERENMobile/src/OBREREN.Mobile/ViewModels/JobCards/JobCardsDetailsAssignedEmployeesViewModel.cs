/*
 * Shows the employees assigned to a job card. The page gives LoadData a list of
 * JobCardsEmployeeObject, which becomes RecordsList, and no data is fetched here. The RecordsList
 * setter keeps IsRecordsAvailable and IsNoRecordsAvailable as opposites, so bindings can show
 * either the employee list or an empty-state message.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Acr.UserDialogs;
using welleDex.Shared.DataService;
using welleDex.Shared.Model;
using OBREREN.Mobile.Views.JobCards;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Plugin.Badge.Abstractions;
using Xamarin.Forms;

namespace OBREREN.Mobile.ViewModels.JobCards
{
    public class JobCardsDetailsAssignedEmployeesViewModel : ViewModelBase
    {
        public INavigation Navigation;

        #region Properties

        private bool _isRecordsAvailable;
        public bool IsRecordsAvailable
        {
            get
            {
                return _isRecordsAvailable;
            }
            set
            {
                if (_isRecordsAvailable != value)
                {
                    _isRecordsAvailable = value;
                    RaisePropertyChanged(() => IsRecordsAvailable);
                }
            }
        }

        private bool _isNoRecordsAvailable;
        public bool IsNoRecordsAvailable
        {
            get
            {
                return _isNoRecordsAvailable;
            }
            set
            {
                if (_isNoRecordsAvailable != value)
                {
                    _isNoRecordsAvailable = value;
                    RaisePropertyChanged(() => IsNoRecordsAvailable);
                }
            }
        }

        /// <summary>
        /// Only a change of reference runs the logic below; editing the current collection in place
        /// does not update the two flags.
        /// </summary>
        private ObservableCollection<JobCardsEmployeeObject> _recordsList;
        public ObservableCollection<JobCardsEmployeeObject> RecordsList
        {
            get
            {
                return _recordsList;
            }
            set
            {
                if (_recordsList != value)
                {
                    _recordsList = value;
                    RaisePropertyChanged(() => RecordsList);

                    // A null collection is handled the same as an empty one, so
                    // IsNoRecordsAvailable becomes true.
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



        #region User Functions


        #endregion

        /// <summary>
        /// Begins in the empty state, with an empty collection and IsNoRecordsAvailable true, until
        /// LoadData is called with employees.
        /// </summary>
        public JobCardsDetailsAssignedEmployeesViewModel()
        {
            RecordsList = new ObservableCollection<JobCardsEmployeeObject>();
            IsRecordsAvailable = false;
            IsNoRecordsAvailable = true;
        }

        /// <summary>
        /// The employees are copied into a new ObservableCollection, so later changes to the passed
        /// list do not show up in it. A null list is skipped and the previous records stay.
        /// </summary>
        public void LoadData(List<JobCardsEmployeeObject> employees)
        {
            if (employees != null)
            {
                RecordsList = new ObservableCollection<JobCardsEmployeeObject>(employees);
            }
        }

    }
}
