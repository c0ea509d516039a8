/*
 * Maps one employee leave record to the Parse class "EmployeeLeaveRecords" and reads and writes it
 * through the stored fields below. Each stored property's getter and setter pass its own name to
 * GetProperty/SetProperty. The expression-bodied properties are computed on every read from the
 * linked company, business unit, employee and rate code, and turn a missing link into "" or
 * "<error>" rather than throwing.
 */
using System;
using System.Collections.Generic;
using Parse;
using System.Collections.ObjectModel;
using System.Linq;

namespace welleDex.Shared.Model
{
    /// <summary>
    /// The class name in this attribute is the server-side class this type is bound to, so changing
    /// it points reads and saves at a different class.
    /// </summary>
    [ParseClassName("EmployeeLeaveRecords")]
    public class EmployeeLeaveObject : ParseObject
    {
        [ParseFieldName("BaseClientCompany")]
        public ClientCompanyObject BaseClientCompany
        {
            // The key is nameof(BaseClientCompany), which equals the ParseFieldName string;
            // renaming the property without the attribute would split the two.
            get { return GetProperty<ClientCompanyObject>(nameof(BaseClientCompany)); }
            set { SetProperty(value, nameof(BaseClientCompany)); }
        }
        /// <summary>
        /// A missing company link yields an empty string, so display bindings never see null from
        /// this property.
        /// </summary>
        public string ClientCompanyName => BaseClientCompany == null ? "" : BaseClientCompany.CompanyName;

        [ParseFieldName("BusinessUnit")]
        public BusinessUnitObject BusinessUnit
        {
            get { return GetProperty<BusinessUnitObject>(nameof(BusinessUnit)); }
            set { SetProperty(value, nameof(BusinessUnit)); }
        }
        public string BusinessUnitName => BusinessUnit == null ? "" : BusinessUnit.BUName;

        [ParseFieldName("Employee")]
        public EmployeeObject Employee
        {
            get { return GetProperty<EmployeeObject>(nameof(Employee)); }
            set { SetProperty(value, nameof(Employee)); }
        }
        public string EmployeeNumber => Employee?.EmployeeNumber ?? "";
        /// <summary>
        /// Without an employee this and the next two properties show "&lt;error&gt;", while
        /// EmployeeNumber shows "".
        /// </summary>
        public string EmployeeName => Employee == null ? "<error>" : Employee.FirstName + " " + Employee.LastName;
        /// <summary>
        /// Example: number "E12", first name "Ann", last name "Lee" gives "E12 Ann Lee"; the next
        /// property gives "Ann Lee (E12)".
        /// </summary>
        public string EmployeeNumberWithFullName => Employee == null ? "<error>" : EmployeeNumber + " " + EmployeeName;
        public string EmployeeFullNameWithNumber => Employee == null ? "<error>" : EmployeeName + " (" + EmployeeNumber + ")";
        /// <summary>
        /// Each read copies Employee.Groups into a new collection, so adding or removing items here
        /// does not change the employee's groups.
        /// </summary>
        public ObservableCollection<GroupsObject> GroupsCollection => Employee?.Groups == null ? new ObservableCollection<GroupsObject>() : new ObservableCollection<GroupsObject>(Employee.Groups);
        /// <summary>
        /// Returns group names in the order of Employee.Groups, or an empty list when the employee
        /// or its groups are missing.
        /// </summary>
        public List<string> GroupsList => GroupsCollection == null || GroupsCollection.Count <= 0 ? new List<string>() : GroupsCollection.Select(x => x.Name).ToList();
        public string EmployeeAssignedGroups => Employee == null ? "" : Employee.AssignedGroupsNames;
        public string WorkScheduleName => Employee?.WorkSchedule == null ? "" : Employee.WorkSchedule.Name;


        [ParseFieldName("RatesCode")]
        public RateCodesObject RatesCode
        {
            get { return GetProperty<RateCodesObject>(nameof(RatesCode)); }
            set { SetProperty(value, nameof(RatesCode)); }
        }
        public string RatesCodeMeasurement => RatesCode == null ? "" : RatesCode.MeasurementType;
        /// <summary>
        /// A missing rate code shows "&lt;error&gt;", while a rate code with a null CodeName shows
        /// "".
        /// </summary>
        public string RatesCodeName => RatesCode == null ? "<error>" : RatesCode.CodeName ?? "";
        [ParseFieldName("FlaggedIod")]
        public bool FlaggedIod { get { return GetProperty<bool?>(nameof(FlaggedIod)) != null && GetProperty<bool?>(nameof(FlaggedIod)) == true; } set { SetProperty(value, nameof(FlaggedIod)); } }
        [ParseFieldName("StartDate")]
        public DateTime? StartDate
        {
            get { return GetProperty<DateTime?>(nameof(StartDate)); }
            set { SetProperty(value, nameof(StartDate)); }
        }
        [ParseFieldName("EndDate")]
        public DateTime? EndDate
        {
            get { return GetProperty<DateTime?>(nameof(EndDate)); }
            set { SetProperty(value, nameof(EndDate)); }
        }
        [ParseFieldName("LeaveCategory")]
        public string LeaveCategory
        {
            get { return GetProperty<string>(nameof(LeaveCategory)); }
            set { SetProperty(value, nameof(LeaveCategory)); }
        }
        [ParseFieldName("LeaveDays")]
        public double LeaveDays
        {
            // The getter reads the stored number as float and widens it to double, while the
            // setter writes the double; the two properties below work the same way.
            get { return GetProperty<float>(nameof(LeaveDays)); }
            set { SetProperty(value, nameof(LeaveDays)); }
        }
        [ParseFieldName("LeaveAvailableBefore")]
        public double LeaveAvailableBefore
        {
            get { return GetProperty<float>(nameof(LeaveAvailableBefore)); }
            set { SetProperty(value, nameof(LeaveAvailableBefore)); }
        }
        [ParseFieldName("LeaveBalance")]
        public double LeaveBalance
        {
            get { return GetProperty<float>(nameof(LeaveBalance)); }
            set { SetProperty(value, nameof(LeaveBalance)); }
        }
        [ParseFieldName("Status")]
        public string Status
        {
            get { return GetProperty<string>(nameof(Status)); }
            set { SetProperty(value, nameof(Status)); }
        }

        [ParseFieldName("LeaveDates")]
        public IList<DateTime> LeaveDates
        {
            get { return GetProperty<IList<DateTime>>(nameof(LeaveDates)); }
            set { SetProperty(value, nameof(LeaveDates)); }
        }

        [ParseFieldName("AttendanceRecords")]
        public IList<AttendanceRecordObject> AttendanceRecords
        {
            get { return GetProperty<IList<AttendanceRecordObject>>(nameof(AttendanceRecords)); }
            set { SetProperty(value, nameof(AttendanceRecords)); }
        }

        /// <summary>
        /// Built fresh on each read from AttendanceRecords, and empty when that list is null, so a
        /// bound list always gets a non-null collection.
        /// </summary>
        public ObservableCollection<AttendanceRecordObject> AttendanceRecordsCollection
        {
            get
            {
                if (AttendanceRecords != null)
                    return new ObservableCollection<AttendanceRecordObject>(AttendanceRecords);
                return new ObservableCollection<AttendanceRecordObject>();
            }
        }


        [ParseFieldName("Notes")]
        public string Notes
        {
            get { return GetProperty<string>(nameof(Notes)); }
            set { SetProperty(value, nameof(Notes)); }
        }
    }
}
