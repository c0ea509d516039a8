/*
 * Maps a row of the JobCardsActivities class in Parse to a typed object. Stored fields are read
 * and written through GetProperty and SetProperty under their keys. The properties without a field
 * attribute are computed on each read, either from those fields or from the linked activity, rates
 * code, job type and category objects. None of the computed strings stores anything. Each one
 * checks its linked object for null first and falls back to "<unknown>" for names, or to an empty
 * string for rate, difficulty and date text, so display code can bind to them without its own
 * checks.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Parse;

namespace welleDex.Shared.Model
{
    /// <summary>
    /// The Parse SDK uses this class name to map stored JobCardsActivities rows to this type.
    /// </summary>
    [ParseClassName("JobCardsActivities")]
    public class JobCardsActivityObject : ParseObject
    {
        [ParseFieldName("JobCard")]
        public JobCardsObject JobCard
        {
            get { return GetProperty<JobCardsObject>("JobCard"); }
            set { SetProperty<JobCardsObject>(value, "JobCard"); }
        }

        [ParseFieldName("Activity")]
        public JobActivitiesObject JobActivity
        {
            get { return GetProperty<JobActivitiesObject>("JobActivity"); }
            set { SetProperty<JobActivitiesObject>(value, "JobActivity"); }
        }

        /// <summary>
        /// Name and description fall back to the "&lt;unknown&gt;" placeholder when no activity is
        /// linked; the activity-derived texts further down return an empty string instead.
        /// </summary>
        public string ActivityName
        {
            get
            {
                if (JobActivity == null) return "<unknown>";
                return JobActivity.Name;
            }
        }

        public string ActivityDescription
        {
            get
            {
                if (JobActivity == null) return "<unknown>";
                return JobActivity.Description;
            }
        }

        /// <summary>
        /// Joins the activity's name and difficulty: a name of Weeding with a difficulty of Easy
        /// gives "Weeding (Easy)". With no linked activity the result is an empty string rather
        /// than "&lt;unknown&gt;".
        /// </summary>
        public string ActivityNameWithDifficulty
        {
            get
            {
                if (JobActivity == null) return "";
                return this.ActivityName + " (" + JobActivity.Difficulty + ")";
            }
        }

        public string ActivityRatesCodeName
        {
            get
            {
                if (JobActivity == null) return "";
                return JobActivity.RatesCodeName;
            }
        }

        public string ActivityRatesCodeMeasurement
        {
            get
            {
                if (JobActivity == null) return "";
                // Checks both levels of the link, so a missing activity and an activity without a
                // rates code both yield an empty string instead of dereferencing null.
                return JobActivity.RatesCode == null ? "" : JobActivity.RatesCode.MeasurementType;
            }
        }

        public string ActivityRatesCodePayRateText
        {
            get
            {
                if (JobActivity == null) return "";
                return JobActivity.PayRateText;
            }
        }

        public string ActivityNameWithDifficultyDescription
        {
            get
            {
                // The ?? also covers an activity that exists but whose combined text is null, so
                // callers get "<unknown>" in both cases.
                if (JobActivity != null) return JobActivity.NameWithDescriptionAndDifficulty ?? "<unknown>";
                return "<unknown>";
            }
        }

        [ParseFieldName("RatesCode")]
        public RateCodesObject RatesCode
        {
            get { return GetProperty<RateCodesObject>("RatesCode"); }
            set { SetProperty<RateCodesObject>(value, "RatesCode"); }
        }

        public string RatesCodeName
        {
            get
            {
                // Unlike the activity-based rate texts above, this reads the rates code linked
                // directly on this row.
                if (RatesCode == null) return "<unknown>";
                return RatesCode.CodeName;
            }
        }

        [ParseFieldName("JobType")]
        public JobMastersTypeObject JobType
        {
            get { return GetProperty<JobMastersTypeObject>("JobType"); }
            set { SetProperty<JobMastersTypeObject>(value, "JobType"); }
        }

        public string JobTypeName
        {
            get
            {
                if (JobType == null) return "<unknown>";
                return JobType.Name;
            }
        }

        [ParseFieldName("JobCategory")]
        public JobMastersCategoryObject JobCategory
        {
            get { return GetProperty<JobMastersCategoryObject>("JobCategory"); }
            set { SetProperty<JobMastersCategoryObject>(value, "JobCategory"); }
        }

        public string JobCategoryName
        {
            get
            {
                if (JobCategory == null) return "<unknown>";
                return JobCategory.Name;
            }
        }

        [ParseFieldName("Difficulty")]
        public string Difficulty
        {
            get { return GetProperty<string>("Difficulty"); }
            set { SetProperty<string>(value, "Difficulty"); }
        }
        
        [ParseFieldName("Measurement")]
        public string Measurement
        {
            get { return GetProperty<string>("Measurement"); }
            set { SetProperty<string>(value, "Measurement"); }
        }

        [ParseFieldName("MeasurementCategory")]
        public string MeasurementCategory
        {
            get { return GetProperty<string>("MeasurementCategory"); }
            set { SetProperty<string>(value, "MeasurementCategory"); }
        }

        [ParseFieldName("MeasurementDescription")]
        public string MeasurementDescription
        {
            get { return GetProperty<string>("MeasurementDescription"); }
            set { SetProperty<string>(value, "MeasurementDescription"); }
        }

        /// <summary>
        /// The quantities are stored as float fields, so fractional employee and day counts can be
        /// held.
        /// </summary>
        [ParseFieldName("EmployeesQty")]
        public float EmployeesQty
        {
            get { return GetProperty<float>("EmployeesQty"); }
            set { SetProperty<float>(value, "EmployeesQty"); }
        }

        [ParseFieldName("DaysQty")]
        public float DaysQty
        {
            get { return GetProperty<float>("DaysQty"); }
            set { SetProperty<float>(value, "DaysQty"); }
        }

        [ParseFieldName("Quantity")]
        public float Quantity
        {
            get { return GetProperty<float>("Quantity"); }
            set { SetProperty<float>(value, "Quantity"); }
        }

        [ParseFieldName("QuantityMeasurement")]
        public string QuantityMeasurement
        {
            get { return GetProperty<string>("QuantityMeasurement"); }
            set { SetProperty<string>(value, "QuantityMeasurement"); }
        }

        public string OutputQtyText
        {
            get
            {
                // Null or empty gives an empty string. The comparisons are exact and
                // case-sensitive: only "EMPLOYEE" gets the per-employee label, while "GROUP" and
                // any other non-empty value, including lower-case "employee", give "TOTAL QTY PER
                // DAY".
                if (!String.IsNullOrEmpty(QuantityMeasurement))
                {
                    if (QuantityMeasurement == "EMPLOYEE")
                        return "QTY PER DAY, PER EMPLOYEE";
                    else if (QuantityMeasurement == "GROUP")
                        return "TOTAL QTY PER DAY";
                    else
                        return "TOTAL QTY PER DAY";
                }
                else return "";
            }
        }
        
        public string PayRateText
        {
            get
            {
                if (RatesCode != null)
                {
                    // Equals compares ordinally and case-sensitively. ACTIVITY, HOUR, DAY and
                    // MONTH have fixed labels, and any other measurement type falls through to the
                    // generic form below.
                    if (RatesCode.MeasurementType.Equals("ACTIVITY"))
                        return "QTY PER DAY, PER EMPLOYEE";
                    else if (RatesCode.MeasurementType.Equals("HOUR"))
                        return "HOURLY RATE, PER EMPLOYEE";
                    else if (RatesCode.MeasurementType.Equals("DAY"))
                        return "DAILY RATE, PER EMPLOYEE";
                    else if (RatesCode.MeasurementType.Equals("MONTH"))
                        return "MONTHLY PAID EMPLOYEES";
                    // Builds the label from the raw type: WEEK gives "PER WEEK, PER EMPLOYEE", and
                    // lower-case hour gives "PER hour, PER EMPLOYEE".
                    return "PER " + RatesCode.MeasurementType + ", PER EMPLOYEE";
                }
                else return "";
            }
        }

        public string CreatedDateTimeString
        {
            get
            {
                // Treats both an absent timestamp and DateTime.MinValue as unset and shows a blank
                // for them. Any other value is converted to the machine's local time and formatted
                // with the invariant culture, so the pattern, including milliseconds, does not
                // change with the user's locale.
                if (!CreatedAt.HasValue || CreatedAt == DateTime.MinValue)
                    return "";
                else
                    return CreatedAt.GetValueOrDefault().ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
            }
        }

        public string UpdatedDateTimeString
        {
            get
            {
                // Same rules as the created-date text, applied to the last-update time.
                if (!UpdatedAt.HasValue || UpdatedAt == DateTime.MinValue)
                    return "";
                else
                    return UpdatedAt.GetValueOrDefault().ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
            }
        }

        [ParseFieldName("BaseClientCompany")]
        public ClientCompanyObject BaseClientCompany
        {
            get { return GetProperty<ClientCompanyObject>("BaseClientCompany"); }
            set { SetProperty<ClientCompanyObject>(value, "BaseClientCompany"); }
        }
   }

}
