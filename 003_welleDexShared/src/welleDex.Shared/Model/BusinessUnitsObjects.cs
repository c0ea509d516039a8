/*
 * Defines data objects for attendance summaries and for stored biometric and business-unit
 * records. AttendanceSummaryObject is a plain in-memory aggregate. Callers fill in its employee,
 * business unit, rate code, schedule and day/hour counters, and its setters raise PropertyChanged
 * only on an actual change. Its derived properties compute display strings, averages and an
 * estimated pay from whatever is set when they are read. BiometricDetailsObject and
 * BusinessUnitObject are Parse records whose attributed properties map to stored fields through
 * GetProperty and SetProperty. BiometricDetailsObject keeps both eye templates as encrypted
 * strings that share one stored IV, and its byte-array properties decrypt on read and encrypt on
 * write.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Parse;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using welleDex.Shared.Crypto;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace welleDex.Shared.Model
{
    /// <summary>
    /// Pairs an enterprise code with a float quantity and has no behaviour of its own.
    /// </summary>
    public class PlanAheadActivityObject
    {
        public string EnterpriseCode { get; set; }
        public float Quantity { get; set; }
    }

    /// <summary>
    /// Derived properties raise no PropertyChanged of their own, so a view bound to them refreshes
    /// only when it re-reads them after a backing setter fires.
    /// </summary>
    public class AttendanceSummaryObject : INotifyPropertyChanged
    {
       public event PropertyChangedEventHandler PropertyChanged;
        private EmployeeObject _employee;
        /// <summary>
        /// The setter compares with != and raises only on a change. The derived employee strings
        /// below get no separate notification.
        /// </summary>
        public EmployeeObject Employee { get { return _employee; } set { if (_employee != value) { _employee = value; OnPropertyChanged(); } } }

        /// <summary>
        /// Returns "" when either Employee or its number is null.
        /// </summary>
        public string EmployeeNumber { get { return Employee?.EmployeeNumber ?? ""; } }

        /// <summary>
        /// Returns "&lt;error&gt;" when there is no employee. Otherwise the first and last names
        /// are joined by a space, and a null part concatenates as empty, so "Ann" and null give
        /// "Ann ".
        /// </summary>
        public string EmployeeName { get { return Employee == null ? "<error>": this.Employee.FirstName + " " + this.Employee.LastName; } }

        /// <summary>
        /// With number "E12" and name "Ann Lee" this gives "E12 Ann Lee".
        /// </summary>
        public string EmployeeNumberWithFullName { get { return Employee == null ? "<error>" : this.EmployeeNumber + " " + this.EmployeeName; } }

        /// <summary>
        /// The same inputs give "Ann Lee (E12)".
        /// </summary>
        public string EmployeeFullNameWithNumber { get { return Employee == null ? "<error>" : this.EmployeeName + " (" + this.EmployeeNumber + ")"; } }

        public ObservableCollection<GroupsObject> GroupsCollection
        {
            get
            {
                // A new collection is built on every read, so adding to the returned collection
                // never changes Employee.Groups, and two reads return different instances.
                return Employee?.Groups == null ? new ObservableCollection<GroupsObject>() : new ObservableCollection<GroupsObject>(Employee.Groups);
            }
        }

        public List<string> GroupsList
        {
            get
            {
                // Each use of GroupsCollection here builds a fresh copy. Names come out in the
                // order of Employee.Groups, and no groups gives an empty list.
                return GroupsCollection != null && GroupsCollection.Count > 0 ? GroupsCollection.Select(group => group.Name).ToList() : new List<string>();
            }
        }

        /// <summary>
        /// Returns "" rather than the "&lt;error&gt;" used by the name properties when no employee
        /// is set.
        /// </summary>
        public string EmployeeAssignedGroups { get { return Employee == null ? "" : this.Employee.AssignedGroupsNames; } }

        // BUSINESS UNIT

        private BusinessUnitObject _businessUnit;
        public BusinessUnitObject BusinessUnit { get { return _businessUnit; } set { if (_businessUnit != value) { _businessUnit = value; OnPropertyChanged(); } } }

        public string BusinessUnitName
        {
            get
            {
                // Returns "" when no business unit is set.
                return BusinessUnit == null ? "" : BusinessUnit.BUName;
            }
        }

        // RATES

        private RateCodesObject _ratesCode;
        public RateCodesObject RatesCode { get { return _ratesCode; } set { if (_ratesCode != value) { _ratesCode = value; OnPropertyChanged(); } } }

        private EmployeeWorkScheduleObject _workSchedule;
        public EmployeeWorkScheduleObject WorkSchedule { get { return _workSchedule; } set { if (_workSchedule != value) { _workSchedule = value; OnPropertyChanged(); } } }

        /// <summary>
        /// Returns "" when there is no schedule or the schedule has no name.
        /// </summary>
        public string WorkScheduleName { get { return WorkSchedule?.Name ?? ""; } }

        private ObservableCollection<AttendanceRecordObject> _attendanceRecords;
        /// <summary>
        /// Only replacing the whole collection raises PropertyChanged here. Adding items raises the
        /// collection's own CollectionChanged instead.
        /// </summary>
        public ObservableCollection<AttendanceRecordObject> AttendanceRecords { get { return _attendanceRecords; } set { if (_attendanceRecords != value) { _attendanceRecords = value; OnPropertyChanged(); } } }


        public string RatesCodeName
        {
            get
            {
                // Returns "" when no rate code is set.
                return RatesCode == null ? "" : RatesCode.CodeName;
            }
        }

        public string RatesCodeMeasurement
        {
            get
            {
                // The measurement type chosen here decides which formula EstimatedPayAmount uses.
                // It returns "" when no rate code is set.
                return RatesCode == null ? "" : RatesCode.MeasurementType;
            }
        }

        public double RatesCodeAmount
        {
            get
            {
                // Gives 0 when no rate code is set. The float literal widens to double.
                return RatesCode?.RateAmount ?? 0.0f;
            }
        }


        // DAYS

        private double _daysTotal;
        /// <summary>
        /// The double setters ignore differences of 0.001 or less: the new value is neither stored
        /// nor announced. For example, 5.0 set to 5.0005 keeps 5.0 and raises nothing.
        /// </summary>
        public double DaysTotal { get { return _daysTotal; } set { if (Math.Abs(_daysTotal - value) > 0.001) { _daysTotal = value; OnPropertyChanged(); } } }

        private double _daysWorked;
        /// <summary>
        /// DaysWorked is the divisor for both averages and the multiplier for day-rate pay.
        /// </summary>
        public double DaysWorked { get { return _daysWorked; } set { if (Math.Abs(_daysWorked - value) > 0.001) { _daysWorked = value; OnPropertyChanged(); } } }

        private double _daysLeave;
        public double DaysLeave { get { return _daysLeave; } set { if (Math.Abs(_daysLeave - value) > 0.001) { _daysLeave = value; OnPropertyChanged(); } } }


        private double _daysSick;
        public double DaysSick { get { return _daysSick; } set { if (Math.Abs(_daysSick - value) > 0.001) { _daysSick = value; OnPropertyChanged(); } } }



        private double _daysUnpaid;
        public double DaysUnpaid { get { return _daysUnpaid; } set { if (Math.Abs(_daysUnpaid - value) > 0.001) { _daysUnpaid = value; OnPropertyChanged(); } } }


        private double _manDaysWorked;
        /// <summary>
        /// Uses the same 0.001 change threshold as the other day counters.
        /// </summary>
        public double ManDaysWorked { get { return _manDaysWorked; } set { if (Math.Abs(_manDaysWorked - value) > 0.001) { _manDaysWorked = value; OnPropertyChanged(); } } }

        private double _totalNormalHours; 
        public double TotalNormalHours { get { return _totalNormalHours; } set { if (Math.Abs(_totalNormalHours - value) > 0.001) { _totalNormalHours = value; OnPropertyChanged(); } } }

        private double _totalOverTimeHours;
        public double TotalOverTimeHours { get { return _totalOverTimeHours; } set { if (Math.Abs(_totalOverTimeHours - value) > 0.001) { _totalOverTimeHours = value; OnPropertyChanged(); } } }

        private double _totalHours; 
        /// <summary>
        /// TotalHours feeds AverageHoursPerDay and the HOUR branch of EstimatedPayAmount.
        /// </summary>
        public double TotalHours { get { return _totalHours; } set { if (Math.Abs(_totalHours - value) > 0.001) { _totalHours = value; OnPropertyChanged(); } } }

        private double _totalClockedHours; 

        /// <summary>
        /// Uses the same 0.001 threshold. No derived property in this class reads clocked hours.
        /// </summary>
        public double TotalClockedHours { get { return _totalClockedHours; } set { if (Math.Abs(_totalClockedHours - value) > 0.001) { _totalClockedHours = value; OnPropertyChanged(); } } }

        public double AverageHoursPerDay
        {
            get {
                double averageHours;
                // Both values must be positive; otherwise the result is 0, which avoids dividing
                // by zero or returning a negative average. For example, 42 hours over 5 days gives
                // 8.4.
                if (this.DaysWorked > 0 && this.TotalHours > 0)
                {
                    averageHours = this.TotalHours / this.DaysWorked;

                }
                else
                {
                    averageHours = 0;
                }
                return averageHours;
            }
        }


        public double EstimatedPayAmount
        {
            get
            {
                double estimatedPayAmount = 0;

                // Matches only the exact upper-case strings. "hour", an empty string or any other
                // type falls to default and the result stays 0.
                switch (RatesCodeMeasurement)
                {
                    case "HOUR":
                        if (TotalHours > 0 && RatesCode != null && RatesCode.RateAmount > 0)
                        {
                            // For example, 40 hours at a rate of 12.5 gives 500.
                            estimatedPayAmount = TotalHours * (double)RatesCode.RateAmount;
                        }
                        break;
                    case "DAY":
                        if (DaysWorked > 0 && RatesCode != null && RatesCode.RateAmount > 0)
                        {
                            // For example, 4.5 days at a rate of 200 gives 900.
                            estimatedPayAmount = DaysWorked * (double)RatesCode.RateAmount;
                        }
                        break;
                    default:
                        break;
                }

                return estimatedPayAmount;
            }
        }

        private int _clockingCount;
        /// <summary>
        /// ClockingCount is an int, so its setter compares exactly with no threshold.
        /// </summary>
        public int ClockingCount { get { return _clockingCount; } set { if (_clockingCount != value) { _clockingCount = value; OnPropertyChanged(); } } }

        public double AverageClockingCountPerDay
        {
            get
            {
                double averageClockingCount = 0;
                // Both values must be positive, or the result is 0. For example, 22 clockings over
                // 5.5 days gives 4.
                if (this.DaysWorked > 0 && this.ClockingCount > 0)
                {
                    averageClockingCount = (double) this.ClockingCount / this.DaysWorked;
                }

                return averageClockingCount;
            }
        }

        // Stats

        private double _saturdaysWorked;
        /// <summary>
        /// The weekday counters use a tighter 0.0001 threshold and pass their name explicitly. The
        /// name matches what CallerMemberName would supply, so subscribers see the same property
        /// name.
        /// </summary>
        public double SaturdaysWorked { get { return _saturdaysWorked; } set { if (Math.Abs(_saturdaysWorked - value) > 0.0001) { _saturdaysWorked = value; OnPropertyChanged("SaturdaysWorked"); } } }

        private double _sundaysWorked;
        public double SundaysWorked { get { return _sundaysWorked; } set { if (Math.Abs(_sundaysWorked - value) > 0.0001) { _sundaysWorked = value; OnPropertyChanged("SundaysWorked"); } } }

        private double _mondaysWorked;
        public double MondaysWorked { get { return _mondaysWorked; } set { if (Math.Abs(_mondaysWorked - value) > 0.0001) { _mondaysWorked = value; OnPropertyChanged("MondaysWorked"); } } }

        private double _tuesdaysWorked;
        public double TuesdaysWorked { get { return _tuesdaysWorked; } set { if (Math.Abs(_tuesdaysWorked - value) > 0.0001) { _tuesdaysWorked = value; OnPropertyChanged("TuesdaysWorked"); } }}

        private double _wednesdaysWorked;
        public double WednesdaysWorked { get { return _wednesdaysWorked; } set { if (Math.Abs(_wednesdaysWorked - value) > 0.0001) { _wednesdaysWorked = value; OnPropertyChanged("WednesdaysWorked"); } } }

        private double _thursdaysWorked;
        public double ThursdaysWorked { get { return _thursdaysWorked; } set { if (Math.Abs(_thursdaysWorked - value) > 0.0001) { _thursdaysWorked = value; OnPropertyChanged("ThursdaysWorked"); } } }

        private double _fridaysWorked;
        public double FridaysWorked { get { return _fridaysWorked; } set { if (Math.Abs(_fridaysWorked - value) > 0.0001) { _fridaysWorked = value; OnPropertyChanged("FridaysWorked"); } } }

        private double _holidaysWorked;
        /// <summary>
        /// HolidaysWorked follows the same threshold and naming pattern as the weekday counters.
        /// </summary>
        public double HolidaysWorked { get { return _holidaysWorked; } set { if (Math.Abs(_holidaysWorked - value) > 0.0001) { _holidaysWorked = value; OnPropertyChanged("HolidaysWorked"); } } }

        /// <summary>
        /// When name is omitted, CallerMemberName fills it with the calling property's name, so
        /// each setter announces itself.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string name = null)
    {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }

    /// <summary>
    /// Parse record of class "Biometrics" for one employee's iris enrollment. It holds presence
    /// flags, quality scores, usable areas, images, template files and encrypted template copies.
    /// </summary>
    [ParseClassNameAttribute("Biometrics")]
    public class BiometricDetailsObject : ParseObject
    {

        /// <summary>
        /// Builds the key text again on each read. Each of the 23 characters of the fixed string is
        /// incremented, bitwise negated, XORed with its index, reduced by a constant and negated
        /// again, and the low 16 bits become the new character. The result is used only as input to
        /// getHashSha256 in the template properties.
        /// </summary>
        private string cKey
        {
            get
            {
                ////This is the string to converted to 32 bit SHA-256. 
                string key = "UPG%&346WGDh%43&wttdy32";
                for (int i = 0; i < 23; i++)
                {
                    int item = key[i];
                    item++;
                    item = ~item;
                    item = item ^ i;
                    item -= 62061;
                    item = ~item;
                    // Each pass rebuilds the string with one position replaced. A pass reads only
                    // its own index, so earlier replacements don't affect later characters.
                    key = key.Substring(0, i) + Convert.ToChar(item & 0xFFFF) + key.Substring(i + 1);
                }


                return key;
            }
        }

        /// <summary>
        /// Plain field with no Parse field attribute, so this flag stays in memory only.
        /// </summary>
        private bool _onDevice;


        [ParseFieldNameAttribute("EmployeeRef")]
        public string EmployeeRef { get { return GetProperty<string>(); } set { SetProperty<string>(value); } }

        [ParseFieldNameAttribute("BaseClientCompany")]
        public ClientCompanyObject BaseClientCompany { get { return GetProperty<ClientCompanyObject>(); } set { SetProperty<ClientCompanyObject>(value); } }

        /// <summary>
        /// Returns "" when no company is linked. A company with a null name passes null through.
        /// </summary>
        public string ClientCompanyName { get { return BaseClientCompany != null ? BaseClientCompany.CompanyName : ""; } }

        [ParseFieldNameAttribute("Employee")]
        public EmployeeObject Employee { get { return GetProperty<EmployeeObject>(); } set { SetProperty<EmployeeObject>(value); } }

        public string FullName { get { return Employee != null ? Employee.FullName : ""; } }

        public string EmployeeNumber { get { return Employee != null ? Employee.EmployeeNumber : ""; } }

        public string EmployeeNumberWithFullName { get { return Employee != null ? Employee.EmployeeNumberWithFullName : ""; } }

        /// <summary>
        /// Returns "&lt;not set&gt;" when no employee is linked and "&lt;unknown&gt;" when the
        /// employee has no business unit, so the two cases can be told apart.
        /// </summary>
        public string BusinessUnitName { get { return Employee != null ? (Employee.BusinessUnit != null ? this.Employee.BusinessUnit.BUName : "<unknown>") : "<not set>"; } }

        /// <summary>
        /// Uses the same "&lt;not set&gt;" and "&lt;unknown&gt;" distinction as BusinessUnitName,
        /// applied to the employee's rate code.
        /// </summary>
        public string RatesCodeName { get { return Employee != null ? (Employee.RatesCode != null ? this.Employee.RatesCode.CodeName : "<unknown>") : "<not set>"; } }

        public ObservableCollection<GroupsObject> GroupsCollection
        {
            get
            {
                // Copies the groups on every read, exactly as in AttendanceSummaryObject.
                return Employee?.Groups == null ? new ObservableCollection<GroupsObject>() : new ObservableCollection<GroupsObject>(Employee.Groups);
            }
        }

        public List<string> GroupsList
        {
            get
            {
                return GroupsCollection != null && GroupsCollection.Count > 0 ? GroupsCollection.Select(group => group.Name).ToList() : new List<string>();
            }
        }

        public string EmployeeAssignedGroups { get { return Employee == null ? "" : this.Employee.AssignedGroupsNames; } }

        /// <summary>
        /// Fixed display label, the same for every record.
        /// </summary>
        public string BioName { get { return "IRIS Biometric Information"; } }

        public bool OnDevice
        {
            get
            {
                return _onDevice;
            }
            set
            {
                // Notifies only on an actual change, through the inherited OnPropertyChanged.
                if (_onDevice != value)
                {
                    _onDevice = value;
                    this.OnPropertyChanged();
                }
            }
        }

        [ParseFieldNameAttribute("HasLeftEye")]
        public bool HasLeftEye { get { return GetProperty<bool?>() ?? false; } set { SetProperty<bool?>(value); } }

        [ParseFieldNameAttribute("HasRightEye")]
        public bool HasRightEye { get { return GetProperty<bool?>() ?? false; } set { SetProperty<bool?>(value); } }

        [ParseFieldNameAttribute("LeftEyeScore")]
        public int LeftEyeScore { get { return GetProperty<int>(); } set { SetProperty<int>(value); } }

        [ParseFieldNameAttribute("RightEyeScore")]
        public int RightEyeScore { get { return GetProperty<int>(); } set { SetProperty<int>(value); } }

        [ParseFieldNameAttribute("LeftEyeUsableArea")]
        public int LeftEyeUsableArea { get { return GetProperty<int>(); } set { SetProperty<int>(value); } }

        [ParseFieldNameAttribute("RightEyeUsableArea")]
        public int RightEyeUsableArea { get { return GetProperty<int>(); } set { SetProperty<int>(value); } }

        [ParseFieldNameAttribute("LeftEyeImage")]
        public ParseFile LeftEyeImage { get { return GetProperty<ParseFile>(); } set { SetProperty<ParseFile>(value); } }

        [ParseFieldNameAttribute("RightEyeImage")]
        public ParseFile RightEyeImage { get { return GetProperty<ParseFile>(); } set { SetProperty<ParseFile>(value); } }

        [ParseFieldNameAttribute("LeftEyeTemplate")]
        public ParseFile LeftEyeTemplate { get { return GetProperty<ParseFile>(); } set { SetProperty<ParseFile>(value); } }

        [ParseFieldNameAttribute("RightEyeTemplate")]
        public ParseFile RightEyeTemplate { get { return GetProperty<ParseFile>(); } set { SetProperty<ParseFile>(value); } }


        /// <summary>
        /// Stored under the field name "BiometricRef". Both BioField1 and BioField2 are encrypted
        /// with this one value and must be decrypted with it.
        /// </summary>
        [ParseFieldNameAttribute("BiometricRef")]
        public string BiometricIv { get { return GetProperty<string>(); } set { SetProperty<string>(value); } }

        /// <summary>
        /// Holds the right-eye ciphertext and is written by RightEyeTemplateData; BioField2 holds
        /// the left eye's.
        /// </summary>
        [ParseFieldNameAttribute("BioField1")]
        public string BioField1 { get { return GetProperty<string>(); } set { SetProperty<string>(value); } }

        [ParseFieldNameAttribute("BioField2")]
        public string BioField2 { get { return GetProperty<string>(); } set { SetProperty<string>(value); } }

        public byte[] RightEyeTemplateData
        {
            get
            {
                // Returns null when the IV or the ciphertext is missing, so a record with no
                // stored right template reads as no data.
                if(string.IsNullOrEmpty(this.BiometricIv) || string.IsNullOrEmpty(this.BioField1))
                {
                    return null;
                }

                CryptLib objCrypt = new CryptLib();

                // The key is the 32-character SHA-256 result of cKey, derived again on every
                // access.
                string encryKey = CryptLib.getHashSha256(this.cKey, 32); //32 bytes = 256 bit
                string dec = objCrypt.decrypt(this.BioField1, encryKey, this.BiometricIv);
                // The decrypted text is Base64, which is decoded back to the bytes the setter was
                // given.
                return Convert.FromBase64String(dec);

            }
            set
            {
                
                CryptLib objCrypt = new CryptLib();
                // An IV is generated only when none exists. A later write of either eye reuses it,
                // so both fields stay decryptable with the single stored value.
                if (string.IsNullOrEmpty(this.BiometricIv))
                {
                    ////random IV
                    this.BiometricIv = CryptLib.GenerateRandomIV(16);
                }

                // The bytes are Base64-encoded because encrypt works on strings. A null array
                // throws here.
                string encry_data = Convert.ToBase64String(value);
                string encryKey = CryptLib.getHashSha256(this.cKey, 32); //32 bytes = 256 bit

                // The IV must be assigned before this call, which is why the generation step comes
                // first.
                this.BioField1 = objCrypt.encrypt(encry_data, encryKey, this.BiometricIv);
            }
        }

        public byte[] LeftEyeTemplateData
        {
            get
            {
                // Mirrors the right-eye getter but reads BioField2.
                if (string.IsNullOrEmpty(this.BiometricIv) || string.IsNullOrEmpty(this.BioField2))
                {
                    return null;
                }

                CryptLib objCrypt = new CryptLib();

                string encryKey = CryptLib.getHashSha256(this.cKey, 32); //32 bytes = 256 bit
                string dec = objCrypt.decrypt(this.BioField2, encryKey, this.BiometricIv);
                return Convert.FromBase64String(dec);

            }
            set
            {

                // Mirrors the right-eye setter but writes BioField2, sharing the same IV.
                CryptLib objCrypt = new CryptLib();
                if (string.IsNullOrEmpty(this.BiometricIv))
                {
                    ////random IV
                    this.BiometricIv = CryptLib.GenerateRandomIV(16);
                }

                string encry_data = Convert.ToBase64String(value);
                string encryKey = CryptLib.getHashSha256(this.cKey, 32); //32 bytes = 256 bit

                this.BioField2 = objCrypt.encrypt(encry_data, encryKey, this.BiometricIv);
            }
        }

        public string CreatedDateTimeString
        {
            get
            {
                // Returns "" when CreatedAt is null or DateTime.MinValue. Otherwise it converts to
                // local time and formats it with the invariant culture, from a four-digit year
                // down to milliseconds.
                return this.CreatedAt == null || this.CreatedAt == DateTime.MinValue ? "" : ((DateTime)this.CreatedAt).ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
            }
        }

        public string UpdatedDateTimeString
        {
            get
            {
                // Same rule and format as CreatedDateTimeString, applied to UpdatedAt.
                return this.UpdatedAt == null || this.UpdatedAt == DateTime.MinValue ? "" : ((DateTime)this.UpdatedAt).ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
            }
        }

        [ParseFieldNameAttribute("Notes")]
        public string Notes { get { return GetProperty<string>(); } set { SetProperty<string>(value); } }

        public string NotesLine
        {
            get
            {
                // Line breaks become spaces so the notes fit on one line; "\r\n" turns into two
                // spaces. Null notes give "".
                return this.Notes == null ? "" : this.Notes.Replace("\n", " ").Replace("\r", " ");
            }
        }
    }


    /// <summary>
    /// Parse record of class "BusinessUnits": a named unit of a client company, with an in-memory
    /// selection flag and a stored archive flag.
    /// </summary>
    [ParseClassNameAttribute("BusinessUnits")]
    public class BusinessUnitObject : ParseObject
    {
        /// <summary>
        /// Selection state for a view only. It has no Parse field attribute, so it is not stored.
        /// </summary>
        private bool _itemSelectedInView;

        [ParseFieldNameAttribute("BaseClientCompany")]
        public ClientCompanyObject BaseClientCompany { get { return GetProperty<ClientCompanyObject>(); } set { SetProperty<ClientCompanyObject>(value); } }

        /// <summary>
        /// Returns "&lt;error&gt;" when no company is linked and "" when the company has no name.
        /// </summary>
        public string ClientCompanyName { get { return this.BaseClientCompany != null ? (this.BaseClientCompany.CompanyName ?? "") : "<error>"; } }

        [ParseFieldNameAttribute("BUName")]
        public string BUName { get { return GetProperty<string>(); } set { SetProperty<string>(value); } }

        /// <summary>
        /// For example, BUName "Unit A" with company "Client B" gives "Unit A (Client B)". A null
        /// BUName gives " (Client B)".
        /// </summary>
        public string BusinessUnitWithCompanyName { get { return this.BaseClientCompany == null ? "<error>" : this.BUName + " (" + this.ClientCompanyName +")"; } }

        ////SELECTION

        public bool ItemSelectedInView
        {
            get
            {
                return _itemSelectedInView;
            }
            set
            {
                if (_itemSelectedInView != value)
                {
                    _itemSelectedInView = value;
                    // Raised only when the selection actually changes.
                    this.OnPropertyChanged();
                }
            }
        }

        public string CreatedDateTimeString
        {
            get
            {
                // Uses the same empty-or-local-time formatting as the biometric record.
                return this.CreatedAt == null || this.CreatedAt == DateTime.MinValue ? "" : ((DateTime)this.CreatedAt).ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
            }
        }

        public string UpdatedDateTimeString
        {
            get
            {
                // Same rule and format, applied to UpdatedAt.
                return this.UpdatedAt == null || this.UpdatedAt == DateTime.MinValue ? "" : ((DateTime)this.UpdatedAt).ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Virtual, so subclasses can replace the scheduler identity. Here it is the Parse
        /// ObjectId, which is null until the record is saved.
        /// </summary>
        public virtual string SchedulerId { get { return ObjectId; } }
        /// <summary>
        /// The scheduler shows the unit's name.
        /// </summary>
        public virtual string SchedulerName { get { return this.BUName; } }

        // Archived

        [ParseFieldNameAttribute("Archived")]
        public bool Archived { get { return GetProperty<bool>(); } set { SetProperty<bool>(value); } }

    }

}
