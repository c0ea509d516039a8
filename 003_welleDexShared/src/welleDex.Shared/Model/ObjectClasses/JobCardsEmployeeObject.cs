/*
 * Maps a JobCardsEmployees row in Parse to a typed object; the row links one employee to a job
 * card and carries a start date and an end date. Stored fields go through GetProperty and
 * SetProperty under their keys. The text properties are computed on each read, checking the linked
 * employee for null and formatting the dates for display.
 */
using System;
using Parse;

namespace welleDex.Shared.Model
{
    [ParseClassName("JobCardsEmployees")]
    public class JobCardsEmployeeObject : ParseObject
    {
        [ParseFieldName("JobCard")]
        public JobCardsObject JobCard
        {
            get { return GetProperty<JobCardsObject>("JobCard"); }
            set { SetProperty<JobCardsObject>(value, "JobCard"); }
        }

        [ParseFieldName("Employee")]
        public EmployeeObject Employee
        {
            get { return GetProperty<EmployeeObject>("Employee"); }
            set { SetProperty<EmployeeObject>(value, "Employee"); }
        }

        public string EmployeeName
        {
            get
            {
                if (Employee == null) return "<unknown>";
                return Employee.EmployeeNumberWithFullName;
            }
        }

        public string EmployeeBusinessUnit
        {
            get
            {
                if (Employee == null) return "<unknown>";
                return Employee.BusinessUnitName;
            }
        }
        
        public string EmployeeGroups
        {
            get
            {
                if (Employee == null) return "<none>";
                return Employee.AssignedGroupsNames;
            }
        }

        [ParseFieldName("StartDate")]
        public DateTime StartDate
        {
            get { return GetProperty<DateTime>("StartDate"); }
            set { SetProperty<DateTime>(value, "StartDate"); }
        }

        public string StartDateText
        {
            get
            {
                 // With no format provider, the {0:d} specifier uses the current culture's short
                 // date pattern. The text therefore differs between locales, and the time part is
                 // dropped.
                 return String.Format("{0:d}",this.StartDate);
            }
        }

        [ParseFieldName("EndDate")]
        public DateTime EndDate
        {
            get { return GetProperty<DateTime>("EndDate"); }
            set { SetProperty<DateTime>(value, "EndDate"); }
        }

        public string EndDateText
        {
            get
            {
                // Uses the same culture-dependent short date formatting as the start date text.
                return String.Format("{0:d}", this.EndDate);
            }
        }

        [ParseFieldName("BaseClientCompany")]
        public ClientCompanyObject BaseClientCompany
        {
            get { return GetProperty<ClientCompanyObject>("BaseClientCompany"); }
            set { SetProperty<ClientCompanyObject>(value, "BaseClientCompany"); }
        }
   }
}
