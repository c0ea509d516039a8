/*
 * Maps the DeviceDetails Parse class and adds computed display values. Company, business unit and
 * last user names fall back to fixed text when the related object is missing. LastSeenDateTime is
 * read in local time, and an age band and text colour are derived from it.
 */
using System;
using Parse;

namespace welleDex.Shared.Model
{
    [ParseClassName("DeviceDetails")]
    public class DeviceDetailsObject : ParseObject
    {
        [ParseFieldName("assetName")]
        public string assetName
        {
            get { return GetProperty<string>(nameof(assetName)); }
            set { SetProperty(value, nameof(assetName)); }
        }

        [ParseFieldName("BaseClientCompany")]
        public ClientCompanyObject BaseClientCompany
        {
            get { return GetProperty<ClientCompanyObject>(nameof(BaseClientCompany)); }
            set { SetProperty(value, nameof(BaseClientCompany)); }
        }

        public string ClientCompanyName => BaseClientCompany?.CompanyName ?? "<error>";

        [ParseFieldName("BusinessUnit")]
        public BusinessUnitObject BusinessUnit
        {
            get { return GetProperty<BusinessUnitObject>(nameof(BusinessUnit)); }
            set { SetProperty(value, nameof(BusinessUnit)); }
        }

        public string BusinessUnitName => BusinessUnit?.BUName ?? "<error>";

        [ParseFieldName("lastUser")]
        public ParseUser LastUser
        {
            get { return GetProperty<ParseUser>(nameof(LastUser)); }
            set { SetProperty(value, nameof(LastUser)); }
        }

        public string LastUserName => LastUser?.Username ?? "<unknown>";

        [ParseFieldName("LastSeenDateTime")]
        public DateTime? LastSeenDateTime
        {
            // Converted to local time on every read, while the setter stores the value exactly as
            // given.
            get { return GetProperty<DateTime?>(nameof(LastSeenDateTime))?.ToLocalTime(); }
            set { SetProperty(value, nameof(LastSeenDateTime)); }
        }

        /// <summary>
        /// Counts whole days since last seen, truncated toward zero, so a device seen 50 hours ago
        /// gives 2 and stays in 0 - 2. A device never seen counts as int.MaxValue and falls in the
        /// oldest band. A last-seen time in the future gives zero or less, which also reads as 0 -
        /// 2.
        /// </summary>
        private int LastSeenDays => LastSeenDateTime == null ? int.MaxValue : (int)(DateTime.Now - LastSeenDateTime.Value).TotalDays;

        // Same day ranges as the dashboard chart groups (DataGroupForChart.DaysRangeName)
        public string LastSeenDaysRangeName => LastSeenDays <= 2 ? "0 - 2" : LastSeenDays <= 7 ? "3 - 7" : LastSeenDays <= 40 ? "8 - 40" : "Older than 40";

        /// <summary>
        /// Uses the same 2- and 7-day limits as the range name. Days 3 to 7 share the second
        /// colour, and anything above 7, including a device never seen, gets the third.
        /// </summary>
        public string LastSeenAgeTextColor => LastSeenDays <= 2 ? "#0aca91" : LastSeenDays <= 7 ? "#FFF79646" : "#ff5252";
    }
}
