using Parse;
using System;
using System.Collections.Generic;

namespace welleDex.Shared.Model
{
    [ParseClassName("JobActivities")]
    public class JobActivitiesObject : ParseObject
    {
        [ParseFieldName("Name")]
        public string Name
        {
            get { return GetProperty<string>(); }
            set { SetProperty<string>(value); }
        }

        public string NameWithDifficulty
        {
            // String concatenation treats a null part as empty, so a missing Difficulty shows as
            // "Name ()" rather than failing.
            get { return Name + " (" + Difficulty + ")"; }
        }

        public string NameWithDescription
        {
            // A missing Description leaves a trailing " - " after the name.
            get { return Name + " - " + Description; }
        }

        public string NameWithDescriptionAndDifficulty
        {
            get { return Name + " (" + Difficulty + ") - " + Description; }
        }

        [ParseFieldName("Description")]
        public string Description
        {
            get { return GetProperty<string>(); }
            set { SetProperty<string>(value); }
        }

        [ParseFieldName("Measurement")]
        public string Measurement
        {
            get { return GetProperty<string>(); }
            set { SetProperty<string>(value); }
        }

        [ParseFieldName("MeasurementCategory")]
        public string MeasurementCategory
        {
            get { return GetProperty<string>(); }
            set { SetProperty<string>(value); }
        }

        [ParseFieldName("MeasurementDescription")]
        public string MeasurementDescription
        {
            get { return GetProperty<string>(); }
            set { SetProperty<string>(value); }
        }

        [ParseFieldName("RatesCode")]
        public RateCodesObject RatesCode
        {
            get { return GetProperty<RateCodesObject>(); }
            set { SetProperty<RateCodesObject>(value); }
        }

        public string RatesCodeName
        {
            // This getter and the two below read from the linked rate code and show "<unknown>"
            // when no rate code is linked.
            get { return RatesCode == null ? "<unknown>" : RatesCode.CodeName; }
        }

        public string RatesCodeMeasurement
        {
            get { return RatesCode == null ? "<unknown>" : RatesCode.MeasurementType; }
        }

        public string RatesCodeDescription
        {
            get { return RatesCode == null ? "<unknown>" : RatesCode.Description; }
        }

        public float RatesCodeAmount
        {
            // Returns 0 rather than a placeholder when no rate code is linked, because the result
            // is a number.
            get { return RatesCode != null ? RatesCode.RateAmount : 0; }
        }

        [ParseFieldName("BaseClientCompany")]
        public ClientCompanyObject BaseClientCompany
        {
            get { return GetProperty<ClientCompanyObject>(); }
            set { SetProperty<ClientCompanyObject>(value); }
        }

        public string ClientCompanyName
        {
            get { return BaseClientCompany == null ? "" : BaseClientCompany.CompanyName; }
        }

        [ParseFieldName("JobType")]
        public JobMastersTypeObject JobType
        {
            get { return GetProperty<JobMastersTypeObject>(); }
            set { SetProperty<JobMastersTypeObject>(value); }
        }

        public string JobTypeName
        {
            get { return JobType == null ? "<none>" : JobType.Name; }
        }

        [ParseFieldName("JobCategory")]
        public JobMastersCategoryObject JobCategory
        {
            get { return GetProperty<JobMastersCategoryObject>(); }
            set { SetProperty<JobMastersCategoryObject>(value); }
        }

        public string JobCategoryName
        {
            get { return JobCategory == null ? "<none>" : JobCategory.Name; }
        }

        [ParseFieldName("Difficulty")]
        public string Difficulty
        {
            get { return GetProperty<string>(); }
            set { SetProperty<string>(value); }
        }

        [ParseFieldName("Quantity")]
        public float Quantity
        {
            get { return GetProperty<float>(); }
            set { SetProperty<float>(value); }
        }

        [ParseFieldName("QuantityMeasurement")]
        public string QuantityMeasurement
        {
            get { return GetProperty<string>(); }
            set { SetProperty<string>(value); }
        }

        [ParseFieldName("RateProRata")]
        public bool RateProRata
        {
            get { return GetProperty<bool>(); }
            set { SetProperty<bool>(value); }
        }

        [ParseFieldName("RateIgnore")]
        public bool RateIgnore
        {
            get { return GetProperty<bool>(); }
            set { SetProperty<bool>(value); }
        }

        public string OutputQtyText
        {
            get
            {
                // Returns an empty string when no quantity measurement is set.
                if (!string.IsNullOrEmpty(QuantityMeasurement))
                {
                    // Only the exact uppercase value "EMPLOYEE" means a quantity per employee. Any
                    // other non-empty value reads as a total per day.
                    if (QuantityMeasurement == "EMPLOYEE")
                        return "QTY PER DAY, PER EMPLOYEE";
                    else
                        return "TOTAL QTY PER DAY";
                }
                else
                    return "";
            }
        }

        public string PayRateText
        {
            get
            {
                // Returns an empty string when no rate code is linked.
                if (RatesCode != null)
                {
                    // RateIgnore is checked first and overrides every measurement type.
                    if (RateIgnore)
                        return "IGNORED, EMPLOYEE RATE CODE IS APPLIED";
                    else if (RatesCode.MeasurementType.Equals("ACTIVITY"))
                        return "PER QTY, PER DAY, PER EMPLOYEE";
                    else if (RatesCode.MeasurementType.Equals("HOUR"))
                        return "HOURLY RATE, PER EMPLOYEE";
                    else if (RatesCode.MeasurementType.Equals("DAY"))
                    {
                        // RateProRata only changes the text for daily rates, and it is ignored for
                        // every other measurement type.
                        if (RateProRata)
                            return "DAILY RATE PRO-RATED TO QTY, PER EMPLOYEE";
                        else
                            return "DAILY RATE, PER EMPLOYEE";
                    }
                    else if (RatesCode.MeasurementType.Equals("MONTH"))
                        return "MONTHLY PAID EMPLOYEE";
                    else
                        return "PER " + RatesCode.MeasurementType + ", PER EMPLOYEE";
                }
                else
                    return "";
            }
        }

        public string CreatedDateTimeString
        {
            get
            {
                // Null or DateTime.MinValue is treated as unset and gives an empty string.
                // Otherwise the local time is written with an invariant yyyy-MM-dd HH:mm:ss.fff
                // pattern.
                if (CreatedAt == null || CreatedAt == DateTime.MinValue)
                    return "";
                else
                    return (CreatedAt.GetValueOrDefault().ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture));
            }
        }

        public string UpdatedDateTimeString
        {
            get
            {
                // Uses the same rules and format as CreatedDateTimeString, applied to UpdatedAt.
                if (UpdatedAt == null || UpdatedAt == DateTime.MinValue)
                    return "";
                else
                    return (UpdatedAt.GetValueOrDefault().ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture));
            }
        }

        [ParseFieldName("UseQtyManday")]
        public bool UseQtyManday
        {
            get { return GetProperty<bool>(); }
            set { SetProperty<bool>(value); }
        }
    }
}
