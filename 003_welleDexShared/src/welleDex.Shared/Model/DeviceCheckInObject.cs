/*
 * Maps a Parse "DeviceCheckIns" object that records a device's status report: power, temperature,
 * battery, mode, time and last known location. Stored fields go through GetProperty and
 * SetProperty. The computed properties parse or format them for display and replace missing values
 * with placeholders such as "<unknown>", "N/A" or an empty string.
 */
using System;
using System.Globalization;

using Parse;

namespace welleDex.Shared.Model
{
    [ParseClassName("DeviceCheckIns")]
    public class DeviceCheckInObject : ParseObject
    {
        [ParseFieldName("Device")] 
        public DeviceDetailsObject Device
        {
            get => GetProperty<DeviceDetailsObject>();
            set => SetProperty(value);
        }

        public string DeviceName => Device != null ? Device.assetName : "<unknown>";

        [ParseFieldName("PowerStatus")]
        public string PowerStatus
        {
            get => GetProperty<string>();
            set => SetProperty(value);
        }
        
        [ParseFieldName("deviceTemp")]
        public string DeviceTemp
        {
            get => GetProperty<string>();
            set => SetProperty(value);
        }

        /// <summary>
        /// Temperature is stored as text and parsed here with invariant culture, so "36.5" gives
        /// 36.5. Any conversion failure, such as "abc", is caught and gives 0, so 0 cannot be told
        /// apart from a real reading of zero.
        /// </summary>
        public double DeviceTempValue
        {
            get
            {
                try
                {
                    return Convert.ToDouble(DeviceTemp, CultureInfo.InvariantCulture);
                }
                catch (Exception)
                {
                    return 0;
                }
            }
        }
        
        [ParseFieldName("CheckInMode")]
        public string CheckInMode
        {
            get => GetProperty<string>();
            set => SetProperty(value);
        }
        
        [ParseFieldName("CheckInTimeStamp")]
        public DateTime CheckInTimeStamp
        {
            get => GetProperty<DateTime>();
            set => SetProperty(value);
        }

        /// <summary>
        /// "{0:G}" formats with the current culture's short date and long time, after conversion to
        /// local time. DateTime.MinValue gives an empty string.
        /// </summary>
        public string CheckInTimeStampString => CheckInTimeStamp != DateTime.MinValue 
            ? string.Format("{0:G}",CheckInTimeStamp.ToLocalTime()) : "";

        public string CreatedDateTimeString => CreatedAt != null && CreatedAt != DateTime.MinValue 
            ? ((DateTime) CreatedAt).ToLocalTime()
            .ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture) : "";

        [ParseFieldName("BatteryLevel")]
        public int BatteryLevel
        {
            get => GetProperty<int>();
            set => SetProperty(value);
        }

        [ParseFieldName("LastKnownLocationTimeStamp")]
        public DateTime? LastKnownLocationTimeStamp
        {
            // The stored value is read as a plain DateTime, so this nullable property always has a
            // value, and a missing timestamp shows up as DateTime.MinValue.
            get => GetProperty<DateTime>();
            set => SetProperty(value);
        }

        /// <summary>
        /// "{0:g}" uses the current culture's short date and short time. DateTime.MinValue gives
        /// "N/A".
        /// </summary>
        public string LastKnowLocationTimeStampString => LastKnownLocationTimeStamp != DateTime.MinValue 
            ? string.Format("{0:g}",((DateTime) LastKnownLocationTimeStamp).ToLocalTime()) : "N/A";
        
        [ParseFieldName("LastKnownLocation")]
        public ParseGeoPoint LastKnownLocation
        {
            get => GetProperty<ParseGeoPoint>();
            set => SetProperty(value);
        }
        
        /// <summary>
        /// A latitude or a longitude of exactly 0 counts as no location and gives "N/A". The en-US
        /// culture keeps a dot as the decimal separator, so the comma between the two values stays
        /// unambiguous.
        /// </summary>
        public string LastKnownLocationString => LastKnowLatitude.Equals(0) ||  LastKnowLongitude.Equals(0)? "N/A" 
            : LastKnownLocation.Latitude.ToString(CultureInfo.GetCultureInfo("en-US")) + ", " + 
              LastKnownLocation.Longitude.ToString(CultureInfo.GetCultureInfo("en-US"));

        /// <summary>
        /// Builds a Google Maps place address from the same coordinates and the same zero check,
        /// giving an empty string when there is no location.
        /// </summary>
        public string LocationGoogleLink => LastKnowLatitude.Equals(0) || LastKnowLongitude.Equals(0) ? "" :
            "https://www.google.com/maps/place/" + 
            LastKnownLocation.Latitude.ToString(CultureInfo.GetCultureInfo("en-US")) + "," +
            LastKnownLocation.Longitude.ToString(CultureInfo.GetCultureInfo("en-US"));

        /// <summary>
        /// These read LastKnownLocation directly, and the two location strings above depend on them
        /// for their zero check.
        /// </summary>
        public double LastKnowLatitude => LastKnownLocation.Latitude;

        public double LastKnowLongitude => LastKnownLocation.Longitude;
    }
}
