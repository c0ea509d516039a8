/*
 * Maps one clocking scan to a Parse "ClockingRecords" object and adds read-only display values on
 * top of the stored fields. Each stored property reads and writes its server column through
 * GetProperty and SetProperty, using the name in its ParseFieldName attribute. The computed
 * properties only read related objects such as Employee, BusinessUnit and DeviceUsed, and fall
 * back to placeholder text like "<unknown>", "<error>" or "<manual>" when those are null. Several
 * checks compare three business units by ObjectId: the unit clocked into, the record's own unit
 * and the scanning device's unit.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using Parse;

namespace welleDex.Shared.Model
{
    [ParseClassName("ClockingRecords")]
    public class ClockingRecordsObject : ParseObject
    {
        [ParseFieldName("ScannedId")]
        public string ScannedId
        {
            get => GetProperty<string>();
            set => SetProperty(value);
        }

        [ParseFieldName("Processed")]
        public bool Processed
        {
            get => GetProperty<bool>();
            set => SetProperty(value);
        }
        
        [ParseFieldName("ManualOverride")]
        public bool ManualOverride
        {
            get => GetProperty<bool>();
            set => SetProperty(value);
        }

        [ParseFieldName("ScannedMode")]
        public string ScannedMode
        {
            get => GetProperty<string>();
            set => SetProperty(value);
        }
        
        [ParseFieldName("sourceOfScan")]
        public string SourceOfScan
        {
            get => GetProperty<string>();
            set => SetProperty(value);
        }
        
        [ParseFieldName("appVersion")]
        public string AppVersion
        {
            get => GetProperty<string>();
            set => SetProperty(value);
        }
        
        [ParseFieldName("scannedByUserId")]
        public string ScannedByUserId
        {
            get => GetProperty<string>();
            set => SetProperty(value);
        }

        [ParseFieldName("ScannedByUser")]
        public ParseUser ScannedByUser
        {
            get => GetProperty<ParseUser>();
            set => SetProperty(value);
        }
        
        /// <summary>
        /// Falls back to "&lt;unknown&gt;" when no user is linked or the user's Username is null.
        /// </summary>
        public string ScannedByUserLoginName => ScannedByUser?.Username ?? "<unknown>";

        [ParseFieldName("ScannedDateTime")]
        public DateTime? ScannedDateTime
        {
            // The stored value is converted to local time on every read, so callers get local time
            // and not the stored value.
            get =>  GetProperty<DateTime>().ToLocalTime();
            set => SetProperty(value);
        }

        public string ScannedDateString => ScannedDateTime != null ? ScannedDateTime.Value.ToShortDateString() : ""; 

        [ParseFieldName("ScannedLocation")]
        public ParseGeoPoint ScannedLocation
        {
            get => GetProperty<ParseGeoPoint>();
            set => SetProperty(value);
        }
        
        [ParseFieldName("BaseClientCompany")]
        public ClientCompanyObject BaseClientCompany
        {
            get => GetProperty<ClientCompanyObject>();
            set => SetProperty(value);
        }

        public string ClientCompanyName => BaseClientCompany?.CompanyName ?? "<error>";

        [ParseFieldName("BusinessUnit")]
        public BusinessUnitObject BusinessUnit
        {
            get => GetProperty<BusinessUnitObject>();
            set => SetProperty(value);
        }
        
        /// <summary>
        /// Uses the plain unit name unless the clocked-in unit belongs to a different company than
        /// the record's unit, in which case the company-qualified name is shown. Both units'
        /// BaseClientCompany must be non-null when both units are set, because ObjectId is read
        /// from them directly.
        /// </summary>
        public string BusinessUnitName {
            get
            {
                if (ClockedInBusinessUnit != null && BusinessUnit != null)
                {
                    if (ClockedInBusinessUnit.BaseClientCompany.ObjectId != BusinessUnit.BaseClientCompany.ObjectId)
                    {
                        return BusinessUnit.BusinessUnitWithCompanyName;
                    }
                }

                return BusinessUnit != null ? BusinessUnit.BUName : "";
            }
        }
        
        [ParseFieldName("Employee")]
        public EmployeeObject Employee
        {
            get => GetProperty<EmployeeObject>();
            set => SetProperty(value);
        }

        /// <summary>
        /// Number and name fall back to different text: an empty string for the number,
        /// "&lt;error&gt;" for the name.
        /// </summary>
        public string EmployeeNumber => Employee?.EmployeeNumber ?? "";

        public string EmployeeName => Employee != null 
            ? Employee.FirstName + " " + Employee.LastName : "<error>"; 

        public string EmployeeNumberWithFullName => Employee != null 
            ? EmployeeNumber + " " + EmployeeName : "<error>"; 
        
        /// <summary>
        /// A new collection is built from Employee.Groups on every read, so changing it does not
        /// change the employee's groups.
        /// </summary>
        public ObservableCollection<GroupsObject> GroupsCollection => Employee?.Groups != null 
            ? new ObservableCollection<GroupsObject>(Employee.Groups) : 
            new ObservableCollection<GroupsObject>();
        /// <summary>
        /// Projects each group's Name. A missing employee or an empty group set gives an empty
        /// list.
        /// </summary>
        public List<string> GroupsList => GroupsCollection != null && GroupsCollection.Count > 0 
            ? GroupsCollection.Select(group => group.Name).ToList() : new List<string>();

        public string EmployeeAssignedGroups => Employee != null ? Employee.AssignedGroupsNames : "";
        
        [ParseFieldName("Manager")]
        public EmployeeObject Manager
        {
            get => GetProperty<EmployeeObject>();
            set => SetProperty(value);
        }

        [ParseFieldName("RatesCode")]
        public RateCodesObject RatesCode
        {
            get => GetProperty<RateCodesObject>();
            set => SetProperty(value);
        }
        
        public string RatesCodeName => RatesCode != null ? RatesCode.CodeName :"";
        
        [ParseFieldName("EmployeeTeam")]
        public EmployeeTeamObject EmployeeTeam
        {
            get => GetProperty<EmployeeTeamObject>();
            set => SetProperty(value);
        }
        
        [ParseFieldName("Notes")]
        public string Notes
        {
            get => GetProperty<string>();
            set => SetProperty(value);
        }
        
        [ParseFieldName("deviceObjIdRef")]
        public string DeviceObjIdRef
        {
            get => GetProperty<string>();
            set => SetProperty(value);
        }

        [ParseFieldName("DeviceUsed")]
        public DeviceDetailsObject DeviceUsed
        {
            get => GetProperty<DeviceDetailsObject>();
            set => SetProperty(value);
        }

        /// <summary>
        /// The "&lt;manual&gt;" text in DeviceAssetNameWithBu marks a scan with no device business
        /// unit, and the checks below test for it.
        /// </summary>
        public string DeviceAssetName => DeviceUsed?.assetName ?? "<unknown>";
        public string DeviceAssetNameWithBu => DeviceUsed?.BusinessUnit != null ? DeviceAssetName + " - " + DeviceUsed.BusinessUnitName : "<manual>";

        [ParseFieldName("ScannedByEmployee")]
        public EmployeeObject ScannedByEmployee
        {
            get => GetProperty<EmployeeObject>();
            set => SetProperty(value);
        }

        public string ScannedByEmployeeName => ScannedByEmployee != null ? ScannedByEmployee.FullName : "<unknown>";
        
        [ParseFieldName("ScannedByUserDetails")]
        public UserDetailsObject ScannedByUserDetails
        {
            get => GetProperty<UserDetailsObject>();
            set => SetProperty(value);
        }

        public string ScannedByUserName => ScannedByUserDetails != null ? ScannedByUserDetails.ProfileName : "<unknown>";
        
        /// <summary>
        /// Each record counts as 1, so adding this value over a set of records gives the number of
        /// records.
        /// </summary>
        public int ClockingCount => 1;
        
        /// <summary>
        /// Null and DateTime.MinValue both give an empty string. Other values are shown in local
        /// time with millisecond precision and a fixed invariant-culture layout.
        /// </summary>
        public string CreatedDateTimeString => CreatedAt != null && CreatedAt != DateTime.MinValue 
            ? ((DateTime) CreatedAt).ToLocalTime()
            .ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture) : "";
        
        public string UpdatedDateTimeString => UpdatedAt != null && UpdatedAt != DateTime.MinValue 
            ? ((DateTime) UpdatedAt).ToLocalTime()
            .ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture) : "";
        
        /// <summary>
        /// No local conversion here, because the ScannedDateTime getter has already done it. The
        /// value is turned back to UTC only to test it against DateTime.MinValue.
        /// </summary>
        public string ScannedDateTimeString => ScannedDateTime != null && ((DateTime) ScannedDateTime).ToUniversalTime() != DateTime.MinValue 
            ? ((DateTime) ScannedDateTime)
            .ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture) : "";
        
        /// <summary>
        /// The "&lt;manual&gt;" test comes first and short-circuits, so DeviceUsed.BusinessUnit is
        /// only read when the device and its unit are both present. Scans with no device unit
        /// always count as matching.
        /// </summary>
        public bool ScannedOnMatchingBusinessUnit => DeviceAssetNameWithBu == "<manual>" || BusinessUnit?.ObjectId == DeviceUsed.BusinessUnit.ObjectId;

        /// <summary>
        /// Maps the four known scan modes to colour strings. Any other mode, including null, falls
        /// to the default arm.
        /// </summary>
        public string ModeTextColor => ScannedMode switch
        {
            "CLOCK-ON" => "#0aca91",
            "CLOCK-OFF" => "#3063f5",
            "CLOCK-TAG" => "#FFF79646",
            "CLOCK-INACTIVE" => "#ff5252",
            _ => "#000000"
        };

        /// <summary>
        /// A scan counts as inactive only when an employee is linked and that employee is not
        /// marked active. A missing employee gives false.
        /// </summary>
        public bool IsInActiveClocking => Employee != null && !Employee.ActiveEmployee;
        
        
        /// <summary>
        /// Because the culture is invariant, the day name is in English whatever the current
        /// culture is.
        /// </summary>
        public string ScannedDayOfWeek => ScannedDateTime != null && ((DateTime) ScannedDateTime).ToUniversalTime() != DateTime.MinValue 
            ? ((DateTime) ScannedDateTime).ToString("dddd", CultureInfo.InvariantCulture) : "";
        
        [ParseFieldName("AttendanceRule")]
        public string AttendanceRule
        {
            get => GetProperty<string>();
            set => SetProperty(value);
        }
        
        [ParseFieldName("ProcessedAttendance")]
        public bool ProcessedAttendance
        {
            get => GetProperty<bool>();
            set => SetProperty(value);
        }
        
        [ParseFieldName("ProcessedMode")]
        public bool ProcessedMode
        {
            get => GetProperty<bool>();
            set => SetProperty(value);
        }
        
        [ParseFieldName("WorkSchedule")]
        public EmployeeWorkScheduleObject WorkSchedule   
        {
            get => GetProperty<EmployeeWorkScheduleObject>();
            set => SetProperty(value);
        }

        public string WorkScheduleName => WorkSchedule?.Name ?? "";
        
        [ParseFieldName("LinkedAttendance")]
        public AttendanceRecordObject LinkedAttendance
        {
            get => GetProperty<AttendanceRecordObject>();
            set => SetProperty(value);
        }
        
        /// <summary>
        /// Prefers the scanning employee's number and name, then the user profile name, then an
        /// empty string.
        /// </summary>
        public string ScannedByName => ScannedByEmployee != null 
            ? ScannedByEmployee.EmployeeNumberWithFullName 
            : ScannedByUserDetails != null 
                ? ScannedByUserDetails.ProfileName 
                : "";
        
        [ParseFieldName("ClockedInBusinessUnit")]
        public BusinessUnitObject ClockedInBusinessUnit
        {
            get => GetProperty<BusinessUnitObject>();
            set => SetProperty(value);
        }

        /// <summary>
        /// Falls back from the stored clocked-in unit to the device's unit, then to the record's
        /// unit. If a device is linked but has no unit, the result is null and the record's unit is
        /// not used.
        /// </summary>
        public BusinessUnitObject ClockedInBusinessUnitAdjusted => ClockedInBusinessUnit != null 
            ? ClockedInBusinessUnit : (DeviceUsed != null 
                ? DeviceUsed.BusinessUnit : BusinessUnit);

        public string ClockedInBusinessUnitName => 
                ClockedInBusinessUnitAdjusted != null ? ClockedInBusinessUnitAdjusted.BUName : "";
        
        /// <summary>
        /// True only when the clocked-in unit and the record's company are both set and the unit's
        /// company ObjectId differs from the record's company ObjectId. Any missing side gives
        /// false.
        /// </summary>
        public bool ClockedInFromExternalCompany
        {
            get
            {
                if (ClockedInBusinessUnit != null && BaseClientCompany != null)
                {
                    if (ClockedInBusinessUnit.BaseClientCompany.ObjectId != BaseClientCompany.ObjectId)
                    {
                        return true;
                    }
                }

                return false;
            }
        }
        
        /// <summary>
        /// When both units are set, it compares them directly by ObjectId. Otherwise it compares
        /// against the device's unit, and the "&lt;manual&gt;" guard keeps DeviceUsed.BusinessUnit
        /// from being read when it is absent. For example, a record unit "A" with no clocked-in
        /// unit and a device unit "B" gives true.
        /// </summary>
        public bool ClockedOutOfBusinessUnit
        {
            get
            {
                if (ClockedInBusinessUnit != null && BusinessUnit != null)
                {
                    return ClockedInBusinessUnit.ObjectId != BusinessUnit.ObjectId;
                }

                return DeviceAssetNameWithBu != "<manual>" && BusinessUnit?.ObjectId != DeviceUsed.BusinessUnit.ObjectId;
            }
        }
    }
}
