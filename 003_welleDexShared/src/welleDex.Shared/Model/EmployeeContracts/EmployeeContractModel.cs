/*
 * Stores one employment period of an employee under a client company as a Parse record. A null or
 * DateTime.MinValue end date means the contract is open, which drives ActiveContract, the date
 * text and how service length is measured. YearsService and YearsServiceString measure service
 * with Age, from StartDate to EndDate or to today for open contracts, and add months divided by 12
 * to the whole years.
 */
using System;
using Parse;
using welleDex.Shared.Utility;

namespace welleDex.Shared.Model
{
    /// <summary>
    /// Employee Contracts class for recording the employment periods of employees.
    /// </summary>
    [ParseClassName("EmployeeContracts")]
    public class EmployeeContractObject : ParseObject
    {
        [ParseFieldName("BaseClientCompany")]
        public ClientCompanyObject BaseClientCompany
        {
            get { return GetProperty<ClientCompanyObject>(); }
            set { SetProperty(value); }
        }

        [ParseFieldName("Employee")]
        public EmployeeObject Employee
        {
            get { return GetProperty<EmployeeObject>(); }
            set { SetProperty(value); }
        }

        [ParseFieldName("StartDate")]
        public DateTime StartDate
        {
            get { return GetProperty<DateTime>(); }
            set { SetProperty(value); }
        }

        public string StartDateText
        {
            get
            {
                if (StartDate == DateTime.MinValue)
                {
                    return "";
                }
                // StartDate is converted to local time before the short date is taken, and an
                // unset StartDate (MinValue) gives an empty string.
                return StartDate.ToLocalTime().ToShortDateString();
            }
        }

        [ParseFieldName("EndDate")]
        public DateTime? EndDate
        {
            get { return GetProperty<DateTime?>(); }
            set { SetProperty(value); }
        }

        public string EndDateText
        {
            get
            {
                // Null and MinValue both mean "no end date" and give an empty string.
                if (EndDate == null || EndDate == DateTime.MinValue)
                {
                    return "";
                }
                return ((DateTime)EndDate).ToLocalTime().ToShortDateString();
            }
        }

        public bool ActiveContract
        {
            get
            {
                // A contract counts as active whenever it has no end date, without checking
                // whether StartDate has been set.
                return EndDate == null || EndDate == DateTime.MinValue;
            }
        }

        [ParseFieldName("TerminationReason")]
        public string TerminationReason
        {
            get { return GetProperty<string>(); }
            set { SetProperty(value); }
        }

        [ParseFieldName("TerminationCode")]
        public string TerminationCode
        {
            get { return GetProperty<string>(); }
            set { SetProperty(value); }
        }

        [ParseFieldName("Comments")]
        public string Comments
        {
            get { return GetProperty<string>(); }
            set { SetProperty(value); }
        }

        [ParseFieldName("ReEmployable")]
        public bool ReEmployable
        {
            // The value is read as a nullable bool, so a record that lacks the field reads as
            // false.
            get { return GetProperty<bool?>() ?? false; }
            set { SetProperty(value); }
        }

        public double YearsService
        {
            get
            {
                // With an end date set, Age over three years and six months gives 3 + 6/12 = 3.5.
                // An end date before the start, or an unset start, gives 0, and so does an end
                // date of MinValue once a start is set.
                if (EndDate.HasValue)
                {
                    if (StartDate != DateTime.MinValue && EndDate.GetValueOrDefault() >= StartDate)
                    {
                        var age = new Age(StartDate, EndDate.GetValueOrDefault());

                        // The months are put into a double before dividing, so the division keeps
                        // its fraction, and 6 months becomes 0.5.
                        double months = age.Months;
                        months = months / 12;

                        return age.Years + months;
                    }
                    else
                    {
                        return 0;
                    }
                }

                if (StartDate != DateTime.MinValue)
                {
                    // An open contract is measured up to DateTime.Today, so the value grows each
                    // day the record is read.
                    var age = new Age(StartDate, DateTime.Today);

                    double months = age.Months;
                    months = months / 12;

                    return age.Years + months;
                }
                return 0;
            }
        }

        public string YearsServiceString
        {
            get
            {
                if (EndDate.HasValue)
                {
                    if (StartDate != DateTime.MinValue && EndDate.GetValueOrDefault() >= StartDate)
                    {
                        var age = new Age(StartDate, EndDate.GetValueOrDefault());

                        double months = age.Months;
                        months = months / 12;

                        double total = age.Years + months;

                        // Uses the same calculation as YearsService with two decimals, so 3.5
                        // shows as "3.50". The zero cases return "0" without any decimals.
                        return string.Format("{0:N2}", total);
                    }
                    else
                    {
                        return "0";
                    }
                }

                if (StartDate != DateTime.MinValue)
                {
                    var age = new Age(StartDate, DateTime.Today);

                    double months = age.Months;
                    months = months / 12;

                    double total = age.Years + months;

                    return string.Format("{0:N2}", total);
                }

                return "0";
             }
        }
    }
}
