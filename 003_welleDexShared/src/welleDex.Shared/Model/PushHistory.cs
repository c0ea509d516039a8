/*
 * A Parse-backed log entry in the "PushHistory" class for one notification send. It records the
 * provider, notification id, recipients text, title, message, status text, error details and a
 * list of user details pointers. Every property maps one stored field directly, with no derived
 * values.
 */
using System.Collections.Generic;
using Parse;

namespace welleDex.Shared.Model
{
    [ParseClassNameAttribute("PushHistory")]
    public class PushHistoryObject : ParseObject
    {
        [ParseFieldName("Provider")]
        public string Provider
        {
            get => GetProperty<string>();
            set => SetProperty<string>(value);
        }

        [ParseFieldName("NotificationId")]
        public string NotificationId
        {
            get => GetProperty<string>();
            set => SetProperty<string>(value);
        }

        /// <summary>
        /// Recipients is a single text field kept alongside UserList. The two are set
        /// independently, and this class never derives one from the other.
        /// </summary>
        [ParseFieldName("Recipients")]
        public string Recipients
        {
            get => GetProperty<string>();
            set => SetProperty<string>(value);
        }

        [ParseFieldName("Title")]
        public string Title
        {
            get => GetProperty<string>();
            set => SetProperty<string>(value);
        }

        [ParseFieldName("Message")]
        public string Message
        {
            get => GetProperty<string>();
            set => SetProperty<string>(value);
        }

        [ParseFieldName("Status")]
        public string Status
        {
            get => GetProperty<string>();
            set => SetProperty<string>(value);
        }

        [ParseFieldName("ErrorDetails")]
        public string ErrorDetails
        {
            get => GetProperty<string>();
            set => SetProperty<string>(value);
        }

        /// <summary>
        /// Holds UserDetailsObject references. Whether their own fields are populated depends on
        /// how the record was fetched.
        /// </summary>
        [ParseFieldName("UserList")]
        public IList<UserDetailsObject> UserList
        {
            get => GetProperty<IList<UserDetailsObject>>();
            set => SetProperty(value);
        }
    }
}
