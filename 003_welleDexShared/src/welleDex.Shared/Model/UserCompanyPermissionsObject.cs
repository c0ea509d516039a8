/*
 * Stores one user's company-wide permissions in the UserDetailsCompanyPermissions Parse class.
 * Each row links a user to a client company and holds a role level plus access settings in columns
 * Level1 to Level11. Module availability is derived from the linked company rather than stored.
 * The Allow properties report whether a module is on, and the IsReadOnly properties report the
 * exact opposite. A missing company therefore makes every module disallowed and read-only.
 */
using Parse;

namespace welleDex.Shared.Model
{
    [ParseClassName("UserDetailsCompanyPermissions")]
    public class UserCompanyPermissionsObject : ParseObject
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
        /// Gives "&lt;error&gt;" both when Company is unset and when its CompanyName is null.
        /// </summary>
        public string CompanyName => Company?.CompanyName ?? "<error>";

        public bool AllowTimeAndAttendance => Company?.ModuleTimeAndAttendance ?? false;

        public bool AllowActivities => Company?.ModuleActivities ?? false;

        public bool AllowStudents => Company?.ModuleStudents ?? false;

        /// <summary>
        /// Always the negation of AllowTimeAndAttendance. A null company gives true here and false
        /// there, and a company with the module on gives false here and true there.
        /// </summary>
        public bool IsReadOnlyTimeAndAttendance => Company == null || !Company.ModuleTimeAndAttendance;

        public bool IsReadOnlyStudents => Company == null || !Company.ModuleStudents;

        public bool IsReadOnlyActivities => Company == null || !Company.ModuleActivities;

        /// <summary>
        /// Read as a plain int, with no nullable fallback as used for ManageNotificationsAccess.
        /// </summary>
        [ParseFieldName("RoleLevel")]
        public int RoleLevel
        {
            get { return GetProperty<int>(nameof(RoleLevel)); }
            set { SetProperty(value, nameof(RoleLevel)); }
        }

        /// <summary>
        /// Access settings are string columns Level1 to Level10, mapped in declaration order.
        /// Level11 is the only boolean one.
        /// </summary>
        [ParseFieldName("Level1")]
        public string UsersAccess
        {
            get { return GetProperty<string>(nameof(UsersAccess)); }
            set { SetProperty(value, nameof(UsersAccess)); }
        }

        [ParseFieldName("Level2")]
        public string CompanyMastersAccess
        {
            get { return GetProperty<string>(nameof(CompanyMastersAccess)); }
            set { SetProperty(value, nameof(CompanyMastersAccess)); }
        }

        [ParseFieldName("Level3")]
        public string RateCodesAccess
        {
            get { return GetProperty<string>(nameof(RateCodesAccess)); }
            set { SetProperty(value, nameof(RateCodesAccess)); }
        }

        [ParseFieldName("Level4")]
        public string WorkSchedulesAccess
        {
            get { return GetProperty<string>(nameof(WorkSchedulesAccess)); }
            set { SetProperty(value, nameof(WorkSchedulesAccess)); }
        }


        [ParseFieldName("Level5")]
        public string ActivitiesMastersAccess
        {
            get { return GetProperty<string>(nameof(ActivitiesMastersAccess)); }
            set { SetProperty(value, nameof(ActivitiesMastersAccess)); }
        }

        [ParseFieldName("Level6")]
        public string JobTemplatesAccess
        {
            get { return GetProperty<string>(nameof(JobTemplatesAccess)); }
            set { SetProperty(value, nameof(JobTemplatesAccess)); }
        }

        [ParseFieldName("Level7")]
        public string StudentManagementAccess
        {
            get { return GetProperty<string>(nameof(StudentManagementAccess)); }
            set { SetProperty(value, nameof(StudentManagementAccess)); }
        }

        [ParseFieldName("Level8")]
        public string StudentBiometricsAccess
        {
            get { return GetProperty<string>(nameof(StudentBiometricsAccess)); }
            set { SetProperty(value, nameof(StudentBiometricsAccess)); }
        }

        [ParseFieldName("Level9")]
        public string StudentClockingAccess
        {
            get { return GetProperty<string>(nameof(StudentClockingAccess)); }
            set { SetProperty(value, nameof(StudentClockingAccess)); }
        }

        [ParseFieldName("Level10")]
        public string DeviceManagementAccess
        {
            get { return GetProperty<string>(nameof(DeviceManagementAccess)); }
            set { SetProperty(value, nameof(DeviceManagementAccess)); }
        }

        [ParseFieldName("Level11")]
        public bool ManageNotificationsAccess
        {
            // Reads as bool? so that a row that never had this column set reports false instead of
            // an empty value.
            get { return GetProperty<bool?>(nameof(ManageNotificationsAccess)) ?? false; }
            set { SetProperty(value, nameof(ManageNotificationsAccess)); }
        }
    }
}
