/*
 * Holds one JobCardsObject set through LoadData and opens four detail pages for it, each given one
 * of the job card's collections. DataObj and Navigation must both be set before any Open method
 * runs, since each reads DataObj and pushes through Navigation.
 */
using System;
using System.Linq;
using Acr.UserDialogs;
using welleDex.Shared.Common;
using welleDex.Shared.DataService;
using welleDex.Shared.Model;
using OBREREN.Mobile.Views.JobCards;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Syncfusion.SfChart.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace OBREREN.Mobile.ViewModels.JobCards
{
    public class JobCardsDetailsViewModel : ViewModelBase
    {
        public INavigation Navigation;

        #region Properties

        private JobCardsObject _dataObj;
        public JobCardsObject DataObj
        {
            get
            {
                return _dataObj;
            }
            set
            {
                if (_dataObj != value)
                {
                    _dataObj = value;
                    RaisePropertyChanged(() => DataObj);
                }
            }
        }

        #endregion

        #region Device Control Commands

        public async void OpenActualActivities()
        {
            // The status collections are passed on as they are, while the record collections below
            // are turned into new lists with ToList before the pages receive them.
            await Navigation.PushAsync(new JobCardsDetailsActivitiesStatusPage(DataObj.ActivityStatusCollection));
        }

        public async void OpenEmployeeActivities()
        {
            await Navigation.PushAsync(new JobCardsDetailsEmployeeStatusPage(DataObj.EmployeeStatusCollection));
        }

        public async void OpenAssignedActivities()
        {
            await Navigation.PushAsync(new JobCardsDetailsAssignedActivitiesPage(DataObj.ActivitiesRecords.ToList()));
        }

        public async void OpenAssignedEmployees()
        {
            await Navigation.PushAsync(new JobCardsDetailsAssignedEmployeesPage(DataObj.EmployeesRecords.ToList()));
        }

        #endregion

        #region User Functions

        public JobCardsDetailsViewModel()
        {

        }

        /// <summary>
        /// Replaces the job card shown; assigning the same instance again raises no change
        /// notification.
        /// </summary>
        public void LoadData(JobCardsObject jobCard)
        {
            DataObj = jobCard;
        }

        #endregion
    }
}
