/*
 * A Parse-backed push registration in the "PushClients" class that ties a device id and push token
 * to a provider name, a user id, a user details pointer and a client company. It also records when
 * the device was last seen. Only ClientCompanyName and the LastSeenDate getter add logic over
 * plain field mapping.
 */
using System;
using Parse;

namespace welleDex.Shared.Model
{
    [ParseClassNameAttribute("PushClients")]
    public class PushClientObject : ParseObject
    {
        [ParseFieldName("Provider")]
        public string Provider
        {
            get => GetProperty<string>();
            set => SetProperty<string>(value);
        }

        [ParseFieldName("BaseClientCompany")]
        public ClientCompanyObject BaseClientCompany
        {
            get => GetProperty<ClientCompanyObject>();
            set => SetProperty(value);
        }

        public string ClientCompanyName
        {
            get
            {
                if (BaseClientCompany != null)
                    return BaseClientCompany.CompanyName;
                return "";
            }
        }

        [ParseFieldName("DeviceId")]
        public string DeviceId
        {
            get => GetProperty<string>();
            set => SetProperty<string>(value);
        }

        [ParseFieldName("PushToken")]
        public string PushToken
        {
            get => GetProperty<string>();
            set => SetProperty<string>(value);
        }

        /// <summary>
        /// The user id text and the UserDetails pointer are stored as separate fields. Nothing in
        /// this class keeps them pointing at the same user.
        /// </summary>
        [ParseFieldName("UserId")]
        public string UserId
        {
            get => GetProperty<string>();
            set => SetProperty<string>(value);
        }

        [ParseFieldName("UserDetails")]
        public UserDetailsObject UserDetails
        {
            get => GetProperty<UserDetailsObject>();
            set => SetProperty(value);
        }

        [ParseFieldName("LastSeenDate")]
        public DateTime? LastSeenDate
        {
            // Each read converts the stored value to local time, and a null stays null. The setter
            // passes the given value to storage without any conversion.
            get => GetProperty<DateTime?>()?.ToLocalTime();
            set => SetProperty<DateTime?>(value);
        }
    }
}
