/*
 * Represents a work schedule record stored in Parse. Its stored fields cover work hours, break
 * length, tolerances and an expected start time, plus a normal-day flag and an overtime type link
 * for each weekday and for public holidays. All of them are read and written through ParseObject's
 * property bag. Unmapped read-only properties build display text from these fields and fall back
 * to fixed strings such as "N/A" or "Clocking" when data is missing. The end time shown depends on
 * ExpectedTimeTolerance, ExpectedStartTime, NormalHours and BreakMinutes together, so all four
 * must be set before that text means anything.
 */
using Parse;
using System;
using System.Collections.Generic;

namespace welleDex.Shared.Model
{
    [ParseClassName("EmployeeWorkSchedules")]
    public class EmployeeWorkScheduleObject : ParseObject
    {
        [ParseFieldName("BaseClientCompany")]
        public ClientCompanyObject BaseClientCompany
        {
            get { return GetProperty<ClientCompanyObject>(); }
            set { SetProperty<ClientCompanyObject>(value); }
        }

        /// <summary>
        /// Has no ParseFieldName, so it is never stored. It returns an empty string when no company
        /// is linked.
        /// </summary>
        public string ClientCompanyName
        {
            get
            {
                return BaseClientCompany != null ? BaseClientCompany.CompanyName : "";
            }
        }

        [ParseFieldName("Name")]
        public string Name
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

        [ParseFieldName("MaxWorkHours")]
        public float MaxWorkHours
        {
            get { return GetProperty<float>(); }
            set { SetProperty<float>(value); }
        }

        [ParseFieldName("NormalHours")]
        public float NormalHours
        {
            get { return GetProperty<float>(); }
            set { SetProperty<float>(value); }
        }

        [ParseFieldName("BreakMinutes")]
        public int BreakMinutes
        {
            get { return GetProperty<int>(); }
            set { SetProperty<int>(value); }
        }

        [ParseFieldName("ClockingTolerance")]
        public int ClockingTolerance
        {
            get { return GetProperty<int>(); }
            set { SetProperty<float>(value); }
        }

        [ParseFieldName("ExpectedTimeTolerance")]
        public string ExpectedTimeTolerance
        {
            get { return GetProperty<string>(); }
            set { SetProperty<string>(value); }
        }

        /// <summary>
        /// Returns the stored tolerance mode as it is, or "Clocking" when that value is null or
        /// empty, so the display never shows a blank mode.
        /// </summary>
        public string ExpectTimeToleranceText
        {
            get
            {
                if (ExpectedTimeTolerance != null && !string.IsNullOrEmpty(ExpectedTimeTolerance))
                {
                    return ExpectedTimeTolerance;
                }
                else
                {
                    return "Clocking";
                }
            }
        }

        [ParseFieldName("ExpectedStartTime")]
        public DateTime? ExpectedStartTime
        {
            get { return GetProperty<DateTime?>(); }
            set { SetProperty<DateTime?>(value); }
        }

        public string ExpectedStartTimeText
        {
            get
            {
                // A start time equal to DateTime.MinValue counts as unset, the same as null, and
                // both show "N/A". Otherwise the time is formatted with the current culture's
                // short time pattern.
                if (ExpectedStartTime.HasValue && ExpectedStartTime.Value > DateTime.MinValue)
                {
                    return ExpectedStartTime.Value.ToShortTimeString();
                }

                return "N/A";
            }
        }

        public string ExpectedEndTimeText
        {
            get
            {
                // The end time is computed only when the mode is "specified", compared after
                // ToLower so any letter case matches. Any other mode, including null, yields
                // "N/A".
                if (ExpectedTimeTolerance != null && ExpectedTimeTolerance.ToLower() == "specified")
                {
                    // GetValueOrDefault gives DateTime.MinValue for null, so this one comparison
                    // rules out both null and the MinValue marker before .Value is read.
                    if (ExpectedStartTime.GetValueOrDefault() > DateTime.MinValue)
                    {
                        // Converts break minutes to hours so they can be added to NormalHours. The
                        // division runs in double because integer division would turn 30 minutes
                        // into 0 hours instead of 0.5.
                        double breakMinUnit = (double)BreakMinutes / 60;
                        // For example, a start of 08:00 with NormalHours 8 and BreakMinutes 30
                        // gives 8 + 0.5 = 8.5 hours, so the end is 16:30.
                        DateTime endTime = ExpectedStartTime.Value.AddHours(NormalHours + breakMinUnit);

                        // The "t" format is the current culture's short time pattern, the same
                        // style ExpectedStartTimeText uses.
                        return string.Format("{0:t}", endTime);
                    }
                }

                return "N/A";
            }
        }

        [ParseFieldName("OvertimeAdjustLateOrEarly")]
        public bool OvertimeAdjustLateOrEarly
        {
            get { return GetProperty<bool>(); }
            set { SetProperty<bool>(value); }
        }

        [ParseFieldName("Archived")]
        public bool Archived
        {
            // Reads the field as nullable so that a record with no Archived value reports false.
            get { return GetProperty<bool?>() ?? false; }
            set { SetProperty<bool>(value); }
        }

        [ParseFieldName("ClockingNotRequired")]
        public bool ClockingNotRequired
        {
            get { return GetProperty<bool>(); }
            set { SetProperty<bool>(value); }
        }
        /// <summary>
        /// Each normal-day flag below marks one weekday, or public holidays, as a normal working
        /// day for this schedule.
        /// </summary>
        [ParseFieldName("NormalDaySaturday")]
        public bool NormalDaySaturday
        {
            get { return GetProperty<bool>(); }
            set { SetProperty<bool>(value); }
        }

        [ParseFieldName("NormalDaySunday")]
        public bool NormalDaySunday
        {
            get { return GetProperty<bool>(); }
            set { SetProperty<bool>(value); }
        }

        [ParseFieldName("NormalDayMonday")]
        public bool NormalDayMonday
        {
            get { return GetProperty<bool>(); }
            set { SetProperty<bool>(value); }
        }

        [ParseFieldName("NormalDayTuesday")]
        public bool NormalDayTuesday
        {
            get { return GetProperty<bool>(); }
            set { SetProperty<bool>(value); }
        }

        [ParseFieldName("NormalDayWednesday")]
        public bool NormalDayWednesday
        {
            get { return GetProperty<bool>(); }
            set { SetProperty<bool>(value); }
        }

        [ParseFieldName("NormalDayThursday")]
        public bool NormalDayThursday
        {
            get { return GetProperty<bool>(); }
            set { SetProperty<bool>(value); }
        }

        [ParseFieldName("NormalDayFriday")]
        public bool NormalDayFriday
        {
            get { return GetProperty<bool>(); }
            set { SetProperty<bool>(value); }
        }

        [ParseFieldName("NormalDayPublicHoliday")]
        public bool NormalDayPublicHoliday
        {
            get { return GetProperty<bool>(); }
            set { SetProperty<bool>(value); }
        }

        /// <summary>
        /// Each overtime type link below applies to one day of the week or to public holidays. Each
        /// can be set independently of the matching normal-day flag.
        /// </summary>
        [ParseFieldName("OvertimeTypeMonday")]
        public OvertimeTypeObject OvertimeTypeMonday
        {
            get { return GetProperty<OvertimeTypeObject>(); }
            set { SetProperty<OvertimeTypeObject>(value); }
        }

        [ParseFieldName("OvertimeTypeTuesday")]
        public OvertimeTypeObject OvertimeTypeTuesday
        {
            get { return GetProperty<OvertimeTypeObject>(); }
            set { SetProperty<OvertimeTypeObject>(value); }
        }

        [ParseFieldName("OvertimeTypeWednesday")]
        public OvertimeTypeObject OvertimeTypeWednesday
        {
            get { return GetProperty<OvertimeTypeObject>(); }
            set { SetProperty<OvertimeTypeObject>(value); }
        }

        [ParseFieldName("OvertimeTypeThursday")]
        public OvertimeTypeObject OvertimeTypeThursday
        {
            get { return GetProperty<OvertimeTypeObject>(); }
            set { SetProperty<OvertimeTypeObject>(value); }
        }

        [ParseFieldName("OvertimeTypeFriday")]
        public OvertimeTypeObject OvertimeTypeFriday
        {
            get { return GetProperty<OvertimeTypeObject>(); }
            set { SetProperty<OvertimeTypeObject>(value); }
        }

        [ParseFieldName("OvertimeTypeSaturday")]
        public OvertimeTypeObject OvertimeTypeSaturday
        {
            get { return GetProperty<OvertimeTypeObject>(); }
            set { SetProperty<OvertimeTypeObject>(value); }
        }

        [ParseFieldName("OvertimeTypeSunday")]
        public OvertimeTypeObject OvertimeTypeSunday
        {
            get { return GetProperty<OvertimeTypeObject>(); }
            set { SetProperty<OvertimeTypeObject>(value); }
        }

        [ParseFieldName("OvertimeTypePublicHoliday")]
        public OvertimeTypeObject OvertimeTypePublicHoliday
        {
            get { return GetProperty<OvertimeTypeObject>(); }
            set { SetProperty<OvertimeTypeObject>(value); }
        }

        [ParseFieldName("OvertimeNotAllowed")]
        public bool OvertimeNotAllowed
        {
            get { return GetProperty<bool>(); }
            set { SetProperty<bool>(value); }
        }

        [ParseFieldName("DayShift")]
        public bool DayShift
        {
            get { return GetProperty<bool>(); }
            set { SetProperty<bool>(value); }
        }

        [ParseFieldName("FlagFullDay")]
        public bool FlagFullDay
        {
            get { return GetProperty<bool>(); }
            set { SetProperty<bool>(value); }
        }
    }
}
