/*
 * Maps the ClockingRecordsHistory Parse class, which links a clocking record to its company,
 * employee, business unit, rate code and work schedule. It also records the user and user details
 * that changed it. The properties give no field name to GetProperty and SetProperty, so each uses
 * its own name.
 */
using Parse;

namespace welleDex.Shared.Model
{
    [ParseClassName("ClockingRecordsHistory")]
    public class ClockingRecordsHistoryObject : ParseObject
    {
        [ParseFieldName("BaseClientCompany")]
        public ClientCompanyObject BaseClientCompany
        {
            // With no argument, Parse's caller-member-name default passes this property's name,
            // the same name the other model files pass through nameof.
            get => GetProperty<ClientCompanyObject>();
            set => SetProperty(value);
        }

        [ParseFieldName("ClockingRecord")]
        public ClockingRecordsObject ClockingRecord
        {
            get => GetProperty<ClockingRecordsObject>();
            set => SetProperty(value);
        }

        [ParseFieldName("Employee")]
        public EmployeeObject Employee
        {
            get => GetProperty<EmployeeObject>();
            set => SetProperty(value);
        }

        [ParseFieldName("BusinessUnit")]
        public BusinessUnitObject BusinessUnit
        {
            get => GetProperty<BusinessUnitObject>();
            set => SetProperty(value);
        }

        [ParseFieldName("RatesCode")]
        public RateCodesObject RatesCode
        {
            get => GetProperty<RateCodesObject>();
            set => SetProperty(value);
        }

        [ParseFieldName("WorkSchedule")]
        public EmployeeWorkScheduleObject WorkSchedule
        {
            get => GetProperty<EmployeeWorkScheduleObject>();
            set => SetProperty(value);
        }

        [ParseFieldName("ModifiedByUser")]
        public ParseUser ModifiedByUser
        {
            get => GetProperty<ParseUser>();
            set => SetProperty(value);
        }

        [ParseFieldName("ModifiedByUserDetails")]
        public UserDetailsObject ModifiedByUserDetails
        {
            get => GetProperty<UserDetailsObject>();
            set => SetProperty(value);
        }
    }
}
