/*
 * Backs a list of clocking records where choosing a record opens the clocking history of the
 * employee it belongs to. The constructor starts ClockingList as an empty collection, so callers
 * can add to it without a null check. Selecting a record sets SelectedClocking, which pushes the
 * history page and then clears the selection.
 */
using System;
using GalaSoft.MvvmLight;
using Xamarin.Forms;
using System.Collections.ObjectModel;
using welleDex.Shared.Model;
using OBREREN.Mobile.Views;

namespace OBREREN.Mobile.ViewModels
{
	public class ClockingRecordsListViewModel : ViewModelBase
	{
        /// <summary>
        /// The hosting page must set this before any selection, since the history page is pushed
        /// through it.
        /// </summary>
        public INavigation Navigation;

        private string _viewTitle;
        public string ViewTitle
        {
            get
            {
                return _viewTitle;
            }
            set
            {
                if (_viewTitle != value)
                {
                    _viewTitle = value;
                    RaisePropertyChanged(() => ViewTitle);
                }
            }
        }

        private ObservableCollection<ClockingRecordsObject> _clockingList;

        public ObservableCollection<ClockingRecordsObject> ClockingList
        {
            get
            {
                return _clockingList;
            }
            set
            {
                if (_clockingList != value)
                {
                    _clockingList = value;
                    RaisePropertyChanged(() => ClockingList);
                }
            }
        }

        private ClockingRecordsObject _selectedClocking;
        public ClockingRecordsObject SelectedClocking
        {
            get
            {
                return _selectedClocking;
            }
            set
            {
                if (_selectedClocking != value)
                {
                    _selectedClocking = value;
                    RaisePropertyChanged(() => SelectedClocking);

                    // The null reset at the end of DisplayEmployeeInformation re-enters this
                    // setter, and this check keeps that reset from navigating.
                    if (_selectedClocking != null)
                    {
                        DisplayEmployeeInformation(_selectedClocking);
                    }
                }
            }
        }

        public ClockingRecordsListViewModel ()
		{
            ClockingList = new ObservableCollection<ClockingRecordsObject>();
        }

        async void DisplayEmployeeInformation(ClockingRecordsObject selected)
        {
            // Only the record's Employee goes to the history page, which is the same kind of
            // argument the employee list passes.
            var employee = selected.Employee;

            await Navigation.PushAsync(new EmployeeClockingHistoryPage(employee, "Clocking History"));
            SelectedClocking = null;
        }
	}
}
