/*
 * Stores one user's permissions for a single business unit of a client company in the
 * UserDetailsBusinessUnitPermissions Parse class. Each stored property reads and writes through
 * ParseObject's GetProperty and SetProperty, keyed by the C# property name through nameof. The
 * ParseFieldName attribute gives the server column, so the stored data lives under names like
 * LevelSub1 rather than AlertsAccess. The display names and module flags are not stored. They are
 * computed from the linked Company and BusinessUnit pointers and fall back to "<error>" or false
 * when a pointer is missing.
 */
using Parse;

namespace welleDex.Shared.Model
{
    [ParseClassName("UserDetailsBusinessUnitPermissions")]
    public class UserBusinessUnitPermissionsObject : ParseObject
    {
        [ParseFieldName("User")]
        public UserDetailsObject User
        {
            get { return GetProperty<UserDetailsObject>(nameof(User)); }
            set { SetProperty(value, nameof(User)); }
        }

        [ParseFieldName("Company")]
        public ClientCompanyObject Company
        {
            get { return GetProperty<ClientCompanyObject>(nameof(Company)); }
            set { SetProperty(value, nameof(Company)); }
        }

        /// <summary>
        /// Gives "&lt;error&gt;" both when Company is unset and when the company's CompanyName is
        /// null.
        /// </summary>
        public string CompanyName => Company?.CompanyName ?? "<error>";

        [ParseFieldName("BusinessUnit")]
        public BusinessUnitObject BusinessUnit
        {
            get { return GetProperty<BusinessUnitObject>(nameof(BusinessUnit)); }
            set { SetProperty(value, nameof(BusinessUnit)); }
        }

        /// <summary>
        /// Same fallback rule as CompanyName, applied to the business unit's BUName.
        /// </summary>
        public string BusinessUnitName => BusinessUnit?.BUName ?? "<error>";

        /// <summary>
        /// Requires both pointers, so a business unit "Sales" under company "Main" gives "Sales
        /// (Main)". If either pointer is null, the result is the plain "&lt;error&gt;", never a
        /// half-filled string like "Sales (&lt;error&gt;)".
        /// </summary>
        public string BusinessUnitWithCompanyName => BusinessUnit != null && Company != null ? BusinessUnitName + " (" + CompanyName + ")" : "<error>";

        /// <summary>
        /// Module flags come from the linked company rather than from this row, so rows pointing at
        /// the same company report the same value. A missing company turns the module off.
        /// </summary>
        public bool AllowTimeAndAttendance => Company?.ModuleTimeAndAttendance ?? false;

        public bool AllowActivities => Company?.ModuleActivities ?? false;

        public bool AllowStudents => Company?.ModuleStudents ?? false;

        /// <summary>
        /// The alert settings occupy columns LevelSub1 through LevelSub6 in declaration order.
        /// Queries against the server must use those column names, not the property names.
        /// </summary>
        [ParseFieldName("LevelSub1")]
        public string AlertsAccess
        {
            get { return GetProperty<string>(nameof(AlertsAccess)); }
            set { SetProperty(value, nameof(AlertsAccess)); }
        }

        [ParseFieldName("LevelSub2")]
        public bool AlertsReceive
        {
            // Reads as bool? so that a row with no value in this column comes back as false.
            get { return GetProperty<bool?>(nameof(AlertsReceive)) ?? false; }
            set { SetProperty(value, nameof(AlertsReceive)); }
        }

        [ParseFieldName("LevelSub3")]
        public bool AlertsEscalationsReceive
        {
            get { return GetProperty<bool?>(nameof(AlertsEscalationsReceive)) ?? false; }
            set { SetProperty(value, nameof(AlertsEscalationsReceive)); }
        }

        [ParseFieldName("LevelSub4")]
        public int AlertsEscalationsAge
        {
            // Unlike the alert flags, this is read directly as int with no null fallback applied
            // here.
            get { return GetProperty<int>(nameof(AlertsEscalationsAge)); }
            set { SetProperty(value, nameof(AlertsEscalationsAge)); }
        }

        [ParseFieldName("LevelSub5")]
        public bool AlertsAdministrator
        {
            get { return GetProperty<bool?>(nameof(AlertsAdministrator)) ?? false; }
            set { SetProperty(value, nameof(AlertsAdministrator)); }

        }

        [ParseFieldName("LevelSub6")]
        public string AlertsLevel
        {
            get { return GetProperty<string>(nameof(AlertsLevel)); }
            set { SetProperty(value, nameof(AlertsLevel)); }
        }

        /// <summary>
        /// Dashboard settings use columns LevelA1 to LevelA3, the settings that follow use LevelB1
        /// to LevelB5, and the last two use LevelC1 and LevelC2.
        /// </summary>
        [ParseFieldName("LevelA1")]
        public string DashboardAttendanceAccess
        {
            get { return GetProperty<string>(nameof(DashboardAttendanceAccess)); }
            set { SetProperty(value, nameof(DashboardAttendanceAccess)); }
        }

        [ParseFieldName("LevelA2")]
        public string DashboardClockingAccess
        {
            get { return GetProperty<string>(nameof(DashboardClockingAccess)); }
            set { SetProperty(value, nameof(DashboardClockingAccess)); }
        }

        [ParseFieldName("LevelA3")]
        public string DashboardDevicesAccess
        {
            get { return GetProperty<string>(nameof(DashboardDevicesAccess)); }
            set { SetProperty(value, nameof(DashboardDevicesAccess)); }
        }

        [ParseFieldName("LevelB1")]
        public string EmployeesAccess
        {
            get { return GetProperty<string>(nameof(EmployeesAccess)); }
            set { SetProperty(value, nameof(EmployeesAccess)); }
        }

        [ParseFieldName("LevelB2")]
        public string BiometricsAccess
        {
            get { return GetProperty<string>(nameof(BiometricsAccess)); }
            set { SetProperty(value, nameof(BiometricsAccess)); }
        }

        [ParseFieldName("LevelB3")]
        public string LeaveAccess
        {
            get { return GetProperty<string>(nameof(LeaveAccess)); }
            set { SetProperty(value, nameof(LeaveAccess)); }
        }

        [ParseFieldName("LevelB4")]
        public string TimeSheetsAccess
        {
            get { return GetProperty<string>(nameof(TimeSheetsAccess)); }
            set { SetProperty(value, nameof(TimeSheetsAccess)); }
        }

        [ParseFieldName("LevelB5")]
        public string ClockingAccess
        {
            get { return GetProperty<string>(nameof(ClockingAccess)); }
            set { SetProperty(value, nameof(ClockingAccess)); }
        }

        [ParseFieldName("LevelC1")]
        public string JobCardsAccess
        {
            get { return GetProperty<string>(nameof(JobCardsAccess)); }
            set { SetProperty(value, nameof(JobCardsAccess)); }
        }

        [ParseFieldName("LevelC2")]
        public string EmployeeActivitiesAccess
        {
            get { return GetProperty<string>(nameof(EmployeeActivitiesAccess)); }
            set { SetProperty(value, nameof(EmployeeActivitiesAccess)); }
        }
    }
}
