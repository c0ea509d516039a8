/*
 * Models a log entry stored in the Parse class named in the attribute. It holds a level, code,
 * free-text data, source and description, plus the user and device the entry came from. Stored
 * fields go through ParseObject's property bag. Read-only helpers turn the user and device links
 * into names and the timestamp into local date and time strings. The date and time helpers fall
 * back to the server's CreatedAt when LogTimeStamp was never set, so entries without an explicit
 * timestamp still display.
 */
using Parse;
using System;
using System.Globalization;

namespace welleDex.Shared.Model
{
    [ParseClassName("zEventLogs")]
    public class EventLogObject : ParseObject
    {
        [ParseFieldName("Level")]
        public string Level
        {
            get { return GetProperty<string>(); }
            set { SetProperty<string>(value); }
        }

        [ParseFieldName("Code")]
        public int Code
        {
            get { return GetProperty<int>(); }
            set { SetProperty<int>(value); }
        }


        [ParseFieldName("Data")]
        public string Data
        {
            get { return GetProperty<string>(); }
            set { SetProperty<string>(value); }
        }

        [ParseFieldName("Source")]
        public string Source
        {
            get { return GetProperty<string>(); }
            set { SetProperty<string>(value); }
        }

        [ParseFieldName("Description")]
        public string Description
        {
            get { return GetProperty<string>(); }
            set { SetProperty<string>(value); }
        }

        [ParseFieldName("DeviceType")]
        public string DeviceType
        {
            get { return GetProperty<string>(); }
            set { SetProperty<string>(value); }
        }

        [ParseFieldName("DeviceInstallationId")]
        public string DeviceInstallationId
        {
            get { return GetProperty<string>(); }
            set { SetProperty<string>(value); }
        }

        [ParseFieldName("OriginatingUser")]
        public ParseUser OriginatingUser
        {
            get { return GetProperty<ParseUser>(); }
            set { SetProperty<ParseUser>(value); }
        }

        public string Username
        {
            // Shows "<unknown>" when no user is linked.
            get { return OriginatingUser != null ? OriginatingUser.Username : "<unknown>"; }
        }

        /// <summary>
        /// This plain id string and deviceObjIdRef below sit beside the OriginatingUser and
        /// OriginatingDevice links. Setting one does not set the other.
        /// </summary>
        [ParseFieldName("originatingUserId")]
        public string originatingUserId
        {
            get { return GetProperty<string>(); }
            set { SetProperty<string>(value); }
        }

        [ParseFieldName("deviceObjIdRef")]
        public string deviceObjIdRef
        {
            get { return GetProperty<string>(); }
            set { SetProperty<string>(value); }
        }

        [ParseFieldName("OriginatingDevice")]
        public DeviceDetailsObject OriginatingDevice
        {
            get { return GetProperty<DeviceDetailsObject>(); }
            set { SetProperty<DeviceDetailsObject>(value); }
        }

        public string DeviceName
        {
            // Takes assetName from the linked device record and falls back to "<unknown>" when
            // none is linked.
            get { return OriginatingDevice != null ? OriginatingDevice.assetName : "<unknown>"; }
        }

        [ParseFieldName("LogTimeStamp")]
        public DateTime LogTimeStamp
        {
            get { return GetProperty<DateTime>(); }
            set { SetProperty<DateTime>(value); }
        }

        /// <summary>
        /// Converts to local time before taking the date, so an entry close to midnight UTC can
        /// land on the neighbouring local day.
        /// </summary>
        public DateTime LogTimeStampDate { get { return LogTimeStamp.ToLocalTime().Date; } }
        public string LogTimeStampString
        {
            get
            {
                // DateTime.MinValue marks an unset timestamp and yields an empty string. A set
                // timestamp is shown with the current culture's short date pattern, so the output
                // changes with the machine's locale.
                return LogTimeStamp != DateTime.MinValue ?
                    (LogTimeStamp.ToLocalTime().ToShortDateString()) : "";
            }
        }

        public string LogTimeStampDateString
        {
            get
            {
                // A fixed yyyy-MM-dd format with the invariant culture gives strings that sort in
                // the same order as the dates they represent.
                if (LogTimeStamp != DateTime.MinValue)
                    return (LogTimeStamp.ToLocalTime().ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
                else if (CreatedAt != null && CreatedAt != DateTime.MinValue)
                    return (CreatedAt.Value.ToLocalTime().ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
                else
                    return "";
            }
        }

        public string LogTimeStampTimeString
        {
            get
            {
                // Uses the same fallback order as the date string: LogTimeStamp, then CreatedAt,
                // then an empty string. Milliseconds are kept, giving output such as 14:05:09.123.
                if (LogTimeStamp != DateTime.MinValue)
                    return (LogTimeStamp.ToLocalTime().ToString("HH:mm:ss.fff", CultureInfo.InvariantCulture));
                else if (CreatedAt != null && CreatedAt != DateTime.MinValue)
                    return (CreatedAt.Value.ToLocalTime().ToString("HH:mm:ss.fff", CultureInfo.InvariantCulture));
                else
                    return "";
            }
        }

        public string CreatedDateTimeString
        {
            get
            {
                // Uses only CreatedAt and ignores LogTimeStamp, so it shows when the server stored
                // the entry.
                if (CreatedAt != null && CreatedAt != DateTime.MinValue)
                    return (CreatedAt.Value.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture));
                else
                    return "";
            }
        }
    }
}
