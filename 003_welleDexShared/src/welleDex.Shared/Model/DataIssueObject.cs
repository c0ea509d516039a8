/*
 * Holds one detected data problem about a record, employee and business unit as an in-memory
 * object that raises change notifications. It is not a Parse object. Each setter returns early
 * when the new value equals the old one, so no notification fires. Otherwise it raises
 * PropertyChanged for itself and then for every computed property that reads it, so bound views
 * refresh derived text too. For example, setting Employee raises eight notifications: the property
 * itself plus seven dependents.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using welleDex.Shared.Annotations;

namespace welleDex.Shared.Model
{
    public class DataIssueObject : INotifyPropertyChanged
    {
        private string _issueType;
        private string _issueName;
        private string _issueDescription;
        private string _recordId;
        private string _severity;
        private string _linkedAlerts;
        private DateTime _recordDate;
        private BusinessUnitObject _businessUnit;
        private EmployeeObject _employee;

        public string IssueType
        {
            get => _issueType;
            set
            {
                if (value == _issueType) return;
                _issueType = value;
                OnPropertyChanged();
            }
        }
        
        public string IssueName
        {
            get => _issueName;
            set
            {
                if (value == _issueName) return;
                _issueName = value;
                OnPropertyChanged();
            }
        }
        
        public string IssueDescription
        {
            get => _issueDescription;
            set
            {
                if (value == _issueDescription) return;
                _issueDescription = value;
                OnPropertyChanged();
            }
        }
        
        public string RecordId
        {
            get => _recordId;
            set
            {
                if (value == _recordId) return;
                _recordId = value;
                OnPropertyChanged();
            }
        }
        
        public string Severity
        {
            get => _severity;
            set
            {
                if (value == _severity) return;
                _severity = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// True for any non-empty alert text, so both null and "" mean no linked alert.
        /// </summary>
        public bool HasLinkedAlert => !string.IsNullOrEmpty(LinkedAlerts);

        public string LinkedAlerts
        {
            get => _linkedAlerts;
            set
            {
                if (value == _linkedAlerts) return;
                _linkedAlerts = value;
                OnPropertyChanged();
                // Raised as well because HasLinkedAlert is computed from LinkedAlerts and has no
                // setter of its own.
                OnPropertyChanged(nameof(HasLinkedAlert));
            }
        }

        public DateTime RecordDate
        {
            get => _recordDate;
            set
            {
                // Uses DateTime.Equals, which compares ticks only. Two values with the same ticks
                // but a different Kind count as equal, and no notification is raised.
                if (value.Equals(_recordDate)) return;
                _recordDate = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(RecordDayOfWeek));
            }
        }
        
        /// <summary>
        /// Unlike the clocking record, this formats with the current culture, so the day name
        /// follows the user's language. The default DateTime.MinValue gives an empty string.
        /// </summary>
        public string RecordDayOfWeek => RecordDate.ToUniversalTime() != DateTime.MinValue 
            ? RecordDate.ToString("dddd") : "";
        
        public BusinessUnitObject BusinessUnit
        {
            get => _businessUnit;
            set
            {
                // The static object.Equals handles null on either side before it calls the
                // instance Equals.
                if (Equals(value, _businessUnit)) return;
                _businessUnit = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(BusinessUnitName));
            }
        }
        
        /// <summary>
        /// A missing unit gives "&lt;error&gt;", while a unit with a null BUName gives an empty
        /// string.
        /// </summary>
        public string BusinessUnitName => BusinessUnit != null ? BusinessUnit.BUName ?? "" : "<error>";
        
        public EmployeeObject Employee
        {
            get => _employee;
            set
            {
                // Every computed property listed below reads Employee, so each one is re-announced
                // after a change.
                if (Equals(value, _employee)) return;
                _employee = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(EmployeeNumber));
                OnPropertyChanged(nameof(EmployeeName));
                OnPropertyChanged(nameof(EmployeeNumberWithFullName));
                OnPropertyChanged(nameof(EmployeeFullNameWithNumber));
                OnPropertyChanged(nameof(GroupsCollection));
                OnPropertyChanged(nameof(EmployeeAssignedGroups));
                OnPropertyChanged(nameof(WorkScheduleName));
            }
        }
        
        public string EmployeeNumber => Employee?.EmployeeNumber ?? "";

        public string EmployeeName => Employee != null 
            ? Employee.FirstName + " " + Employee.LastName : "<error>"; 
       
        public string EmployeeNumberWithFullName => Employee != null 
            ? EmployeeNumber + " " + EmployeeName : "<error>";

        /// <summary>
        /// Puts the name first and the number in brackets. For example, number "42" and name "Ann
        /// Lee" give "Ann Lee (42)".
        /// </summary>
        public string EmployeeFullNameWithNumber => Employee != null 
            ? EmployeeName + " (" + EmployeeNumber + ")" : "<error>"; 
        
        public ObservableCollection<GroupsObject> GroupsCollection => Employee?.Groups != null 
            ? new ObservableCollection<GroupsObject>(Employee.Groups) : 
            new ObservableCollection<GroupsObject>();
        public List<string> GroupsList => GroupsCollection != null && GroupsCollection.Count > 0 
            ? GroupsCollection.Select(group => group.Name).ToList() : new List<string>();

        public string EmployeeAssignedGroups => Employee != null ? Employee.AssignedGroupsNames : "";
        
        /// <summary>
        /// Both the employee and the employee's work schedule may be null, and either one gives an
        /// empty string.
        /// </summary>
        public string WorkScheduleName => Employee?.WorkSchedule?.Name ?? "";

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
