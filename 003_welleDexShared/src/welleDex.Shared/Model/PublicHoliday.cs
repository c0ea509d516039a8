/*
 * A Parse-backed public holiday in the "PublicHolidays" class that maps a country text, a holiday
 * name and a date, with no derived values.
 */
using System;
using Parse;

namespace welleDex.Shared.Model
{
    [ParseClassNameAttribute("PublicHolidays")]
    public class PublicHolidayObject : ParseObject
    {
        [ParseFieldName("Country")]
        public string Country
        {
            get => GetProperty<string>();
            set => SetProperty<string>(value);
        }

        [ParseFieldName("HolidayName")]
        public string HolidayName
        {
            get => GetProperty<string>();
            set => SetProperty<string>(value);
        }

        /// <summary>
        /// The date is returned exactly as read, with no local-time conversion, unlike
        /// PushClient.LastSeenDate.
        /// </summary>
        [ParseFieldName("HolidayDate")]
        public DateTime HolidayDate
        {
            get => GetProperty<DateTime>();
            set => SetProperty(value);
        }
    }
}
