/*
 * Maps one employee record on the Parse backend to a typed object: most properties read and write
 * a named field through GetProperty and SetProperty, while computed properties combine those
 * fields or linked objects into display text. Sensitive values such as the identity number, tax
 * number, contact numbers and birth dates are kept only as ciphertext in numbered EmployeeField
 * properties. The matching plain-text properties decrypt on every read and encrypt on every write,
 * all using one shared IV in EmployeeIv and a key hashed from CKey on each call. Dates are reduced
 * to yyyyMMdd text before encryption and parsed back from it on reads. Three import values live
 * only in memory and raise change notifications, and the remaining computed properties summarise
 * contracts, groups and biometric records for lists.
 */
using System;
using System.Globalization;
using Parse;
using System.Collections.Generic;
using welleDex.Shared.Utility;
using welleDex.Shared.Crypto;
using System.Collections.ObjectModel;
using System.Linq;

namespace welleDex.Shared.Model
{
    /// <summary>
    /// Maps this subclass to the Parse class named Employee, so queries and saves of that class
    /// work through EmployeeObject and its typed properties.
    /// </summary>
    [ParseClassName ("Employee")]
	public class EmployeeObject : ParseObject {

		// non-parse variables
		private string _importStatus;
		/// <summary>
		/// Like _importStatus above, this and the next field are plain members rather than Parse
		/// fields, so they are never saved and are not restored when the object is fetched again;
		/// they back the Import properties further down.
		/// </summary>
		private string _importFlag;
		private string _importNotes;

		/// <summary>
		/// Produces the secret text that every encrypted property hashes into its key through
		/// getHashSha256(CKey, 32). It is rebuilt on each access, so every encrypted read or write
		/// repeats this loop and the hash. The result has to stay identical over time, because any
		/// change to it makes all stored ciphertext undecryptable.
		/// </summary>
		private string CKey {
			get {
                string text = "";
				int num = 0;
				int num2 = 0;
				// Walks positions 0 to 28, so exactly 29 characters are rewritten; the count and
				// each constant below feed into the key and cannot be altered without changing it.
				while (num < 29)
				{
					num2 = text[num];
					// Each character goes through a fixed chain of XOR with a constant,
					// subtraction of its position, a second XOR, another subtraction, XOR with the
					// position and a bitwise complement, so equal characters at different
					// positions give different results.
					num2 = (num2 ^ 35954);
					num2 = (num2 - num);
					num2 = (num2 ^ 38196);
					num2 = (num2 - num);
					num2 = (num2 ^ num);
					num2 = ~num2;
					// Writes the transformed value back in place of position num, keeping only the
					// low 16 bits so it fits in a char; the characters before and after are kept,
					// so the string length does not change.
					text = text.Substring(0, num) + ((char)(num2 & 65535)).ToString() + text.Substring(num + 1, text.Length - (num + 1));
					num++;
				}

                return text;
            }
		}

		/// <summary>
		/// Read as a plain bool, unlike the later flags that are read through bool? and
		/// GetValueOrDefault.
		/// </summary>
		[ParseFieldName("ActiveEmployee")]
		public bool ActiveEmployee {
			get { return GetProperty<bool> ("ActiveEmployee"); }
			set { SetProperty<bool> (value, "ActiveEmployee"); }
		}

        [ParseFieldName("ArchivedEmployee")]
        public bool ArchivedEmployee
        {
            get { return GetProperty<bool>("ArchivedEmployee"); }
            set { SetProperty<bool>(value, "ArchivedEmployee"); }
        }

        /// <summary>
        /// Consulted by DashboardHiddenText further down; HideInAttendanceDashboard is stored
        /// separately and is not reflected there.
        /// </summary>
        [ParseFieldName("HideInClockingDashboard")]
        public bool HideInClockingDashboard {
			get { return GetProperty<bool> ("HideInClockingDashboard"); }
			set { SetProperty<bool> (value, "HideInClockingDashboard"); }
		}

        [ParseFieldName("HideInAttendanceDashboard")]
        public bool HideInAttendanceDashboard
        {
            get { return GetProperty<bool>("HideInAttendanceDashboard"); }
            set { SetProperty<bool>(value, "HideInAttendanceDashboard"); }
        }

        /// <summary>
        /// Employee-level setting; WorkScheduleClockingNotRequired exposes the linked schedule's
        /// own flag, and this class never combines the two.
        /// </summary>
        [ParseFieldName("ClockingNotRequired")]
		public bool ClockingNotRequired {
			get { return GetProperty<bool> ("ClockingNotRequired"); }
			set { SetProperty<bool> (value, "ClockingNotRequired"); }
		}

		// basic employee information
		[ParseFieldName("EmployeeNumber")]
		public string EmployeeNumber {
			get { return GetProperty<string> ("EmployeeNumber"); }
			set { SetProperty<string> (value, "EmployeeNumber"); }
		}

		[ParseFieldName("FirstName")]
		public string FirstName {
			get { return GetProperty<string> ("FirstName"); }
			set { SetProperty<string> (value, "FirstName"); }
		}

		[ParseFieldName("MiddleNames")]
		public string MiddleNames {
			get { return GetProperty<string> ("MiddleNames"); }
			set { SetProperty<string> (value, "MiddleNames"); }
		}

		[ParseFieldName("LastName")]
		public string LastName {
			get { return GetProperty<string> ("LastName"); }
			set { SetProperty<string> (value, "LastName"); }
		}

		[ParseFieldName("KnownAsName")]
		public string KnownAsName {
			get { return GetProperty<string> ("KnownAsName"); }
			set { SetProperty<string> (value, "KnownAsName"); }
		}

		// calculated fields / not parse fields
		public string FullName
		{
			// Null parts concatenate as empty text, so the result is never null or empty: with
			// FirstName "Ann" and no LastName it is "Ann ", and with neither name it is a single
			// space.
			get { return FirstName + " " + LastName; }
		}

		/// <summary>
		/// Puts the number first, e.g. EmployeeNumber "E042" with FullName "Ann Lee" gives "E042 -
		/// Ann Lee"; a null or empty number leaves just FullName.
		/// </summary>
		public string EmployeeNumberWithFullName {
			get { 
				if (!string.IsNullOrEmpty (EmployeeNumber))
					return EmployeeNumber + " - " + FullName;
				return FullName; 
			}
		}

		/// <summary>
		/// Same inputs as EmployeeNumberWithFullName but with the number trailing in brackets, e.g.
		/// "Ann Lee (E042)".
		/// </summary>
		public string EmployeeFullNameWithNumber {
			get {
				if (!string.IsNullOrEmpty(EmployeeNumber))
					return FullName + " (" + EmployeeNumber + ")";
				return FullName;
			}
		}

		// encrypted employee ID fields /decrypt values on demand to save on processing time
		[ParseFieldName("EmployeeRef")]
		public string EmployeeIv {
			// Holds the one IV shared by every encrypted EmployeeField value of this employee. The
			// first encrypted setter that runs while it is empty creates it, and all later
			// encrypts and decrypts reuse it. Replacing it would make existing ciphertexts be
			// decrypted with an IV they were not encrypted with, so it should only change when no
			// protected field holds data or all of them are re-encrypted together.
			get { return GetProperty<string> ("EmployeeIv"); }
			set { SetProperty<string> (value, "EmployeeIv"); }
		}

		/// <summary>
		/// Ciphertext behind EmployeeIdNumber; assigning this directly skips encryption, so plain
		/// values go through EmployeeIdNumber.
		/// </summary>
		[ParseFieldName("EmployeeField1")]
		public string EmployeeField1 {
			get { return GetProperty<string> ("EmployeeField1"); }
			set { SetProperty<string> (value, "EmployeeField1"); }
		}

		/// <summary>
		/// Decrypts EmployeeField1 with the shared IV and a freshly hashed key on every read. If
		/// either the IV or the ciphertext is null or empty it returns an empty string without
		/// calling decrypt, so an unset ID and an empty one look the same to callers.
		/// </summary>
		public string EmployeeIdNumber {
			get { 
				if (string.IsNullOrEmpty (EmployeeIv) || string.IsNullOrEmpty (EmployeeField1))
					return "";
				CryptLib cryptLib = new CryptLib();
				// The key is hashed from CKey again on each call with 32 as the requested size;
				// every protected property uses this exact call, and all of them must keep doing
				// so or their stored values stop decrypting.
				string key = CryptLib.getHashSha256(CKey, 32);
				return cryptLib.decrypt(EmployeeField1, key, EmployeeIv);
			}
			// Generates the IV first when none exists, because encrypt needs it and later decrypts
			// reuse it; the value is then encrypted into EmployeeField1. Unlike the date setters,
			// there is no null check here, so a null value is also passed to encrypt.
			set { 
				CryptLib cryptLib = new CryptLib();
				if (string.IsNullOrEmpty (EmployeeIv))
					EmployeeIv = CryptLib.GenerateRandomIV (16);
				string key = CryptLib.getHashSha256(CKey, 32);
				EmployeeField1 = cryptLib.encrypt(value, key, EmployeeIv);
			}
		}

		/// <summary>
		/// Ciphertext behind DateOfBirth, holding an encrypted eight-digit yyyyMMdd string.
		/// </summary>
		[ParseFieldName("EmployeeField2")]
		public string EmployeeField2 {
			get { return GetProperty<string> ("EmployeeField2"); }
			set { SetProperty<string> (value, "EmployeeField2"); }
		}

		/// <summary>
		/// Decrypts EmployeeField2 and parses it strictly as yyyyMMdd with the invariant culture,
		/// so decrypted text of any other shape makes ParseExact throw instead of returning null.
		/// The date comes back at midnight, since only year, month and day were stored.
		/// </summary>
		public DateTime? DateOfBirth {
			get {
				if (string.IsNullOrEmpty (EmployeeIv) || string.IsNullOrEmpty (EmployeeField2))
					return null;
				CryptLib cryptLib = new CryptLib();
				string key = CryptLib.getHashSha256(CKey, 32);
				return DateTime.ParseExact(cryptLib.decrypt(EmployeeField2, key, EmployeeIv), "yyyyMMdd", CultureInfo.InvariantCulture);
			}
			// A null value clears the ciphertext but leaves EmployeeIv in place for the other
			// fields; a date is reduced to year, month and day before encryption, so any time of
			// day is dropped and a round trip returns midnight.
			set {
				if (value.HasValue) {
					CryptLib cryptLib = new CryptLib();
					if (string.IsNullOrEmpty (EmployeeIv))
						EmployeeIv = CryptLib.GenerateRandomIV (16);
					string key = CryptLib.getHashSha256(CKey, 32);
					// value is known to hold a date here, so Convert.ToDateTime just unwraps it to
					// a plain DateTime.
					DateTime d = Convert.ToDateTime (value);
					string plainText = d.ToString ("yyyyMMdd");
					EmployeeField2 = cryptLib.encrypt(plainText, key, EmployeeIv);
				}
				else
					EmployeeField2 = null;
			}
		}
		/// <summary>
		/// Each access of DateOfBirth decrypts again, so this getter decrypts up to three times;
		/// DateTime.MinValue is treated as no date, and the text uses the current culture's short
		/// date format.
		/// </summary>
		public string DateOfBirthString {
			get {
				if (DateOfBirth.HasValue) {
					if (DateOfBirth.GetValueOrDefault () != DateTime.MinValue)
						return DateOfBirth.GetValueOrDefault ().ToShortDateString ();
				}
				return "";
			}
		}

        /// <summary>
        /// Returns the Years part of an Age built from DateOfBirth and today as text, or an empty
        /// string when no birth date is stored.
        /// </summary>
        public string AgeString
        {
			get {
                if (!DateOfBirth.HasValue)
                    return "";
                else
                {
                    // Age here is the type, distinct from the Age property of this class; only its
                    // Years value is used.
                    Age age = new Age(DateOfBirth.GetValueOrDefault(), DateTime.Today);
                    return string.Format("{0}", age.Years);
                }
            }
		}

        /// <summary>
        /// Same calculation as AgeString but numeric; a missing birth date gives 0, which callers
        /// cannot tell apart from a computed age of 0.
        /// </summary>
        public int Age
        {
			get {
                if (!DateOfBirth.HasValue)
                    return 0;
                else
                {
                    Age age = new Age(DateOfBirth.GetValueOrDefault(), DateTime.Today);
                    return age.Years;
                }
            }
		}

		[ParseFieldName("IdentificationType")]
		public string IdentificationType {
			get { return GetProperty<string> ("IdentificationType"); }
			set { SetProperty<string> (value, "IdentificationType"); }
		}

		[ParseFieldName("PlaceOfBirth")]
		public string PlaceOfBirth {
			get { return GetProperty<string> ("PlaceOfBirth"); }
			set { SetProperty<string> (value, "PlaceOfBirth"); }
		}

		[ParseFieldName("CountryOfBirth")]
		public string CountryOfBirth {
			get { return GetProperty<string> ("CountryOfBirth"); }
			set { SetProperty<string> (value, "CountryOfBirth"); }
		}

		[ParseFieldName("Nationality")]
		public string Nationality {
			get { return GetProperty<string> ("Nationality"); }
			set { SetProperty<string> (value, "Nationality"); }
		}

		[ParseFieldName("Gender")]
		public string Gender {
			get { return GetProperty<string> ("Gender"); }
			set { SetProperty<string> (value, "Gender"); }
		}

		[ParseFieldName("Ethnicity")]
		public string Ethnicity {
			get { return GetProperty<string> ("Ethnicity"); }
			set { SetProperty<string> (value, "Ethnicity"); }
		}

		[ParseFieldName ("Race")]
		public string Race {
			get { return GetProperty<string> ("Race"); }
			set { SetProperty<string> (value, "Race"); }
		}

		[ParseFieldName("MaritalStatus")]
		public string MaritalStatus {
			get { return GetProperty<string> ("MaritalStatus"); }
			set { SetProperty<string> (value, "MaritalStatus"); }
		}

		/// <summary>
		/// Reading as bool? makes an absent or null stored value come back as false; the setter
		/// stores the bool as a nullable value.
		/// </summary>
		[ParseFieldName("DisabilityPerson")]
		public bool DisabilityPerson {
            get { return GetProperty<bool?>("DisabilityPerson").GetValueOrDefault(); }
			set { SetProperty<bool?> (value, "DisabilityPerson"); }
		}

		[ParseFieldName("DisabilityDescription")]
		public string DisabilityDescription {
			get { return GetProperty<string> ("DisabilityDescription"); }
			set { SetProperty<string> (value, "DisabilityDescription"); }
		}

		/// <summary>
		/// Ciphertext behind TaxNumber, encrypted under the same shared IV as the ID number.
		/// </summary>
		[ParseFieldName("EmployeeField3")]
		public string EmployeeField3 {
			get { return GetProperty<string> ("EmployeeField3"); }
			set { SetProperty<string> (value, "EmployeeField3"); }
		}

		/// <summary>
		/// Same scheme as EmployeeIdNumber, backed by EmployeeField3: empty string when the IV or
		/// ciphertext is missing, otherwise a fresh decrypt on each read, and the setter creates
		/// the IV if it is still empty.
		/// </summary>
		public string TaxNumber {
			get { 
				if (string.IsNullOrEmpty (EmployeeIv) || string.IsNullOrEmpty (EmployeeField3))
					return "";
				CryptLib cryptLib = new CryptLib();
				string key = CryptLib.getHashSha256(CKey, 32);
				return cryptLib.decrypt(EmployeeField3, key, EmployeeIv);
			}
			set { 
				CryptLib cryptLib = new CryptLib();
				if (string.IsNullOrEmpty (EmployeeIv))
					EmployeeIv = CryptLib.GenerateRandomIV (16);
				string key = CryptLib.getHashSha256(CKey, 32);
				EmployeeField3 = cryptLib.encrypt(value, key, EmployeeIv);
			}
		}

		[ParseFieldName("WorkPermit")]
		public string WorkPermit {
			get { return GetProperty<string> ("WorkPermit"); }
			set { SetProperty<string> (value, "WorkPermit"); }
		}

		[ParseFieldName("EmploymentStatus")]
		public string EmploymentStatus {
			get { return GetProperty<string> ("EmploymentStatus"); }
			set { SetProperty<string> (value, "EmploymentStatus"); }
		}

		[ParseFieldName("EmploymentStart")]
		public DateTime? EmploymentStart {
			get { return GetProperty<DateTime?> ("EmploymentStart"); }
			set { SetProperty<DateTime?> (value, "EmploymentStart"); }
		}

		[ParseFieldName("EmploymentEnd")]
		public DateTime? EmploymentEnd {
			get { return GetProperty<DateTime?> ("EmploymentEnd"); }
			set { SetProperty<DateTime?> (value, "EmploymentEnd"); }
		}

		/// <summary>
		/// Adds YearsService over every contract and formats the sum with two decimals in the
		/// current culture, e.g. 1.5 and 2.25 give "3.75"; an empty list gives zero with two
		/// decimals, and a missing list gives an empty string.
		/// </summary>
		public string YearsServiceString {
			get {
				if (Contracts != null) {
					double years =  Contracts.Sum(x => x.YearsService);
					return string.Format("{0:N2}", years);
				}
				return "";
			}
		}

		/// <summary>
		/// Numeric twin of YearsServiceString; both a missing and an empty contract list give 0.
		/// </summary>
		public double YearsService {
			get {
				if (Contracts != null) {
					return Contracts.Sum(x => x.YearsService);
				}
				return 0;
			}
		}

		/// <summary>
		/// Links to a separate rate code object; the three properties below read its fields and
		/// each has its own fallback when no code is linked.
		/// </summary>
		[ParseFieldName("RatesCode")]
        public RateCodesObject RatesCode
        {
			get { return GetProperty<RateCodesObject> ("RatesCode"); }
			set { SetProperty<RateCodesObject> (value, "RatesCode"); }
		}

        /// <summary>
        /// Empty string when there is no rate code or its CodeName is null, so bindings never
        /// receive null.
        /// </summary>
        public string RatesCodeName
        {
            get
            {
                return RatesCode?.CodeName ?? "";
            }
        }

        /// <summary>
        /// The null-conditional turns RateAmount into a nullable float, which falls back to 0 when
        /// no rate code is linked.
        /// </summary>
        public float RatesCodeAmount
        {
            get
            {
                return RatesCode?.RateAmount ?? 0f;
            }
        }

        /// <summary>
        /// Shows "N/A" rather than an empty string when there is no rate code or its
        /// MeasurementType is null.
        /// </summary>
        public string RatesCodeMeasurement
        {
            get
            {
                return RatesCode?.MeasurementType ?? "N/A";
            }
        }

		[ParseFieldName ("BaseClientCompany")]
        public ClientCompanyObject BaseClientCompany
        {
			get { return GetProperty<ClientCompanyObject> ("BaseClientCompany"); }
			set { SetProperty<ClientCompanyObject> (value, "BaseClientCompany"); }
		}

        /// <summary>
        /// Shows "&lt;error&gt;" when no base company is linked or its CompanyName is null, so a
        /// missing link stands out in lists.
        /// </summary>
        public string ClientCompanyName
        {
            get
            {
                return BaseClientCompany?.CompanyName ?? "<error>";
            }
        }

		[ParseFieldName("EmployeeTeam")]
        public EmployeeTeamObject EmployeeTeam
        {
			get { return GetProperty<EmployeeTeamObject> ("EmployeeTeam"); }
			set { SetProperty<EmployeeTeamObject> (value, "EmployeeTeam"); }
		}

		/// <summary>
		/// Links to another EmployeeObject, so managers are employees of the same class and can
		/// themselves have managers.
		/// </summary>
		[ParseFieldName("Manager")]
		public EmployeeObject Manager {
			get { return GetProperty<EmployeeObject> ("Manager"); }
			set { SetProperty<EmployeeObject> (value, "Manager"); }
		}
		/// <summary>
		/// Uses the manager's FullName, so a linked manager with no names yields a single space,
		/// while no manager at all yields an empty string.
		/// </summary>
		public string ManagerFullName {
			get { 
				if (Manager != null)
					return Manager.FullName;
				return ""; 
			}
		}

		[ParseFieldName("WorkSchedule")]
		public EmployeeWorkScheduleObject WorkSchedule {
			get { return GetProperty<EmployeeWorkScheduleObject> ("WorkSchedule"); }
			set { SetProperty<EmployeeWorkScheduleObject> (value, "WorkSchedule"); }
		}
		/// <summary>
		/// Empty string when no schedule is linked; the next property falls back to false in the
		/// same case.
		/// </summary>
		public string WorkScheduleName {
			get { 
				if (WorkSchedule != null)
					return WorkSchedule.Name;
				return "";
			}
		}
		public bool WorkScheduleClockingNotRequired {
			get { 
				if (WorkSchedule != null)
					return WorkSchedule.ClockingNotRequired;
				return false;
			}
		}

		[ParseFieldName("PositionType")]
		public string PositionType {
			get { return GetProperty<string> ("PositionType"); }
			set { SetProperty<string> (value, "PositionType"); }
		}

		[ParseFieldName("BusinessUnit")]
		public BusinessUnitObject BusinessUnit {
			get { return GetProperty<BusinessUnitObject> ("BusinessUnit"); }
			set { SetProperty<BusinessUnitObject> (value, "BusinessUnit"); }
		}

		/// <summary>
		/// Empty string when no business unit is linked; otherwise whatever BUName holds is
		/// returned unchanged.
		/// </summary>
		public string BusinessUnitName {
			get { 
				if (BusinessUnit == null)
					return "";
				return BusinessUnit.BUName;
			}
		}

		/// <summary>
		/// List of linked biometric detail objects; HasBiometricRecords and
		/// BiometricRecordsCollection are both derived from it.
		/// </summary>
		[ParseFieldName("BiometricRecords")]
		public IList<BiometricDetailsObject> BiometricRecords {
			get { return GetProperty<IList<BiometricDetailsObject>> ("BiometricRecords"); }
			set { SetProperty<IList<BiometricDetailsObject>> (value, "BiometricRecords"); }
		}

		/// <summary>
		/// False for both a missing list and an empty one; HasBiometricRecordsText turns this into
		/// display text.
		/// </summary>
		public bool HasBiometricRecords {
			get {
				return BiometricRecords != null && BiometricRecords.Count > 0;
			}
		}

		/// <summary>
		/// Separate stored flag: nothing in this class sets it from BiometricRecords or the
		/// reverse, so the two can disagree. An absent value reads as false.
		/// </summary>
		[ParseFieldName("BiometricData")]
		public bool BiometricData {
            get { return GetProperty<bool?>("BiometricData").GetValueOrDefault(); }
			set { SetProperty<bool> (value, "BiometricData"); }
		}

        /// <summary>
        /// Returns a new ObservableCollection on every call, copying the current records; adding or
        /// removing items in it does not change BiometricRecords, and a missing list gives an empty
        /// collection.
        /// </summary>
        public ObservableCollection<BiometricDetailsObject> BiometricRecordsCollection
        {
            get
            {
                if (BiometricRecords == null)
                    return new ObservableCollection<BiometricDetailsObject>();
                else
                {
                    return new ObservableCollection<BiometricDetailsObject>(BiometricRecords);
                }
            }
        }

        [ParseFieldName("JobTitle")]
        public EmployeeJobTitleObject JobTitle
        {
			get { return GetProperty<EmployeeJobTitleObject> ("JobTitle"); }
			set { SetProperty<EmployeeJobTitleObject> (value, "JobTitle"); }
		}

        [ParseFieldName("SectoralDetermination")]
		public string SectoralDetermination {
			get { return GetProperty<string> ("SectoralDetermination"); }
			set { SetProperty<string> (value, "SectoralDetermination"); }
		}

		[ParseFieldName("OccupationalCategory")]
        public string OccupationalCategory
        {
			get { return GetProperty<string> ("OccupationalCategory"); }
			set { SetProperty<string> (value, "OccupationalCategory"); }
		}

		[ParseFieldName("OccupationalLevel")]
		public string OccupationalLevel {
			get { return GetProperty<string> ("OccupationalLevel"); }
			set { SetProperty<string> (value, "OccupationalLevel"); }
		}

		/// <summary>
		/// Like the other flags in this group, read through bool? so an absent or null value
		/// becomes false.
		/// </summary>
		[ParseFieldName("IsPermanent")]
		public bool IsPermanent {
            get { return GetProperty<bool?>("IsPermanent").GetValueOrDefault(); }
			set { SetProperty<bool> (value, "IsPermanent"); }
		}

		[ParseFieldName("IsDriver")]
		public bool IsDriver {
            get { return GetProperty<bool?>("IsDriver").GetValueOrDefault(); }
			set { SetProperty<bool> (value, "IsDriver"); }
		}

		[ParseFieldName("IsSupervisory")]
		public bool IsSupervisory {
            get { return GetProperty<bool?>("IsSupervisory").GetValueOrDefault(); }
			set { SetProperty<bool> (value, "IsSupervisory"); }
		}

		[ParseFieldName("IsTrained")]
		public bool IsTrained {
            get { return GetProperty<bool?>("IsTrained").GetValueOrDefault(); }
			set { SetProperty<bool> (value, "IsTrained"); }
		}

		/// <summary>
		/// Stored separately from ArchivedEmployee near the top; this class keeps the two flags
		/// independent.
		/// </summary>
		[ParseFieldName("Archived")]
		public bool Archived {
            get { return GetProperty<bool?>("Archived").GetValueOrDefault(); }
			set { SetProperty<bool> (value, "Archived"); }
		}

		[ParseFieldName("AddressPostalBox")]
		public string AddressPostalBox {
			get { return GetProperty<string> ("AddressPostalBox"); }
			set { SetProperty<string> (value, "AddressPostalBox"); }
		}

		[ParseFieldName("AddressPostalSuite")]
		public string AddressPostalSuite {
			get { return GetProperty<string> ("AddressPostalSuite"); }
			set { SetProperty<string> (value, "AddressPostalSuite"); }
		}

		[ParseFieldName("AddressPostalSuburb")]
		public string AddressPostalSuburb {
			get { return GetProperty<string> ("AddressPostalSuburb"); }
			set { SetProperty<string> (value, "AddressPostalSuburb"); }
		}

		[ParseFieldName("AddressPostalTown")]
		public string AddressPostalTown {
			get { return GetProperty<string> ("AddressPostalTown"); }
			set { SetProperty<string> (value, "AddressPostalTown"); }
		}

		[ParseFieldName("AddressPostalCode")]
		public string AddressPostalCode {
			get { return GetProperty<string> ("AddressPostalCode"); }
			set { SetProperty<string> (value, "AddressPostalCode"); }
		}

		[ParseFieldName("AddressStreetNumber")]
		public string AddressStreetNumber {
			get { return GetProperty<string> ("AddressStreetNumber"); }
			set { SetProperty<string> (value, "AddressStreetNumber"); }
		}

		[ParseFieldName("AddressStreetComplex")]
		public string AddressStreetComplex {
			get { return GetProperty<string> ("AddressStreetComplex"); }
			set { SetProperty<string> (value, "AddressStreetComplex"); }
		}

		[ParseFieldName("AddressStreetName")]
		public string AddressStreetName {
			get { return GetProperty<string> ("AddressStreetName"); }
			set { SetProperty<string> (value, "AddressStreetName"); }
		}

		[ParseFieldName("AddressStreetSuburb")]
		public string AddressStreetSuburb {
			get { return GetProperty<string> ("AddressStreetSuburb"); }
			set { SetProperty<string> (value, "AddressStreetSuburb"); }
		}

		[ParseFieldName("AddressStreetTown")]
		public string AddressStreetTown {
			get { return GetProperty<string> ("AddressStreetTown"); }
			set { SetProperty<string> (value, "AddressStreetTown"); }
		}

		[ParseFieldName("AddressStreetCode")]
		public string AddressStreetCode {
			get { return GetProperty<string> ("AddressStreetCode"); }
			set { SetProperty<string> (value, "AddressStreetCode"); }
		}

		[ParseFieldName("KinName")]
		public string KinName {
			get { return GetProperty<string> ("KinName"); }
			set { SetProperty<string> (value, "KinName"); }
		}

		[ParseFieldName("KinRelationship")]
		public string KinRelationship {
			get { return GetProperty<string> ("KinRelationship"); }
			set { SetProperty<string> (value, "KinRelationship"); }
		}

		[ParseFieldName("KinAddress")]
		public string KinAddress {
			get { return GetProperty<string> ("KinAddress"); }
			set { SetProperty<string> (value, "KinAddress"); }
		}

		/// <summary>
		/// Ciphertext behind KinTelephone; KinName, KinRelationship and KinAddress above are stored
		/// as plain text.
		/// </summary>
		[ParseFieldName("EmployeeField4")]
		public string EmployeeField4 {
			get { return GetProperty<string> ("EmployeeField4"); }
			set { SetProperty<string> (value, "EmployeeField4"); }
		}

		/// <summary>
		/// Encrypted with the same key and shared IV as the other protected fields; reads return an
		/// empty string until both EmployeeIv and EmployeeField4 hold data.
		/// </summary>
		public string KinTelephone {
			get { 
				if (string.IsNullOrEmpty (EmployeeIv) || string.IsNullOrEmpty (EmployeeField4))
					return "";
				CryptLib cryptLib = new CryptLib();
				string key = CryptLib.getHashSha256(CKey, 32);
				return cryptLib.decrypt(EmployeeField4, key, EmployeeIv);
			}
			set { 
				CryptLib cryptLib = new CryptLib();
				if (string.IsNullOrEmpty (EmployeeIv))
					EmployeeIv = CryptLib.GenerateRandomIV (16);
				string key = CryptLib.getHashSha256(CKey, 32);
				EmployeeField4 = cryptLib.encrypt(value, key, EmployeeIv);
			}
		}

		[ParseFieldName("EmployeeField5")]
		public string EmployeeField5 {
			get { return GetProperty<string> ("EmployeeField5"); }
			set { SetProperty<string> (value, "EmployeeField5"); }
		}

		/// <summary>
		/// Same pattern backed by EmployeeField5; setting it also creates EmployeeIv if this is the
		/// first protected value written for the employee.
		/// </summary>
		public string KinCellular {
			get { 
				if (string.IsNullOrEmpty (EmployeeIv) || string.IsNullOrEmpty (EmployeeField5))
					return "";
				CryptLib cryptLib = new CryptLib();
				string key = CryptLib.getHashSha256(CKey, 32);
				return cryptLib.decrypt(EmployeeField5, key, EmployeeIv);
			}
			set { 
				CryptLib cryptLib = new CryptLib();
				if (string.IsNullOrEmpty (EmployeeIv))
					EmployeeIv = CryptLib.GenerateRandomIV (16);
				string key = CryptLib.getHashSha256(CKey, 32);
				EmployeeField5 = cryptLib.encrypt(value, key, EmployeeIv);
			}
		}

		[ParseFieldName("EmployeeField6")]
        public string EmployeeField6
        {
			get { return GetProperty<string> ("EmployeeField6"); }
			set { SetProperty<string> (value, "EmployeeField6"); }
		}

		/// <summary>
		/// Backed by EmployeeField6; an empty result can come from a missing IV or ciphertext as
		/// well as from a stored empty value.
		/// </summary>
		public string MedicalBlood {
			get { 
				if (string.IsNullOrEmpty (EmployeeIv) || string.IsNullOrEmpty (EmployeeField6))
					return "";
				CryptLib cryptLib = new CryptLib();
				string key = CryptLib.getHashSha256(CKey, 32);
				return cryptLib.decrypt(EmployeeField6, key, EmployeeIv);
			}
			set { 
				CryptLib cryptLib = new CryptLib();
				if (string.IsNullOrEmpty (EmployeeIv))
					EmployeeIv = CryptLib.GenerateRandomIV (16);
				string key = CryptLib.getHashSha256(CKey, 32);
				EmployeeField6 = cryptLib.encrypt(value, key, EmployeeIv);
			}
		}

		/// <summary>
		/// Stored unencrypted, as are the doctor and medical aid details apart from
		/// MedicalAidNumber.
		/// </summary>
		[ParseFieldName("MedicalAllergies")]
		public string MedicalAllergies {
			get { return GetProperty<string> ("MedicalAllergies"); }
			set { SetProperty<string> (value, "MedicalAllergies"); }
		}

		[ParseFieldName("MedicalDoctorName")]
		public string MedicalDoctorName {
			get { return GetProperty<string> ("MedicalDoctorName"); }
			set { SetProperty<string> (value, "MedicalDoctorName"); }
		}

		[ParseFieldName("MedicalDoctorTelephone")]
		public string MedicalDoctorTelephone {
			get { return GetProperty<string> ("MedicalDoctorTelephone"); }
			set { SetProperty<string> (value, "MedicalDoctorTelephone"); }
		}

		[ParseFieldName("MedicalAidProvider")]
		public string MedicalAidProvider {
			get { return GetProperty<string> ("MedicalAidProvider"); }
			set { SetProperty<string> (value, "MedicalAidProvider"); }
		}

		[ParseFieldName("MedicalAidPlan")]
		public string MedicalAidPlan {
			get { return GetProperty<string> ("MedicalAidPlan"); }
			set { SetProperty<string> (value, "MedicalAidPlan"); }
		}

		[ParseFieldName("EmployeeField7")]
		public string EmployeeField7 {
			get { return GetProperty<string> ("EmployeeField7"); }
			set { SetProperty<string> (value, "EmployeeField7"); }
		}

		/// <summary>
		/// The only medical aid value that is encrypted, backed by EmployeeField7 and the shared
		/// IV.
		/// </summary>
		public string MedicalAidNumber {
			get { 
				if (string.IsNullOrEmpty (EmployeeIv) || string.IsNullOrEmpty (EmployeeField7))
					return "";
				CryptLib cryptLib = new CryptLib();
				string key = CryptLib.getHashSha256(CKey, 32);
				return cryptLib.decrypt(EmployeeField7, key, EmployeeIv);
			}
			set { 
				CryptLib cryptLib = new CryptLib();
				if (string.IsNullOrEmpty (EmployeeIv))
					EmployeeIv = CryptLib.GenerateRandomIV (16);
				string key = CryptLib.getHashSha256(CKey, 32);
				EmployeeField7 = cryptLib.encrypt(value, key, EmployeeIv);
			}
		}

		[ParseFieldName("MedicalAidTelephone")]
		public string MedicalAidTelephone {
			get { return GetProperty<string> ("MedicalAidTelephone"); }
			set { SetProperty<string> (value, "MedicalAidTelephone"); }
		}

		/// <summary>
		/// Spouse name and occupation are plain text; the ID number, three phone numbers, birth
		/// date and marriage date are encrypted in EmployeeField8 to EmployeeField13.
		/// </summary>
		[ParseFieldName("SpouseName")]
		public string SpouseName {
			get { return GetProperty<string> ("SpouseName"); }
			set { SetProperty<string> (value, "SpouseName"); }
		}

		[ParseFieldName("SpouseOccupation")]
		public string SpouseOccupation {
			get { return GetProperty<string> ("SpouseOccupation"); }
			set { SetProperty<string> (value, "SpouseOccupation"); }
		}

		[ParseFieldName("EmployeeField8")]
		public string EmployeeField8 {
			get { return GetProperty<string> ("EmployeeField8"); }
			set { SetProperty<string> (value, "EmployeeField8"); }
		}

		/// <summary>
		/// Decrypts EmployeeField8 with the same key and IV that protect the employee's own ID
		/// number.
		/// </summary>
		public string SpouseIdNumber {
			get { 
				if (string.IsNullOrEmpty (EmployeeIv) || string.IsNullOrEmpty (EmployeeField8))
					return "";
				CryptLib cryptLib = new CryptLib();
				string key = CryptLib.getHashSha256(CKey, 32);
				return cryptLib.decrypt(EmployeeField8, key, EmployeeIv);
			}
			set { 
				CryptLib cryptLib = new CryptLib();
				if (string.IsNullOrEmpty (EmployeeIv))
					EmployeeIv = CryptLib.GenerateRandomIV (16);
				string key = CryptLib.getHashSha256(CKey, 32);
				EmployeeField8 = cryptLib.encrypt(value, key, EmployeeIv);
			}
		}

		[ParseFieldName("EmployeeField9")]
		public string EmployeeField9 {
			get { return GetProperty<string> ("EmployeeField9"); }
			set { SetProperty<string> (value, "EmployeeField9"); }
		}

		/// <summary>
		/// Backed by EmployeeField9; like every protected string, the setter encrypts without
		/// checking value for null.
		/// </summary>
		public string SpouseTelephoneHome {
			get { 
				if (string.IsNullOrEmpty (EmployeeIv) || string.IsNullOrEmpty (EmployeeField9))
					return "";
				CryptLib cryptLib = new CryptLib();
				string key = CryptLib.getHashSha256(CKey, 32);
				return cryptLib.decrypt(EmployeeField9, key, EmployeeIv);
			}
			set { 
				CryptLib cryptLib = new CryptLib();
				if (string.IsNullOrEmpty (EmployeeIv))
					EmployeeIv = CryptLib.GenerateRandomIV (16);
				string key = CryptLib.getHashSha256(CKey, 32);
				EmployeeField9 = cryptLib.encrypt(value, key, EmployeeIv);
			}
		}

		[ParseFieldName("EmployeeField10")]
		public string EmployeeField10 {
			get { return GetProperty<string> ("EmployeeField10"); }
			set { SetProperty<string> (value, "EmployeeField10"); }
		}

		/// <summary>
		/// Backed by EmployeeField10, following the same empty-string fallback on reads.
		/// </summary>
		public string SpouseTelephoneWork {
			get { 
				if (string.IsNullOrEmpty (EmployeeIv) || string.IsNullOrEmpty (EmployeeField10))
					return "";
				CryptLib cryptLib = new CryptLib();
				string key = CryptLib.getHashSha256(CKey, 32);
				return cryptLib.decrypt(EmployeeField10, key, EmployeeIv);
			}
			set { 
				CryptLib cryptLib = new CryptLib();
				if (string.IsNullOrEmpty (EmployeeIv))
					EmployeeIv = CryptLib.GenerateRandomIV (16);
				string key = CryptLib.getHashSha256(CKey, 32);
				EmployeeField10 = cryptLib.encrypt(value, key, EmployeeIv);
			}
		}

		[ParseFieldName("EmployeeField11")]
		public string EmployeeField11 {
			get { return GetProperty<string> ("EmployeeField11"); }
			set { SetProperty<string> (value, "EmployeeField11"); }
		}

		/// <summary>
		/// Backed by EmployeeField11; the setter creates EmployeeIv when it is still empty.
		/// </summary>
		public string SpouseCellular {
			get { 
				if (string.IsNullOrEmpty (EmployeeIv) || string.IsNullOrEmpty (EmployeeField11))
					return "";
				CryptLib cryptLib = new CryptLib();
				string key = CryptLib.getHashSha256(CKey, 32);
				return cryptLib.decrypt(EmployeeField11, key, EmployeeIv);
			}
			set { 
				CryptLib cryptLib = new CryptLib();
				if (string.IsNullOrEmpty (EmployeeIv))
					EmployeeIv = CryptLib.GenerateRandomIV (16);
				string key = CryptLib.getHashSha256(CKey, 32);
				EmployeeField11 = cryptLib.encrypt(value, key, EmployeeIv);
			}
		}

		[ParseFieldName("EmployeeField12")]
		public string EmployeeField12 {
			get { return GetProperty<string> ("EmployeeField12"); }
			set { SetProperty<string> (value, "EmployeeField12"); }
		}

		/// <summary>
		/// Same yyyyMMdd scheme as DateOfBirth, backed by EmployeeField12: null when nothing is
		/// stored, and a ParseExact exception if the decrypted text has another form.
		/// </summary>
		public DateTime? SpouseDob {
			get {
				if (string.IsNullOrEmpty (EmployeeIv) || string.IsNullOrEmpty (EmployeeField12))
					return null;
				CryptLib cryptLib = new CryptLib();
				string key = CryptLib.getHashSha256(CKey, 32);
				return DateTime.ParseExact(cryptLib.decrypt(EmployeeField12, key, EmployeeIv), "yyyyMMdd", CultureInfo.InvariantCulture);
			}
			set {
				if (value.HasValue) {
					CryptLib cryptLib = new CryptLib();
					if (string.IsNullOrEmpty (EmployeeIv))
						EmployeeIv = CryptLib.GenerateRandomIV (16);
					string key = CryptLib.getHashSha256(CKey, 32);
					DateTime d = Convert.ToDateTime (value);
					string plainText = d.ToString ("yyyyMMdd");
					EmployeeField12 = cryptLib.encrypt(plainText, key, EmployeeIv);
				}
				else
					EmployeeField12 = null;
			}
		}

		[ParseFieldName("EmployeeField13")]
		public string EmployeeField13 {
			get { return GetProperty<string> ("EmployeeField13"); }
			set { SetProperty<string> (value, "EmployeeField13"); }
		}

		/// <summary>
		/// Backed by EmployeeField13; setting null clears only this field and keeps the shared IV
		/// for the others.
		/// </summary>
		public DateTime? SpouseMarriageDate {
			get {
				if (string.IsNullOrEmpty (EmployeeIv) || string.IsNullOrEmpty (EmployeeField13))
					return null;
				CryptLib cryptLib = new CryptLib();
				string key = CryptLib.getHashSha256(CKey, 32);
				return DateTime.ParseExact(cryptLib.decrypt(EmployeeField13, key, EmployeeIv), "yyyyMMdd", CultureInfo.InvariantCulture);
			}
			set {
				if (value.HasValue) {
					CryptLib cryptLib = new CryptLib();
					if (string.IsNullOrEmpty (EmployeeIv))
						EmployeeIv = CryptLib.GenerateRandomIV (16);
					string key = CryptLib.getHashSha256(CKey, 32);
					DateTime d = Convert.ToDateTime (value);
					string plainText = d.ToString ("yyyyMMdd");
					EmployeeField13 = cryptLib.encrypt(plainText, key, EmployeeIv);
				}
				else
					EmployeeField13 = null;
			}
		}

		/// <summary>
		/// Each of the six child slots pairs a plain name with an encrypted birth date in
		/// EmployeeField14 to EmployeeField19; name and date are independent, so clearing one
		/// leaves the other.
		/// </summary>
		[ParseFieldName("Child1Name")]
		public string Child1Name {
			get { return GetProperty<string> ("Child1Name"); }
			set { SetProperty<string> (value, "Child1Name"); }
		}

		[ParseFieldName("EmployeeField14")]
		public string EmployeeField14 {
			get { return GetProperty<string> ("EmployeeField14"); }
			set { SetProperty<string> (value, "EmployeeField14"); }
		}

		/// <summary>
		/// Follows the DateOfBirth scheme: the date is stored as encrypted yyyyMMdd text, so any
		/// time of day is lost.
		/// </summary>
		public DateTime? Child1Dob {
			get {
				if (string.IsNullOrEmpty (EmployeeIv) || string.IsNullOrEmpty (EmployeeField14))
					return null;
				CryptLib cryptLib = new CryptLib();
				string key = CryptLib.getHashSha256(CKey, 32);
				return DateTime.ParseExact(cryptLib.decrypt(EmployeeField14, key, EmployeeIv), "yyyyMMdd", CultureInfo.InvariantCulture);
			}
			set {
				if (value.HasValue) {
					CryptLib cryptLib = new CryptLib();
					if (string.IsNullOrEmpty (EmployeeIv))
						EmployeeIv = CryptLib.GenerateRandomIV (16);
					string key = CryptLib.getHashSha256(CKey, 32);
					DateTime d = Convert.ToDateTime (value);
					string plainText = d.ToString ("yyyyMMdd");
					EmployeeField14 = cryptLib.encrypt(plainText, key, EmployeeIv);
				}
				else
					EmployeeField14 = null;
			}
		}

		[ParseFieldName("Child2Name")]
		public string Child2Name {
			get { return GetProperty<string> ("Child2Name"); }
			set { SetProperty<string> (value, "Child2Name"); }
		}

		[ParseFieldName("EmployeeField15")]
		public string EmployeeField15 {
			get { return GetProperty<string> ("EmployeeField15"); }
			set { SetProperty<string> (value, "EmployeeField15"); }
		}

		/// <summary>
		/// Backed by EmployeeField15 with the same null and parse behaviour as the other encrypted
		/// dates.
		/// </summary>
		public DateTime? Child2Dob {
			get {
				if (string.IsNullOrEmpty (EmployeeIv) || string.IsNullOrEmpty (EmployeeField15))
					return null;
				CryptLib cryptLib = new CryptLib();
				string key = CryptLib.getHashSha256(CKey, 32);
				return DateTime.ParseExact(cryptLib.decrypt(EmployeeField15, key, EmployeeIv), "yyyyMMdd", CultureInfo.InvariantCulture);
			}
			set {
				if (value.HasValue) {
					CryptLib cryptLib = new CryptLib();
					if (string.IsNullOrEmpty (EmployeeIv))
						EmployeeIv = CryptLib.GenerateRandomIV (16);
					string key = CryptLib.getHashSha256(CKey, 32);
					DateTime d = Convert.ToDateTime (value);
					string plainText = d.ToString ("yyyyMMdd");
					EmployeeField15 = cryptLib.encrypt(plainText, key, EmployeeIv);
				}
				else
					EmployeeField15 = null;
			}
		}

		[ParseFieldName("Child3Name")]
		public string Child3Name {
			get { return GetProperty<string> ("Child3Name"); }
			set { SetProperty<string> (value, "Child3Name"); }
		}

		[ParseFieldName("EmployeeField16")]
		public string EmployeeField16 {
			get { return GetProperty<string> ("EmployeeField16"); }
			set { SetProperty<string> (value, "EmployeeField16"); }
		}

		/// <summary>
		/// Backed by EmployeeField16; a null assignment clears only this child's date.
		/// </summary>
		public DateTime? Child3Dob {
			get {
				if (string.IsNullOrEmpty (EmployeeIv) || string.IsNullOrEmpty (EmployeeField16))
					return null;
				CryptLib cryptLib = new CryptLib();
				string key = CryptLib.getHashSha256(CKey, 32);
				return DateTime.ParseExact(cryptLib.decrypt(EmployeeField16, key, EmployeeIv), "yyyyMMdd", CultureInfo.InvariantCulture);
			}
			set {
				if (value.HasValue) {
					CryptLib cryptLib = new CryptLib();
					if (string.IsNullOrEmpty (EmployeeIv))
						EmployeeIv = CryptLib.GenerateRandomIV (16);
					string key = CryptLib.getHashSha256(CKey, 32);
					DateTime d = Convert.ToDateTime (value);
					string plainText = d.ToString ("yyyyMMdd");
					EmployeeField16 = cryptLib.encrypt(plainText, key, EmployeeIv);
				}
				else
					EmployeeField16 = null;
			}
		}

		[ParseFieldName("Child4Name")]
		public string Child4Name {
			get { return GetProperty<string> ("Child4Name"); }
			set { SetProperty<string> (value, "Child4Name"); }
		}

		[ParseFieldName("EmployeeField17")]
		public string EmployeeField17 {
			get { return GetProperty<string> ("EmployeeField17"); }
			set { SetProperty<string> (value, "EmployeeField17"); }
		}

		/// <summary>
		/// Backed by EmployeeField17 under the shared IV.
		/// </summary>
		public DateTime? Child4Dob {
			get {
				if (string.IsNullOrEmpty (EmployeeIv) || string.IsNullOrEmpty (EmployeeField17))
					return null;
				CryptLib cryptLib = new CryptLib();
				string key = CryptLib.getHashSha256(CKey, 32);
				return DateTime.ParseExact(cryptLib.decrypt(EmployeeField17, key, EmployeeIv), "yyyyMMdd", CultureInfo.InvariantCulture);
			}
			set {
				if (value.HasValue) {
					CryptLib cryptLib = new CryptLib();
					if (string.IsNullOrEmpty (EmployeeIv))
						EmployeeIv = CryptLib.GenerateRandomIV (16);
					string key = CryptLib.getHashSha256(CKey, 32);
					DateTime d = Convert.ToDateTime (value);
					string plainText = d.ToString ("yyyyMMdd");
					EmployeeField17 = cryptLib.encrypt(plainText, key, EmployeeIv);
				}
				else
					EmployeeField17 = null;
			}
		}

		[ParseFieldName("Child5Name")]
		public string Child5Name {
			get { return GetProperty<string> ("Child5Name"); }
			set { SetProperty<string> (value, "Child5Name"); }
		}

		[ParseFieldName("EmployeeField18")]
		public string EmployeeField18 {
			get { return GetProperty<string> ("EmployeeField18"); }
			set { SetProperty<string> (value, "EmployeeField18"); }
		}

		/// <summary>
		/// Backed by EmployeeField18; reads return null when the IV or ciphertext is missing.
		/// </summary>
		public DateTime? Child5Dob {
			get {
				if (string.IsNullOrEmpty (EmployeeIv) || string.IsNullOrEmpty (EmployeeField18))
					return null;
				CryptLib cryptLib = new CryptLib();
				string key = CryptLib.getHashSha256(CKey, 32);
				return DateTime.ParseExact(cryptLib.decrypt(EmployeeField18, key, EmployeeIv), "yyyyMMdd", CultureInfo.InvariantCulture);
			}
			set {
				if (value.HasValue) {
					CryptLib cryptLib = new CryptLib();
					if (string.IsNullOrEmpty (EmployeeIv))
						EmployeeIv = CryptLib.GenerateRandomIV (16);
					string key = CryptLib.getHashSha256(CKey, 32);
					DateTime d = Convert.ToDateTime (value);
					string plainText = d.ToString ("yyyyMMdd");
					EmployeeField18 = cryptLib.encrypt(plainText, key, EmployeeIv);
				}
				else
					EmployeeField18 = null;
			}
		}

		[ParseFieldName("Child6Name")]
		public string Child6Name {
			get { return GetProperty<string> ("Child6Name"); }
			set { SetProperty<string> (value, "Child6Name"); }
		}

		[ParseFieldName("EmployeeField19")]
		public string EmployeeField19 {
			get { return GetProperty<string> ("EmployeeField19"); }
			set { SetProperty<string> (value, "EmployeeField19"); }
		}

		/// <summary>
		/// Backed by EmployeeField19, the last of the encrypted child birth dates.
		/// </summary>
		public DateTime? Child6Dob {
			get {
				if (string.IsNullOrEmpty (EmployeeIv) || string.IsNullOrEmpty (EmployeeField19))
					return null;
				CryptLib cryptLib = new CryptLib();
				string key = CryptLib.getHashSha256(CKey, 32);
				return DateTime.ParseExact(cryptLib.decrypt(EmployeeField19, key, EmployeeIv), "yyyyMMdd", CultureInfo.InvariantCulture);
			}
			set {
				if (value.HasValue) {
					CryptLib cryptLib = new CryptLib();
					if (string.IsNullOrEmpty (EmployeeIv))
						EmployeeIv = CryptLib.GenerateRandomIV (16);
					string key = CryptLib.getHashSha256(CKey, 32);
					DateTime d = Convert.ToDateTime (value);
					string plainText = d.ToString ("yyyyMMdd");
					EmployeeField19 = cryptLib.encrypt(plainText, key, EmployeeIv);
				}
				else
					EmployeeField19 = null;
			}
		}

		// non-parse attributes
		public string ImportStatus {
			get { return _importStatus; }
			// Raises OnPropertyChanged only when the value really changes, so bindings are not
			// refreshed by a repeated assignment; the value lives only in this instance and is not
			// saved to Parse.
			set { 
				if (_importStatus != value) {
					_importStatus = value;
					OnPropertyChanged ("ImportStatus");
				}
			}
		}

		public string ImportFlag {
			get { return _importFlag; }
			// Same change check and notification as ImportStatus, under the name ImportFlag.
			set { 
				if (_importFlag != value) {
					_importFlag = value;
					OnPropertyChanged ("ImportFlag");
				}
			}
		}

		public string ImportNotes {
			get { return _importNotes; }
			// Same change check and notification as ImportStatus, under the name ImportNotes.
			set { 
				if (_importNotes != value) {
					_importNotes = value;
					OnPropertyChanged ("ImportNotes");
				}
			}
		}

		/// <summary>
		/// First character of EmployeeNumberWithFullName, e.g. "E" for "E042 - Ann Lee" or "A" for
		/// an employee named Ann without a number; that text is never empty, so an employee with no
		/// number and no first name gets a single space.
		/// </summary>
		public string EmployeeNumberIndex {
            get
            {
                if (!string.IsNullOrEmpty(EmployeeNumberWithFullName))
                    return EmployeeNumberWithFullName.Substring(0, 1);
                else
                    return "";
            }
		}

		public string DashboardHiddenText {
			get {
				if (HideInClockingDashboard)
					return "Clocking";
				return "<none>";

			}
		}

		/// <summary>
		/// Display text for HasBiometricRecords, so a missing list and an empty list both show "No
		/// biometrics captured".
		/// </summary>
		public string HasBiometricRecordsText {
			get {
				if (HasBiometricRecords)
					return "Biometrics captured";
				return "No biometrics captured";
			}
		}

        /// <summary>
        /// Leave values come in allocation and balance pairs per leave type; nothing in this class
        /// recalculates a balance from its allocation.
        /// </summary>
        [ParseFieldName("LeaveAllocationAnnual")]
        public double LeaveAllocationAnnual
        {
            get { return GetProperty<double>("LeaveAllocationAnnual"); }
            set { SetProperty<double>(value, "LeaveAllocationAnnual"); }
        }

        [ParseFieldName("LeaveBalanceAnnual")]
        public double LeaveBalanceAnnual
        {
            get { return GetProperty<double>("LeaveBalanceAnnual"); }
            set { SetProperty<double>(value, "LeaveBalanceAnnual"); }
        }

        [ParseFieldName("LeaveAllocationSick")]
        public double LeaveAllocationSick
        {
            get { return GetProperty<double>("LeaveAllocationSick"); }
            set { SetProperty<double>(value, "LeaveAllocationSick"); }
        }

        [ParseFieldName("LeaveBalanceSick")]
        public double LeaveBalanceSick
        {
            get { return GetProperty<double>("LeaveBalanceSick"); }
            set { SetProperty<double>(value, "LeaveBalanceSick"); }
        }

        [ParseFieldName("LeaveAllocationMaternity")]
        public double LeaveAllocationMaternity
        {
            get { return GetProperty<double>("LeaveAllocationMaternity"); }
            set { SetProperty<double>(value, "LeaveAllocationMaternity"); }
        }

        [ParseFieldName("LeaveBalanceMaternity")]
        public double LeaveBalanceMaternity
        {
            get { return GetProperty<double>("LeaveBalanceMaternity"); }
            set { SetProperty<double>(value, "LeaveBalanceMaternity"); }
        }

        [ParseFieldName("LeaveAllocationPaternity")]
        public double LeaveAllocationPaternity
        {
            get { return GetProperty<double>("LeaveAllocationPaternity"); }
            set { SetProperty<double>(value, "LeaveAllocationPaternity"); }
        }

        [ParseFieldName("LeaveBalancePaternity")]
        public double LeaveBalancePaternity
        {
            get { return GetProperty<double>("LeaveBalancePaternity"); }
            set { SetProperty<double>(value, "LeaveBalancePaternity"); }
        }

        [ParseFieldName("LeaveAllocationFamily")]
        public double LeaveAllocationFamily
        {
            get { return GetProperty<double>("LeaveAllocationFamily"); }
            set { SetProperty<double>(value, "LeaveAllocationFamily"); }
        }

        [ParseFieldName("LeaveBalanceFamily")]
        public double LeaveBalanceFamily
        {
            get { return GetProperty<double>("LeaveBalanceFamily"); }
            set { SetProperty<double>(value, "LeaveBalanceFamily"); }
        }

        [ParseFieldName("LeaveAllocationStudy")]
        public double LeaveAllocationStudy
        {
            get { return GetProperty<double>("LeaveAllocationStudy"); }
            set { SetProperty<double>(value, "LeaveAllocationStudy"); }
        }

        [ParseFieldName("LeaveBalanceStudy")]
        public double LeaveBalanceStudy
        {
            get { return GetProperty<double>("LeaveBalanceStudy"); }
            set { SetProperty<double>(value, "LeaveBalanceStudy"); }
        }

        [ParseFieldName("LeaveAllocationSport")]
        public double LeaveAllocationSport
        {
            get { return GetProperty<double>("LeaveAllocationSport"); }
            set { SetProperty<double>(value, "LeaveAllocationSport"); }
        }

        [ParseFieldName("LeaveBalanceSport")]
        public double LeaveBalanceSport
        {
            get { return GetProperty<float>("LeaveBalanceSport"); }
            set { SetProperty<double>(value, "LeaveBalanceSport"); }
        }

        [ParseFieldName("LeaveAllocationReligious")]
        public double LeaveAllocationReligious
        {
            get { return GetProperty<double>("LeaveAllocationReligious"); }
            set { SetProperty<double>(value, "LeaveAllocationReligious"); }
        }

        [ParseFieldName("LeaveBalanceReligious")]
        public double LeaveBalanceReligious
        {
            get { return GetProperty<double>("LeaveBalanceReligious"); }
            set { SetProperty<double>(value, "LeaveBalanceReligious"); }
        }

        [ParseFieldName("LeaveAllocationSpecial")]
        public double LeaveAllocationSpecial
        {
            get { return GetProperty<double>("LeaveAllocationSpecial"); }
            set { SetProperty<double>(value, "LeaveAllocationSpecial"); }
        }

        [ParseFieldName("LeaveBalanceSpecial")]
        public double LeaveBalanceSpecial
        {
            get { return GetProperty<double>("LeaveBalanceSpecial"); }
            set { SetProperty<double>(value, "LeaveBalanceSpecial"); }
        }

		/// <summary>
		/// Formats the Parse creation time, converted to local time, as year-month-day with hours,
		/// minutes, seconds and milliseconds in the invariant culture, so the text sorts in time
		/// order; a null CreatedAt or DateTime.MinValue gives an empty string.
		/// </summary>
		public string CreatedDateTimeString {
			get {
                if ((CreatedAt != null) && (CreatedAt != DateTime.MinValue))
                {
                    DateTime dateTime = (DateTime)CreatedAt;
                    return dateTime.ToLocalTime ().ToString ("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
                }
                else
                    return "";
			}

		}

		/// <summary>
		/// Same local-time format and fallbacks as CreatedDateTimeString, applied to the last
		/// update time.
		/// </summary>
		public string UpdatedDateTimeString {
			get {
				if ((UpdatedAt != null) && (UpdatedAt != DateTime.MinValue))
				{
					DateTime dateTime = (DateTime)UpdatedAt;
					return dateTime.ToLocalTime ().ToString ("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
				}
				else
					return "";
			}
		}

        /// <summary>
        /// List of linked group objects; GroupsCollection, GroupsList and AssignedGroupsNames all
        /// derive from it.
        /// </summary>
        [ParseFieldName("Groups")]
        public IList<GroupsObject> Groups
        {
            get { return GetProperty<IList<GroupsObject>>("Groups"); }
            set { SetProperty<IList<GroupsObject>>(value, "Groups"); }
        }

        /// <summary>
        /// Copies Groups into a new collection on each call; edits to it are not written back, and
        /// a missing list yields an empty collection.
        /// </summary>
        public ObservableCollection<GroupsObject> GroupsCollection
        {
            get
            {
                if (Groups == null)
                    return new ObservableCollection<GroupsObject>();
                else
                {
                    return new ObservableCollection<GroupsObject>(Groups);
                }
            }
        }

        /// <summary>
        /// GroupsCollection is never null, so only the count matters; each call copies the groups
        /// and projects their names, keeping the order of Groups and any duplicate names.
        /// </summary>
        public List<string> GroupsList
        {
            get
            {
                if (GroupsCollection != null && GroupsCollection.Count > 0)
                {
                    return GroupsCollection.Select(group => group.Name).ToList();
                }
                return new List<string>();
            }
        }

        /// <summary>
        /// A single group is returned as its name alone; several are sorted by Name and joined with
        /// ", ", e.g. Night and Day give "Day, Night"; a missing or empty list gives an empty
        /// string.
        /// </summary>
        public string AssignedGroupsNames
        {
            get
            {
                if (Groups != null)
                {
                    if (Groups.Count == 1)
                        return Groups[0].Name;
                    else if (Groups.Count > 1)
                    {
                        // Sorting works on a copy, so the stored order of Groups is unchanged.
                        List<GroupsObject> list = Groups.OrderBy(x => x.Name).ToList();
                        string gNames = "";
                        for (int i = 0; i < list.Count; i++)
                        {
                            if (i == 0)
                                gNames = list[i].Name;
                            else
                                gNames += ", " + list[i].Name;
                        }
                        return gNames;
                    }
                    else
                        return "";
                }
                else
                    return "";
            }
        }

        // employee contract
        [ParseFieldName("Contracts")]
        public IList<EmployeeContractObject> Contracts
        {
            get { return GetProperty<IList<EmployeeContractObject>>("Contracts"); }
            set { SetProperty<IList<EmployeeContractObject>>(value, "Contracts"); }
        }
        /// <summary>
        /// Takes the contract with the latest StartDate and shows its StartDateText only if that
        /// contract is active; an older active contract is never considered, and a missing or empty
        /// list gives "N/A".
        /// </summary>
        public string CurrentContractStartDateText
        {
            get
            {
                if (Contracts != null)
                {
                    // OrderByDescending is stable, so when several contracts share the latest
                    // start date the first of them in Contracts is chosen.
                    EmployeeContractObject c = Contracts.OrderByDescending(x => x.StartDate).ToList().FirstOrDefault();
                    if (c != null && c.ActiveContract)
                        return c.StartDateText;
                    else
                        return "N/A";
                }
                else
                    return "N/A";
            }
        }

        /// <summary>
        /// An absent or null value reads as false; the setter always stores a concrete bool.
        /// </summary>
        [ParseFieldName("IgnoreForLicenseCount")]
        public bool IgnoreForLicenseCount
        {
            get { return GetProperty<bool?>("IgnoreForLicenseCount").GetValueOrDefault(); }
            set { SetProperty<bool>(value, "IgnoreForLicenseCount"); }
        }

        /// <summary>
        /// Same nullable read as IgnoreForLicenseCount, so an unset value is false.
        /// </summary>
        [ParseFieldName("IgnoreForAlerts")]
        public bool IgnoreForAlerts
        {
            get { return GetProperty<bool?>("IgnoreForAlerts").GetValueOrDefault(); }
            set { SetProperty<bool>(value, "IgnoreForAlerts"); }
        }
    }
}
