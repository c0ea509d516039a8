/*
 * Maps the UserLoginHistory Parse class: the company, the user as a pointer and as id text, the
 * user details, the login time, the device name and type, and the app version. Each is read and
 * written through GetProperty and SetProperty under the property's name.
 */
using System;
using Parse;

namespace welleDex.Shared.Model
{
    [ParseClassName("UserLoginHistory")]
    public class UserLoginHistoryObject : ParseObject
    {
        [ParseFieldName("BaseClientCompany")]
        public ClientCompanyObject BaseClientCompany
        {
            get { return GetProperty<ClientCompanyObject>(nameof(BaseClientCompany)); }
            set { SetProperty(value, nameof(BaseClientCompany)); }
        }

        [ParseFieldName("LoginUser")]
        public ParseUser LoginUser
        {
            get { return GetProperty<ParseUser>(nameof(LoginUser)); }
            set { SetProperty(value, nameof(LoginUser)); }
        }

        /// <summary>
        /// Holds the user id as plain text beside the LoginUser pointer. The two are set
        /// separately, and nothing here keeps them equal.
        /// </summary>
        [ParseFieldName("UserId")]
        public string UserId
        {
            get { return GetProperty<string>(nameof(UserId)); }
            set { SetProperty(value, nameof(UserId)); }
        }

        [ParseFieldName("LoginUserDetails")]
        public UserDetailsObject LoginUserDetails
        {
            get { return GetProperty<UserDetailsObject>(nameof(LoginUserDetails)); }
            set { SetProperty(value, nameof(LoginUserDetails)); }
        }

        [ParseFieldName("LoginDateTime")]
        public DateTime? LoginDateTime
        {
            // Returned as stored, with no ToLocalTime, unlike LastSeenDateTime in
            // DeviceDetailsObject; null when the field is unset.
            get { return GetProperty<DateTime?>(nameof(LoginDateTime)); }
            set { SetProperty(value, nameof(LoginDateTime)); }
        }

        [ParseFieldName("DeviceName")]
        public string DeviceName
        {
            get { return GetProperty<string>(nameof(DeviceName)); }
            set { SetProperty(value, nameof(DeviceName)); }
        }

        [ParseFieldName("DeviceType")]
        public string DeviceType
        {
            get { return GetProperty<string>(nameof(DeviceType)); }
            set { SetProperty(value, nameof(DeviceType)); }
        }

        [ParseFieldName("AppVersion")]
        public string AppVersion
        {
            get { return GetProperty<string>(nameof(AppVersion)); }
            set { SetProperty(value, nameof(AppVersion)); }
        }
    }
}
