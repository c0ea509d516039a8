/*
 * Shows one employee's clocking records from the last seven days, newest first. The caller sets
 * Employee and then calls LoadData. LoadData queries the clocking data service by the employee's
 * ObjectId and replaces ClockingHistory with the sorted result. If no employee is set, nothing is
 * loaded.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Acr.UserDialogs;
using welleDex.Shared.DataService;
using welleDex.Shared.Interfaces;
using welleDex.Shared.Model;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Xamarin.Forms;

namespace OBREREN.Mobile.ViewModels
{
    public class EmployeeClockingHistoryViewModel : ViewModelBase
    {
        public INavigation Navigation;
        private readonly IClockingRecordsDataService _clockingData;
        private string _viewTitle;
        private EmployeeObject _employee;
        private ObservableCollection<ClockingRecordsObject> _clockingHistory;

        public string ViewTitle
        {
            get => _viewTitle;
            set
            {
                if(_viewTitle==value)
                    return;

                _viewTitle = value;
                RaisePropertyChanged(()=>ViewTitle);
            }
        }

        public EmployeeObject Employee
        {
            get => _employee;
            set
            {
                if (_employee == value)
                    return;

                _employee = value;
                RaisePropertyChanged(() => Employee);
            }
        }

        public ObservableCollection<ClockingRecordsObject> ClockingHistory
        {
            get => _clockingHistory;
            set
            {
                if (_clockingHistory == value)
                    return;

                _clockingHistory = value;
                RaisePropertyChanged(() => ClockingHistory);
            }
        }

        /// <summary>
        /// Declared async void, so callers cannot await completion or observe errors. Returns
        /// immediately when Employee is null.
        /// </summary>
        public async void LoadData()
        {
            if (Employee == null) return;
            try
            {
                UserDialogs.Instance.ShowLoading("Loading records...");
                // Clear relies on the collection created in the constructor, so ClockingHistory is
                // never null on entry.
                ClockingHistory.Clear();

                // The query asks for a 7-day window filtered to this employee's ObjectId.
                var query = new ViewQuerySelectionObject()
                {
                    FilterDays = 7,
                    FilterEmployeeId = Employee.ObjectId
                };

                var list = await _clockingData.GetAllRecords(query, false);

                // A null result leaves the collection cleared. Otherwise the records are sorted by
                // ScannedDateTime descending, so a Tuesday scan is listed above a Monday scan.
                if (list != null)
                {
                    ClockingHistory = new ObservableCollection<ClockingRecordsObject>(list.OrderByDescending(c => c.ScannedDateTime));
                }

                UserDialogs.Instance.HideLoading();
            }
            catch (Exception x)
            {
                UserDialogs.Instance.HideLoading();
                Console.WriteLine(x);
            }
        }

        public EmployeeClockingHistoryViewModel()
        {
            _clockingData = new ClockingRecordsDataService();
            ClockingHistory = new ObservableCollection<ClockingRecordsObject>();
        }

    }
}
