using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using Parse;

namespace welleDex.Shared.Model
{
    /// <summary>
    /// Employee Activities class for linking employees to various Job Cards.
    /// </summary>
    [ParseClassName("EmployeeActivities")]
    public class EmployeeActivityObject : ParseObject
    {
        [ParseFieldName("BaseClientCompany")]
        public ClientCompanyObject BaseClientCompany
        {
            get { return GetProperty<ClientCompanyObject>(); }
            set { SetProperty(value); }
        }
        public string ClientCompanyName
        {
            get
            {
                // The null-conditional chain covers both a missing company and a missing
                // CompanyName, and either case yields the "<error>" marker.
                return BaseClientCompany?.CompanyName ?? "<error>";
            }
        }

        [ParseFieldName("BusinessUnit")]
        public BusinessUnitObject BusinessUnit
        {
            get { return GetProperty<BusinessUnitObject>(); }
            set { SetProperty(value); }
        }
        public string BusinessUnitName
        {
            get
            {
                // A null BusinessUnit gives an empty string rather than a marker, while a null
                // BUName on an existing unit is returned as null.
                return BusinessUnit == null ? "" : BusinessUnit.BUName;
            }
        }

        [ParseFieldName("Employee")]
        public EmployeeObject Employee
        {
            get { return GetProperty<EmployeeObject>(); }
            set { SetProperty(value); }
        }

        public string EmployeeNumber
        {
            get
            {
                // Returns an empty string both when there is no employee and when the employee has
                // no number.
                return Employee?.EmployeeNumber ?? "";
            }
        }

        public string EmployeeName
        {
            get
            {
                // String concatenation treats a null name part as empty, so an employee with no
                // last name yields the first name followed by a trailing space.
                return Employee != null ? Employee.FirstName + " " + Employee.LastName : "<none>";
            }
        }

        public string EmployeeNumberWithFullName
        {
            get
            {
                return Employee != null ? Employee.EmployeeNumberWithFullName : "<none>";
            }
        }

        public string EmployeeFullNameWithNumber
        {
            get
            {
                // Composed from EmployeeName and EmployeeNumber in the form "First Last (number)",
                // so an employee with no number ends in "()".
                return Employee != null ? EmployeeName + " (" + EmployeeNumber + ")" : "<none>";
            }
        }

        public ObservableCollection<GroupsObject> GroupsCollection
        {
            get
            {
                // Builds a new collection from Employee.Groups on every read, so adding or
                // removing items on the result does not change the employee. A missing employee or
                // groups list gives an empty collection.
                return Employee == null || Employee.Groups == null ? new ObservableCollection<GroupsObject>() : new ObservableCollection<GroupsObject>(Employee.Groups);
            }
        }

        public List<string> GroupsList
        {
            get
            {
                // Projects each group's Name into a list, and gives an empty list when the
                // employee has no groups.
                return GroupsCollection == null || GroupsCollection.Count <= 0 ? new List<string>() : GroupsCollection.Select(group => group.Name).ToList();
            }
        }

        public string EmployeeAssignedGroups
        {
            get
            {
                return Employee != null ? Employee.AssignedGroupsNames : "";
            }
        }

        [ParseFieldName("JobCard")]
        public JobCardsObject JobCard
        {
            get { return GetProperty<JobCardsObject>(); }
            set { SetProperty(value); }
        }
        public int JobCardNumber
        {
            // Returns 0 when no job card is linked, so callers see the same value for "no job
            // card" as for a job card numbered 0.
            get { return JobCard != null ? JobCard.JobCardNumber : 0; }
        }
        public string JobCardNumberText
        {
            get
            {
                // D5 pads the number with leading zeros to five digits, so 42 becomes "00042",
                // while a number with more than five digits is shown in full.
                return JobCard != null ? string.Format("{0:D5}", JobCard.JobCardNumber) : "N/A";
            }
        }
        public string JobCardName
        {
            get
            {
                return JobCard != null ? JobCard.JobName : "N/A";
            }
        }
        public string JobCardNumberNameText
        {
            get
            {
                // Uses the same padding followed by the job name, so job card 42 shows as "00042 -
                // " plus the name.
                return JobCard != null ? string.Format("{0:D5} - {1}", JobCard.JobCardNumber, JobCardName) : "N/A";
            }
        }
        public string JobCardStartDateText
        {
            get
            {
                // DateTime.MinValue is treated as "no date set", and the "d" format uses the
                // current culture's short date pattern.
                return JobCard != null && JobCard.StartDate != DateTime.MinValue ? 
                    string.Format("{0:d}", JobCard.StartDate) : 
                    "N/A";
            }
        }
        public string JobCardEndDateText
        {
            get
            {
                // Applies the same MinValue rule as the start date, but to the job card's
                // ExpectedEndDate.
                return JobCard != null && JobCard.ExpectedEndDate != DateTime.MinValue ? 
                    string.Format("{0:d}", JobCard.ExpectedEndDate) : 
                    "N/A";
            }
        }
        public string JobCardLocation
        {
            get
            {
                return JobCard != null ? JobCard.LocationName : "N/A";
            }
        }
        public string JobCardType
        {
            get
            {
                return JobCard != null ? JobCard.JobTypeName : "N/A";
            }
        }
        public string JobCardCategory
        {
            get
            {
                return JobCard != null ? JobCard.JobCategoryName : "N/A";
            }
        }

        [ParseFieldName("Activity")]
        public JobActivitiesObject JobActivity
        {
            get { return GetProperty<JobActivitiesObject>(); }
            set { SetProperty(value); }
        }
        public string ActivityName
        {
            get
            {
                return JobActivity != null ? JobActivity.Name : "<none>";
            }
        }
        public string ActivityDescription
        {
            get
            {
                return JobActivity != null ? JobActivity.Description : "<none>";
            }
        }
        public string ActivityNameWithDescription
        {
            get
            {
                // Joins the activity name and description with " - ", reading Description directly
                // rather than through ActivityDescription.
                return JobActivity != null ? ActivityName + " - " + JobActivity.Description : "<none>";
            }
        }
        public string ActivityNameWithDifficulty
        {
            get
            {
                // Appends the difficulty of the linked activity, not this record's own Difficulty
                // field, in the form "name (difficulty)".
                return JobActivity != null ? ActivityName + " (" + JobActivity.Difficulty + ")" : "<none>";
            }
        }
        public string ActivityRatesCodeName
        {
            get
            {
                return JobActivity == null ? "" : JobActivity.RatesCodeName;
            }
        }
        public string ActivityRatesCodeMeasurement
        {
            get
            {
                // The null-conditional operator guards JobActivity and its RatesCode at once, and
                // either being null gives an empty string.
                return JobActivity?.RatesCode == null ? "" : JobActivity.RatesCode.MeasurementType;
            }
        }
        public string ActivityRatesCodePayRateText
        {
            get
            {
                return JobActivity == null ? "" : JobActivity.PayRateText;
            }
        }

        public string ActivityNameWithDifficultyDescription
        {
            get
            {
                return JobActivity?.NameWithDescriptionAndDifficulty ?? "<unknown>";
            }
        }

        [ParseFieldName("RatesCode")]
        public RateCodesObject RatesCode
        {
            get { return GetProperty<RateCodesObject>(); }
            set { SetProperty(value); }
        }
        public string RatesCodeName
        {
            get
            {
                // Only this rate-code passthrough falls back to "<unknown>", while the other
                // rate-code properties below fall back to an empty string.
                return RatesCode != null ? RatesCode.CodeName : "<unknown>";
            }
        }
        public string RatesCodeMeasurement
        {
            get
            {
                return RatesCode != null ? RatesCode.MeasurementType : "";
            }
        }
        public string PahRatesEnterpriseCode
        {
            get
            {
                return RatesCode != null ? RatesCode.PAHEnterpriseCode : "";
            }
        }
        public string CpRatesActivity
        {
            get
            {
                return RatesCode != null ? RatesCode.CPActivity : "";
            }
        }
        public string CpRatesField
        {
            get
            {
                return RatesCode != null ? RatesCode.CPField : "";
            }
        }

        [ParseFieldName("JobType")]
        public JobMastersTypeObject JobType
        {
            get { return GetProperty<JobMastersTypeObject>(); }
            set { SetProperty(value); }
        }
        public string JobTypeName
        {
            get
            {
                return JobType != null ? JobType.Name : "<unknown>";
            }
        }

        [ParseFieldName("JobCategory")]
        public JobMastersCategoryObject JobCategory
        {
            get { return GetProperty<JobMastersCategoryObject>(); }
            set { SetProperty(value); }
        }
        public string JobCategoryName
        {
            get
            {
                return JobCategory != null ? JobCategory.Name : "<unknown>";
            }
        }

        /// <summary>
        /// Difficulty and the measurement fields below are stored on this record itself, separate
        /// from the values on the linked activity and rate code.
        /// </summary>
        [ParseFieldName("Difficulty")]
        public string Difficulty
        {
            get { return GetProperty<string>(); }
            set { SetProperty(value); }
        }

        [ParseFieldName("Measurement")]
        public string Measurement
        {
            get { return GetProperty<string>(); }
            set { SetProperty(value); }
        }

        [ParseFieldName("MeasurementCategory")]
        public string MeasurementCategory
        {
            get { return GetProperty<string>(); }
            set { SetProperty(value); }
        }

        [ParseFieldName("MeasurementDescription")]
        public string MeasurementDescription
        {
            get { return GetProperty<string>(); }
            set { SetProperty(value); }
        }

        [ParseFieldName("ExpectedQuantity")]
        public float ExpectedQuantity
        {
            get { return GetProperty<float>(); }
            set { SetProperty(value); }
        }

        [ParseFieldName("ActualQuantity")]
        public float ActualQuantity
        {
            get { return GetProperty<float>(); }
            set { SetProperty(value); }
        }

        public string ActualQuantityText
        {
            get
            {
                // N2 formats the value with two decimals and group separators in the current
                // culture, so 1234.5 shows as "1,234.50" under an English culture.
                return string.Format("{0:N2}", ActualQuantity);
            }
        }

        [ParseFieldName("QuantityMeasurement")]
        public string QuantityMeasurement
        {
            get { return GetProperty<string>(); }
            set { SetProperty(value); }
        }

        public string OutputQtyText
        {
            get
            {
                // The comparison is case-sensitive: only the exact value "EMPLOYEE" gives the
                // per-employee label, and any other non-empty value is read as a total.
                if (!string.IsNullOrEmpty(QuantityMeasurement))
                {
                    if (QuantityMeasurement == "EMPLOYEE")
                    {
                        return "QTY PER DAY, PER EMPLOYEE";
                    }

                    return "TOTAL QTY PER DAY";
                }
                return "";
            }
        }

        public string PayRateText
        {
            get
            {
                // Each check is a case-sensitive ordinal comparison. An unmatched type such as
                // "METRE" falls through to the generic form "PER METRE, PER EMPLOYEE".
                if (RatesCode != null && !string.IsNullOrEmpty(RatesCode.MeasurementType))
                {
                    if (RatesCode.MeasurementType.Equals("ACTIVITY"))
                    {
                        return "QTY PER DAY, PER EMPLOYEE";
                    }

                    if (RatesCode.MeasurementType.Equals("HOUR"))
                    {
                        return "HOURLY RATE, PER EMPLOYEE";
                    }

                    if (RatesCode.MeasurementType.Equals("DAY"))
                    {
                        return "DAILY RATE, PER EMPLOYEE";
                    }

                    if (RatesCode.MeasurementType.Equals("MONTH"))
                    {
                        return "MONTHLY PAID EMPLOYEES";
                    }

                    return "PER " + RatesCode.MeasurementType + ", PER EMPLOYEE";
                }

                return "";
            }
        }
         
        /// <summary>
        /// WorkDate is kept as a string and is independent of StartDateTime.
        /// </summary>
        [ParseFieldName("WorkDate")]
        public string WorkDate
        {
            get { return GetProperty<string>(); }
            set { SetProperty(value); }
        }

        [ParseFieldName("StartDateTime")]
        public DateTime StartDateTime
        {
            get { return GetProperty<DateTime>(); }
            set { SetProperty(value); }
        }
        public DateTime StartDate
        {
            // Takes the date part of StartDateTime as stored, without converting to local time
            // first. The text properties further down convert to local time before formatting,
            // which can show a different day.
            get { return StartDateTime.Date; }
        }
        public string StartDateText
        {
            get { return string.Format("{0:d}", StartDate); }
        }

        [ParseFieldName("Location")]
        public LocationsObject Location
        {
            get { return GetProperty<LocationsObject>(); }
            set { SetProperty(value); }
        }

        public string LocationName
        {
            get
            {
                // Shows the location as "name (type)".
                return Location != null ? Location.Name + " (" + Location.Type + ")" : "<unknown>";
            }
        }

        public string CreatedDateTimeString
        {
            get 
            { 
                // CreatedAt is nullable, and both null and MinValue give an empty string.
                // Otherwise the value is converted to local time and formatted with the invariant
                // culture, so the pattern, including milliseconds, does not depend on the user's
                // locale.
                return (CreatedAt == null || CreatedAt == DateTime.MinValue) ? 
                       "" : 
                       ((DateTime)CreatedAt).ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
            }
        }

        public string UpdatedDateTimeString
        {
            get 
            { 
                return (UpdatedAt == null || UpdatedAt == DateTime.MinValue) ? 
                       "" : 
                       ((DateTime)UpdatedAt).ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
            }
        }

        [ParseFieldName("DeletedRecord")] 
        public bool DeletedRecord
        {
            get { return GetProperty<bool>(); }
            set { SetProperty(value); }
        }

        [ParseFieldName("DeleteNote")]
        public string DeleteNote
        {
            get { return GetProperty<string>(); }
            set { SetProperty(value); }
        }

        [ParseFieldName("CaptureMethod")]
        public string CaptureMethod
        {
            get { return GetProperty<string>(); }
            set { SetProperty(value); }
        }

        [ParseFieldName("CapturedByUserDetails")]
        public UserDetailsObject CapturedByUserDetails
        {
            get { return GetProperty<UserDetailsObject>(); }
            set { SetProperty(value); }
        }

        [ParseFieldName("ScannedByEmployee")]
        public EmployeeObject ScannedByEmployee
        {
            get { return GetProperty<EmployeeObject>(); }
            set { SetProperty(value); }
        }

        public string CapturedByUserName
        {
            get
            {
                // Prefers the scanning employee, then the capturing user's profile name, and uses
                // "<unknown>" only when neither is set.
                return ScannedByEmployee != null ? ScannedByEmployee.EmployeeNumberWithFullName 
                       : CapturedByUserDetails != null ? 
                       CapturedByUserDetails.ProfileName 
                       : "<unknown>";
            }
        }

        public string CaptureDateTime
        {
            get 
            { 
                // A null CreatedAt becomes DateTime.MinValue before conversion, and "g" gives the
                // short date plus the short time in the current culture.
                return string.Format("{0:g}", CreatedAt.GetValueOrDefault().ToLocalTime()); 
            }
        }

        public string CaptureTimeText
        {
            get
            {
                // Existing records captured with older executables will NOT have a capture method on the object so they
                // will default to null, so we need to compare the "string instance" to "SCANNED"

                bool scanning = string.Equals(CaptureMethod, "SCANNED");
                // A record that was not scanned shows only the date it was created, while a
                // scanned record shows the date and time of StartDateTime.
                if (!scanning)
                {
                    return string.Format("{0:d}", CreatedAt.GetValueOrDefault().ToLocalTime());
                }

                return string.Format("{0:g}", StartDateTime.ToLocalTime());
            }
        }

        public string StartDateTimeText
        {
            get
            {
                // Existing records captured with older executables will NOT have a capture method on the object so they
                // will default to null, so we need to compare the "string instance" to "SCANNED"

                bool scanning = string.Equals(CaptureMethod, "SCANNED");
                if (!scanning)
                {
                    // For records that were not scanned, only the local date of StartDateTime is
                    // shown. Scanned records add the time of day.
                    return string.Format("{0:d}", StartDateTime.ToLocalTime());
                }

                return string.Format("{0:g}", StartDateTime.ToLocalTime());
            }
        }

        [ParseFieldName("ModifiedByUser")]
        public ParseUser ModifiedByUser
        {
            get { return GetProperty<ParseUser>(); }
            set { SetProperty(value); }
        }

        [ParseFieldName("ModifiedByUserDetails")]
        public UserDetailsObject ModifiedByUserDetails
        {
            get { return GetProperty<UserDetailsObject>(); }
            set { SetProperty(value); }
        }

        public string ModifiedByUserName
        {
            get
            {
                return ModifiedByUserDetails != null ? ModifiedByUserDetails.ProfileName : "N/A";
            }
        }

        public string ModifiedDateTime
        {
            get
            {
                // The update time is shown only when ModifiedByUserDetails is set, so a record
                // whose UpdatedAt is set but has no modifying user still shows "N/A".
                return ModifiedByUserDetails != null ? string.Format("{0:g}", UpdatedAt.GetValueOrDefault().ToLocalTime()) : "N/A";
            }
        }

        [ParseFieldName("AttendanceRecord")]
        public AttendanceRecordObject AttendanceRecord
        {
            get { return GetProperty<AttendanceRecordObject>(); }
            set { SetProperty(value); }
        }

        /// <summary>
        /// Unlike the other fields, this one is stored under a lower-camel-case Parse name, and
        /// queries must use that exact name.
        /// </summary>
        [ParseFieldName("deviceObjIdRef")]
        public string DeviceObjIdRef
        {
            get { return GetProperty<string>(); }
            set { SetProperty(value); }
        }
       
        [ParseFieldName("DeviceUsed")]
        public DeviceDetailsObject DeviceUsed
        {
            get { return GetProperty<DeviceDetailsObject>(); }
            set { SetProperty(value); }
        }
        public string DeviceAssetName
        {
            get
            {
                // Returns the device's assetName, or "<unknown>" when there is no device or the
                // device has no asset name.
                return DeviceUsed?.assetName ?? "<unknown>";
            }
        }
        public string DeviceAssetNameWithBu
        {
            get
            {
                // Needs both a device and the device's business unit, otherwise it gives
                // "<manual>". WorkedOutOfBusinessUnit tests for that exact text, so the two must
                // stay in step.
                return DeviceUsed != null && DeviceUsed.BusinessUnit != null
                    ? DeviceAssetName + " - " + DeviceUsed.BusinessUnitName
                    : "<manual>";
            }
        }

        [ParseFieldName("WorkedInBusinessUnit")]
        public BusinessUnitObject WorkedInBusinessUnit
        {
            get { return GetProperty<BusinessUnitObject>(); }
            set { SetProperty(value); }
        }

        public BusinessUnitObject WorkedInBusinessUnitAdjusted
        {
            get
            {
                // The explicit WorkedInBusinessUnit wins, then the device's unit, then the
                // record's own BusinessUnit. A device that has no unit gives null here without
                // falling back to BusinessUnit.
                if (WorkedInBusinessUnit != null)
                {
                    return WorkedInBusinessUnit;
                }

                return DeviceUsed != null ? 
                    DeviceUsed.BusinessUnit : BusinessUnit;
            }
        }
        public string WorkedInBusinessUnitName
        {
            get
            {
                // Returns an empty string when no unit can be resolved from the chain in
                // WorkedInBusinessUnitAdjusted.
                return WorkedInBusinessUnitAdjusted == null ?
                    "" : WorkedInBusinessUnitAdjusted.BUName;
            }
        }

        public bool WorkedInFromExternalCompany
        {
            get
            {
                // Companies are compared by ObjectId rather than by reference, so two separately
                // loaded copies of the same company count as equal.
                return WorkedInBusinessUnit != null && BaseClientCompany != null &&
                      WorkedInBusinessUnit.BaseClientCompany.ObjectId != BaseClientCompany.ObjectId;
            }
        }

        public bool WorkedOutOfBusinessUnit
        {
            get
            {
                // When both explicit units are present, the result depends only on their
                // ObjectIds, and the device is ignored.
                if (WorkedInBusinessUnit != null && BusinessUnit != null)
                {
                    if (WorkedInBusinessUnit.ObjectId != BusinessUnit.ObjectId)
                    {
                        return true;
                    }

                    return false;
                }

                // "<manual>" means there is no device or the device has no unit, so there is
                // nothing to compare against, and the result is false. This also covers a
                // WorkedInBusinessUnit that is set while BusinessUnit is null.
                if (DeviceAssetNameWithBu == "<manual>")
                {
                    return false;
                }

                // ReSharper disable once PossibleNullReferenceException
                if (BusinessUnit?.ObjectId != DeviceUsed.BusinessUnit.ObjectId)
                {
                    // Reached when the record's unit ObjectId differs from the device unit's
                    // ObjectId, including when the record has no BusinessUnit, because the
                    // null-conditional operator then yields null.
                    return true;
                }

                return false;
            }
        }
    }
}
