/*
 * Backs a list of employees where choosing one opens that employee's clocking-history page.
 * Choosing an item in EmployeeList sets SelectedEmployee. Its setter pushes the history page
 * through Navigation, then resets the selection to null so the same row can be picked again.
 */
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight;
using Xamarin.Forms;
using welleDex.Shared.Model;
using OBREREN.Mobile.Views;

namespace OBREREN.Mobile.ViewModels
{
    public class ClockingEmployeeListViewModel : ViewModelBase
    {
        /// <summary>
        /// The hosting page must assign this before any selection arrives, because
        /// DisplayEmployeeInformation pushes through it.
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

        private ObservableCollection<EmployeeObject> _employeeList;

        public ObservableCollection<EmployeeObject> EmployeeList
        {
            get
            {
                return _employeeList;
            }
            set
            {
                if (_employeeList != value)
                {
                    _employeeList = value;
                    RaisePropertyChanged(() => EmployeeList);
                }
            }
        }

        private EmployeeObject _selectedEmployee;
        public EmployeeObject SelectedEmployee
        {
            get
            {
                return _selectedEmployee;
            }
            set
            {
                if (_selectedEmployee != value)
                {
                    _selectedEmployee = value;
                    RaisePropertyChanged(() => SelectedEmployee);

                    // The null reset in DisplayEmployeeInformation re-enters this setter, and this
                    // check stops that reset from navigating again.
                    if (_selectedEmployee != null)
                    {
                        DisplayEmployeeInformation(_selectedEmployee);
                    }
                }
            }
        }

        async void DisplayEmployeeInformation(EmployeeObject selected)
        {
            await Navigation.PushAsync(new EmployeeClockingHistoryPage(selected, "Clocking History"));
            // Runs after the push completes. Clearing the selection removes the highlight and lets
            // a second tap on the same employee fire the setter.
            SelectedEmployee = null;
        }
    }
}
