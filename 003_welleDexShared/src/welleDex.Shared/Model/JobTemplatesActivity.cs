/*
 * Defines a Parse-backed link record in "JobTemplatesActivities" that joins one job template to
 * one job activity and a client company. It flattens the activity's fields into read-only
 * properties that return fallback values when the activity pointer is null. It also formats the
 * Parse creation and update timestamps as local-time strings. JobTemplateActivityReportObject is a
 * plain holder for those flattened values, which JobTemplateObject.ActivitiesList fills in.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Parse;

namespace welleDex.Shared.Model
{
    [ParseClassNameAttribute("JobTemplatesActivities")]
    public class JobTemplatesActivityObject : ParseObject
    {
        [ParseFieldName("JobTemplate")]
        public JobTemplateObject JobTemplate
        {
            get => GetProperty<JobTemplateObject>();
            set => SetProperty(value);
        }

        /// <summary>
        /// Returns an empty string when the template pointer is null, so callers comparing ids get
        /// no match instead of an exception.
        /// </summary>
        public string JobTemplateObjectId
        {
            get
            {
                if (JobTemplate == null)
                    return "";
                return JobTemplate.ObjectId;
            }
        }

        [ParseFieldName("Activity")]
        public JobActivitiesObject JobActivity
        {
            get => GetProperty<JobActivitiesObject>();
            set => SetProperty(value);
        }

        /// <summary>
        /// A missing activity yields quantity 0. The string properties that follow yield an empty
        /// string when either the activity or its field is null.
        /// </summary>
        public float ActivityQuantity
        {
            get
            {
                return JobActivity?.Quantity ?? 0;
            }
        }

        public string ActivityQuantityMeasurement
        {
            get
            {
                return JobActivity?.QuantityMeasurement ?? "";
            }
        }

        public string ActivityMeasurement
        {
            get
            {
                return JobActivity?.Measurement ?? "";
            }
        }

        public string ActivityMeasurementCategory
        {
            get
            {
                return JobActivity?.MeasurementCategory ?? "";
            }
        }

        public string ActivityMeasurementDescription
        {
            get
            {
                return JobActivity?.MeasurementDescription ?? "";
            }
        }

        public string ActivityPayRateText
        {
            get
            {
                return JobActivity?.PayRateText ?? "";
            }
        }

        public string ActivityOutputQtyText
        {
            get
            {
                return JobActivity?.OutputQtyText ?? "";
            }
        }

        public string ActivityRatesCodeName
        {
            get
            {
                return JobActivity?.RatesCodeName ?? "";
            }
        }

        /// <summary>
        /// The name and description fall back to "&lt;unknown&gt;", while difficulty, job type and
        /// category fall back to an empty string. With an activity present, a null Name or
        /// Description is returned as null.
        /// </summary>
        public string ActivityName
        {
            get
            {
                if (JobActivity == null)
                    return "<unknown>";
                return JobActivity.Name;
            }
        }

        public string ActivityDescription
        {
            get
            {
                if (JobActivity == null)
                    return "<unknown>";
                return JobActivity.Description;
            }
        }

        public string ActivityDifficulty
        {
            get
            {
                if (JobActivity == null)
                    return "";
                return JobActivity.Difficulty;
            }
        }

        public string ActivityJobType
        {
            get
            {
                if (JobActivity == null)
                    return "";
                return JobActivity.JobTypeName;
            }
        }

        public string ActivityJobCategory
        {
            get
            {
                if (JobActivity == null)
                    return "";
                return JobActivity.JobCategoryName;
            }
        }

        [ParseFieldName("BaseClientCompany")]
        public ClientCompanyObject BaseClientCompany
        {
            get => GetProperty<ClientCompanyObject>();
            set => SetProperty(value);
        }

        public string CreatedDateTimeString
        {
            get
            {
                // A null timestamp or DateTime.MinValue both produce an empty string. Otherwise
                // the value is converted to local time and formatted with the invariant culture as
                // year-month-day and 24-hour time with milliseconds, so separators do not vary by
                // locale.
                if (CreatedAt == null || CreatedAt == DateTime.MinValue)
                    return "";
                return CreatedAt
                    .GetValueOrDefault()
                    .ToLocalTime()
                    .ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
            }
        }

        public string UpdatedDateTimeString
        {
            get
            {
                // Uses the same rules as CreatedDateTimeString, applied to the last update time.
                if (UpdatedAt == null || UpdatedAt == DateTime.MinValue)
                    return "";
                return UpdatedAt
                    .GetValueOrDefault()
                    .ToLocalTime()
                    .ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
            }
        }
    }

    /// <summary>
    /// A plain data holder with no Parse mapping. Its values are copies made by
    /// JobTemplateObject.ActivitiesList, so editing them never writes back to any stored record.
    /// </summary>
    public class JobTemplateActivityReportObject
    {
        public string ActivityName { get; set; }
        public float ActivityQuantity { get; set; }
        public string ActivityQuantityMeasurement { get; set; }
        public string ActivityMeasurement { get; set; }
        public string ActivityMeasurementCategory { get; set; }
        public string ActivityMeasurementDescription { get; set; }
        public string ActivityPayRateText { get; set; }
        public string ActivityOutputQtyText { get; set; }
        public string ActivityRatesCodeName { get; set; }
        public string ActivityDescription { get; set; }
        public string ActivityDifficulty { get; set; }
        public string ActivityJobType { get; set; }
        public string ActivityJobCategory { get; set; }
    }
}
