/*
 * Maps one record of the Parse class StudentsClockingRecords, a single scan of a student: the
 * scanned chip id, when, where and how it was scanned, the device, user or employee that scanned
 * it, and the Processed and ManualOverride flags. Pointer properties for company, student, device,
 * user details and employee each have display helpers that return "" or "<unknown>" when the
 * pointer is null. ScannedDateTime is converted to local time when read, and the date, time,
 * weekday and timestamp strings are built from that local value.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using Parse;
using System.Linq;
using welleDex.Shared.Model;
using System.Timers;

namespace welleDex.Shared.Model
{
    /// <summary>
    /// Binds this subclass to the StudentsClockingRecords class on the Parse server.
    /// </summary>
    [ParseClassName("StudentsClockingRecords")]
    public class StudentClockingObject : ParseObject
    {

        /// <summary>
        /// Holds scanned RFID (Chip Number).
        /// </summary>
        [ParseFieldName("ScannedId")]
        public String ScannedId {
            get {
                return GetProperty<string>("ScannedId");
            }
            set {
                SetProperty<string>(value, "ScannedId");
            }
        }

        /// <summary>
        /// Processed and ManualOverride are non-nullable bools with no logic attached here; setting
        /// them is up to the callers.
        /// </summary>
        [ParseFieldName("Processed")]
        public bool Processed {
            get {
                return GetProperty<bool>("Processed");
            }
            set {
                SetProperty<bool>(value, "Processed");
            }
        }

        [ParseFieldName("ManualOverride")]
        public bool ManualOverride {
            get {
                return GetProperty<bool>("ManualOverride");
            }
            set {
                SetProperty<bool>(value, "ManualOverride");
            }
        }

        /// <summary>
        /// Specific to OnTrack, ScannedMode of 'None' is a Clocking which was scanned. 
        /// </summary>
        [ParseFieldName("ScannedMode")]
        public String ScannedMode {
            get {
                return GetProperty<string>("ScannedMode");
            }
            set {
                SetProperty<string>(value, "ScannedMode");
            }
        }

        /// <summary>
        /// Free-text origin of the scan, with no values enforced here.
        /// </summary>
        [ParseFieldName("SourceOfScan")]
        public String SourceOfScan {
            get {
                return GetProperty<string>("SourceOfScan");
            }
            set {
                SetProperty<string>(value, "SourceOfScan");
            }
        }

        /// <summary>
        /// Application Version fetch from Device.
        /// To help identify clocking error from old versions.
        /// </summary>
        [ParseFieldName("AppVersion")]
        public String AppVersion {
            get {
                return GetProperty<string>("AppVersion");
            }
            set {
                SetProperty<string>(value, "AppVersion");
            }
        }

        /// <summary>
        /// The scanner's user id as a plain string, kept alongside the ScannedByUser pointer below;
        /// nothing here keeps the two in step.
        /// </summary>
        [ParseFieldName("ScannedByUserId")]
        public String ScannedByUserId {
            get {
                return GetProperty<string>("ScannedByUserId");
            }
            set {
                SetProperty<string>(value, "ScannedByUserId");
            }
        }

        [ParseFieldName("ScannedByUser")]
        public ParseUser ScannedByUser {
            get {
                return GetProperty<ParseUser>("ScannedByUser");
            }
            set {
                SetProperty<ParseUser>(value, "ScannedByUser");
            }
        }

        /// <summary>
        /// Returns the Parse username of the scanning user, or "&lt;unknown&gt;" when there is no
        /// pointer.
        /// </summary>
        public String ScannedByUserLoginName {
            get {
                if (ScannedByUser != null)
                    return ScannedByUser.Username;
                else
                    return "<unknown>";
            }
        }

        /// <summary>
        /// Time when Scanned is done.
        /// NOTE: DateTime here is Local.
        /// </summary>
        [ParseFieldName("ScannedDateTime")]
        public DateTime? ScannedDateTime {
            // Reads the stored value as a DateTime and converts it to local time before returning
            // it, so every derived string below works in local time.
            get {
                return GetProperty<DateTime>("ScannedDateTime").ToLocalTime();
            }
            set {
                SetProperty<DateTime?>(value, "ScannedDateTime");
            }
        }

        /// <summary>
        /// Converts the local value back to UTC; because of GetValueOrDefault the result always has
        /// a value.
        /// </summary>
        public DateTime? ScannedDateTimeUtc {
            get {
                return ScannedDateTime.GetValueOrDefault().ToUniversalTime();
            }
        }

        /// <summary>
        /// Empty when the UTC form equals DateTime.MinValue; otherwise gives the local short date
        /// in the current culture.
        /// </summary>
        public String ScannedDateString {
            get {
                if (ScannedDateTimeUtc == DateTime.MinValue || ScannedDateTimeUtc == null)
                    return "";
                else
                    return ScannedDateTime.GetValueOrDefault().ToShortDateString();
            }
        }

        /// <summary>
        /// Same rule as ScannedDateString, but gives the local short time.
        /// </summary>
        public String ScannedTimeString {
            get {
                if (ScannedDateTimeUtc == DateTime.MinValue || ScannedDateTimeUtc == null)
                    return "";
                else
                    return ScannedDateTime.GetValueOrDefault().ToShortTimeString();
            }
        }

        /// <summary>
        /// Geographic point of the scan, returned as stored.
        /// </summary>
        [ParseFieldName("ScannedLocation")]
        public ParseGeoPoint ScannedLocation {
            get {
                return GetProperty<ParseGeoPoint>("ScannedLocation");
            }
            set {
                SetProperty<ParseGeoPoint>(value, "ScannedLocation");
            }
        }

        // Pointer to ClientCompany
        [ParseFieldName("BaseClientCompany")]
        public ClientCompanyObject BaseClientCompany {
            get {
                return GetProperty<ClientCompanyObject>("BaseClientCompany");
            }
            set {
                SetProperty<ClientCompanyObject>(value, "BaseClientCompany");
            }
        }

        public String ClientCompanyName {
            get {
                if (BaseClientCompany == null)
                    return "";
                else
                    return BaseClientCompany.CompanyName;
            }
        }

        //Pointer to Student
        [ParseFieldName("Student")]
        public StudentObject Student {
            get {
                return GetProperty<StudentObject>("Student");
            }
            set {
                SetProperty<StudentObject>(value, "Student");
            }
        }

        public String FullName {
            get {
                if (Student == null)
                    return "";
                else
                    return Student.FullName;
            }
        }

        public String StudentNumber {
            get {
                if (Student == null)
                    return "";
                else
                    return Student.StudentNumber;
            }
        }

        public String StudentNumberWithFullName {
            get {
                if (Student == null)
                    return "";
                else
                    return Student.StudentNumberWithFullName;
            }
        }

        public String StudentGrade {
            get {
                if (Student == null)
                    return "";
                else
                    return Student.StudentGrade;
            }
        }

        public String StudentClass {
            get {
                if (Student == null)
                    return "";
                else
                    return Student.StudentClass;
            }
        }

        /// <summary>
        /// Device reference as a plain string, kept alongside the DeviceUsed pointer; the two are
        /// not linked in this class.
        /// </summary>
        [ParseFieldName("DeviceObjIdRef")]
        public String DeviceObjIdRef {
            get {
                return GetProperty<string>("DeviceObjIdRef");
            }
            set {
                SetProperty<string>(value, "DeviceObjIdRef");
            }
        }


        [ParseFieldName("DeviceUsed")]
        public DeviceDetailsObject DeviceUsed {
            get {
                return GetProperty<DeviceDetailsObject>("DeviceUsed");
            }
            set {
                SetProperty<DeviceDetailsObject>(value, "DeviceUsed");
            }
        }

        /// <summary>
        /// Returns the device's assetName, or "&lt;unknown&gt;" when there is no device pointer.
        /// </summary>
        public String DeviceAssetName {
            get {
                if (DeviceUsed == null)
                    return "<unknown>";
				else
					return DeviceUsed.assetName;
            }
        }

		/// <summary>
		/// Adds " - " and the business unit name only when the device has a BusinessUnit pointer,
		/// for example "Gate A - North"; with no unit it gives just "Gate A", and "&lt;unknown&gt;"
		/// when there is no device.
		/// </summary>
		public String DeviceAssetNameWithBu {
			get {
				if (DeviceUsed != null) 
				{
					if(DeviceUsed.BusinessUnit==null)
					return DeviceUsed.assetName;
					else
						return DeviceUsed.assetName +" - "+ DeviceUsed.BusinessUnitName;
				}
				else
					return "<unknown>";
			}
		}

        [ParseFieldName("ScannedByUserDetails")]
        public UserDetailsObject ScannedByUserDetails {
            get {
                return GetProperty<UserDetailsObject>("ScannedByUserDetails");
            }
            set {
                SetProperty<UserDetailsObject>(value, "ScannedByUserDetails");
            }
        }

        /// <summary>
        /// Returns the scanning user's ProfileName, or "&lt;unknown&gt;" when the details pointer
        /// is null.
        /// </summary>
        public String ScannedByUserName {
            get {
                if (ScannedByUserDetails == null)
                    return "<unknown>";
                else
                    return ScannedByUserDetails.ProfileName;
            }
        }

        /// <summary>
        /// Always 1, so each record counts as exactly one clocking.
        /// </summary>
        public int ClockingCount {
            get {
                return 1;
            }
        }

        /// <summary>
        /// Empty when CreatedAt is null or DateTime.MinValue; otherwise local time in the invariant
        /// "yyyy-MM-dd HH:mm:ss.fff" format.
        /// </summary>
        public string CreatedDateTimeString {
            get {
                if (CreatedAt!= null && CreatedAt.GetValueOrDefault() != DateTime.MinValue) {
                    DateTime d= CreatedAt.GetValueOrDefault().ToLocalTime();
                    return d.ToString("yyyy-MM-dd HH:mm:ss.fff",
                                               CultureInfo.InvariantCulture);
                }
                return "";
            }

        }

        /// <summary>
        /// Same rule as CreatedDateTimeString, applied to UpdatedAt.
        /// </summary>
        public string UpdatedDateTimeString {
            get {
                if (UpdatedAt != null && UpdatedAt.GetValueOrDefault() != DateTime.MinValue) {
                    DateTime d = UpdatedAt.GetValueOrDefault().ToLocalTime();
                    return d.ToString("yyyy-MM-dd HH:mm:ss.fff",
                                               CultureInfo.InvariantCulture);
                }
                return "";
            }
        }

        /// <summary>
        /// Checks for DateTime.MinValue on the UTC form, then formats the local ScannedDateTime
        /// with the invariant culture so the text looks the same in every culture.
        /// </summary>
        public string ScannedDateTimeString {
            get {
                if (ScannedDateTime.GetValueOrDefault().ToUniversalTime() != DateTime.MinValue) {
                    return ScannedDateTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss.fff",
                                                   CultureInfo.InvariantCulture);
                    
                }

                return "";
            }
        }

        /// <summary>
        /// The "dddd" pattern gives the full weekday name of the local scan time in the current
        /// culture, for example "Monday" in English.
        /// </summary>
        public string ScannedDayOfWeek {
            get {
                if (ScannedDateTime.GetValueOrDefault().ToUniversalTime() != DateTime.MinValue) {
                    return ScannedDateTime.GetValueOrDefault().ToString("dddd");

                }

                return "";
            }
        }

        /// <summary>
        /// Pointer to the employee who scanned, which ScannedByName below checks first.
        /// </summary>
        [ParseFieldName("ScannedByEmployee")]
        public EmployeeObject ScannedByEmployee {
            get {
                return GetProperty<EmployeeObject>("ScannedByEmployee");
            }
            set {
                SetProperty<EmployeeObject>(value, "ScannedByEmployee");
            }
        }

        /// <summary>
        /// Returns the employee's FullName, or "&lt;unknown&gt;" when there is no employee pointer.
        /// </summary>
        public String ScannedByEmployeeName {
            get {
                if (ScannedByEmployee == null)
                    return "<unknown>";
                else
                    return ScannedByEmployee.FullName;
            }
        }

        /// <summary>
        /// Checks in a fixed order: the employee's number with full name first, then the scanning
        /// user's ProfileName, and an empty string when neither pointer is set; a record with both
        /// pointers always shows the employee.
        /// </summary>
        public String ScannedByName {
            get {
                if (ScannedByEmployee != null)
                    return ScannedByEmployee.EmployeeNumberWithFullName;
                else
                    if (ScannedByUserDetails != null)
                        return ScannedByUserDetails.ProfileName;
                    else
                        return "";
            }
        }
    }
}
