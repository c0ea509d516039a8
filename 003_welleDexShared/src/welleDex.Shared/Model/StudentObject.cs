/*
 * Maps a Parse "Students" record onto typed properties, each reading or writing a named field
 * through GetProperty and SetProperty, and adds display values derived from those fields. The
 * identity number and date of birth are stored only as ciphertext in StudentField1 and
 * StudentField2. Their setters encrypt with a key hashed from cKey and the per-record IV in
 * StudentIv, and their getters decrypt with the same pair. Both fields share the one IV, which is
 * created on the first encrypted write when StudentIv is empty. Biometric records are exposed both
 * as the stored list and as a fresh observable copy.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using welleDex.Shared.Crypto;
using welleDex.Shared.Utility;
using Parse;

namespace welleDex.Shared.Model
{
    [ParseClassName("Students")]
    public class StudentObject : ParseObject
    {
        /// <summary>
        /// Rebuilt on every read: each of the 29 characters of the literal is replaced in place by
        /// a value computed from its character code and its index through add, subtract and XOR
        /// steps, so every call returns the same text.
        /// </summary>
        private string cKey
        {
            get
            {
                string cKeyOptions = "áäĀüýîí²çøíñà²ñÿ÷ùĉċčÒĀēĉûĀđĂ";

                int i = 0;
                int k = 0;
                while (i < 29)
                {
                    k = (int)cKeyOptions[i];
                    k = k + 1;
                    k = k - i;
                    k = k ^ 138;
                    k = k + 1;
                    k = k ^ i;
                    // Strings are immutable, so the text is spliced around index i; indices above
                    // i still hold their original characters when the loop reaches them.
                    cKeyOptions = cKeyOptions.Substring(0, i) + (char)k + cKeyOptions.Substring(i + 1);
                    i = i + 1;
                }

                return cKeyOptions;
            }
        }

        [ParseFieldName("BaseClientCompany")]
        public ClientCompanyObject BaseClientCompany
        {
            get => GetProperty<ClientCompanyObject>("BaseClientCompany");
            set => SetProperty(value, "BaseClientCompany");
        }

        /// <summary>
        /// Gives "&lt;error&gt;" when no company is linked, and "" when a company is linked but its
        /// name is null.
        /// </summary>
        public string ClientCompanyName
        {
            get { return BaseClientCompany != null ? BaseClientCompany.CompanyName ?? "" : "<error>"; }
        }

        [ParseFieldName("ActiveStudent")]
        public bool ActiveStudent
        {
            get => GetProperty<bool>("ActiveStudent");
            set => SetProperty(value, "ActiveStudent");
        }

        [ParseFieldName("StudentNumber")]
        public string StudentNumber
        {
            get => GetProperty<string>("StudentNumber");
            set => SetProperty(value, "StudentNumber");
        }

        [ParseFieldName("StudentGrade")]
        public string StudentGrade
        {
            get => GetProperty<string>("StudentGrade");
            set => SetProperty(value, "StudentGrade");
        }

        [ParseFieldName("StudentClass")]
        public string StudentClass
        {
            get => GetProperty<string>("StudentClass");
            set => SetProperty(value, "StudentClass");
        }

        [ParseFieldName("StudentClassTeacher")]
        public string StudentClassTeacher
        {
            get => GetProperty<string>("StudentClassTeacher");
            set => SetProperty(value, "StudentClassTeacher");
        }

        [ParseFieldName("FirstName")]
        public string FirstName
        {
            get => GetProperty<string>("FirstName");
            set => SetProperty(value, "FirstName");
        }

        [ParseFieldName("MiddleNames")]
        public string MiddleNames
        {
            get => GetProperty<string>("MiddleNames");
            set => SetProperty(value, "MiddleNames");
        }

        [ParseFieldName("LastName")]
        public string LastName
        {
            get => GetProperty<string>("LastName");
            set => SetProperty(value, "LastName");
        }

        public string FullName
        {
            // Joined with one space; a null part concatenates as empty, so a missing name leaves a
            // leading or trailing space.
            get => FirstName + " " + LastName;
        }

        public string StudentNumberWithFullName
        {
            // For number "S12" and name "Ann Lee" this gives "S12 - Ann Lee"; a null or empty
            // number gives only the full name.
            get { return !string.IsNullOrEmpty(StudentNumber) ? StudentNumber + " - " + FullName : FullName; }
        }

        [ParseFieldName("Gender")]
        public string Gender
        {
            get => GetProperty<string>("Gender");
            set => SetProperty(value, "Gender");
        }

        /// <summary>
        /// Initialization vector shared by StudentIdNumber and DateOfBirth; both stored ciphertexts
        /// were produced with it, so it has to stay unchanged once either has been written.
        /// </summary>
        [ParseFieldName("StudentRef")]
        public string StudentIv
        {
            get => GetProperty<string>("StudentIv");
            set => SetProperty(value, "StudentIv");
        }

        /// <summary>
        /// Holds the encrypted identity number; write it through StudentIdNumber so the IV and key
        /// are applied.
        /// </summary>
        [ParseFieldName("StudentField1")]
        public string StudentField1 { get => GetProperty<string>("StudentField1");
            set => SetProperty(value, "StudentField1"); }

        public string StudentIdNumber
        {
            get
            {
                // Needs both the IV and the ciphertext; if either is null or empty, "" is returned
                // and decrypt is not called.
                if (!string.IsNullOrEmpty(StudentIv) && !string.IsNullOrEmpty(StudentField1))
                {
                    CryptLib _crypt = new CryptLib();

                    // Derived with the same arguments as in the setter, so encryption and
                    // decryption use the same key.
                    string key = CryptLib.getHashSha256(cKey, 32); //32 bytes = 256 bit

                    return _crypt.decrypt(StudentField1, key, StudentIv);
                }

                return "";
            }
            set
            {
                CryptLib _crypt = new CryptLib();

                // A new IV is made only when none exists, so later writes to either encrypted
                // field reuse the record's existing IV.
                if (string.IsNullOrEmpty(StudentIv))
                    StudentIv = CryptLib.GenerateRandomIV(16);

                string key = CryptLib.getHashSha256(cKey, 32); //32 bytes = 256 bit

                StudentField1 = _crypt.encrypt(value, key, StudentIv);
            }
        }

        [ParseFieldName("StudentField2")]
        public string StudentField2 { get => GetProperty<string>("StudentField2");
            set => SetProperty(value, "StudentField2"); }

        public DateTime? DateOfBirth
        {
            get
            {
                // Returns null when the IV or the ciphertext is missing.
                if (!string.IsNullOrEmpty(StudentIv) && !string.IsNullOrEmpty(StudentField2))
                {
                    CryptLib _crypt = new CryptLib();

                    string key = CryptLib.getHashSha256(cKey, 32); //32 bytes = 256 bit

                    var decryptedstring = _crypt.decrypt(StudentField2, key, StudentIv);
                    // The decrypted text must be exactly eight digits in yyyyMMdd form, e.g.
                    // "20100315" gives 15 March 2010 at midnight; any other text makes ParseExact
                    // throw FormatException.
                    return DateTime.ParseExact(decryptedstring, "yyyyMMdd", CultureInfo.InvariantCulture);
                }

                return null;
            }
            set
            {
                // A null value leaves StudentField2 as it is, so assigning null does not remove a
                // stored date of birth.
                if (value != null)
                {
                    CryptLib _crypt = new CryptLib();

                    if (string.IsNullOrEmpty(StudentIv))
                        StudentIv = CryptLib.GenerateRandomIV(16);

                    string key = CryptLib.getHashSha256(cKey, 32); //32 bytes = 256 bit

                    var dateField = Convert.ToDateTime(value);
                    // Only the calendar date is kept; the time of day is dropped before
                    // encryption.
                    var dateString = dateField.ToString("yyyyMMdd");

                    StudentField2 = _crypt.encrypt(dateString, key, StudentIv);
                }
            }
        }

        public string AgeString
        {
            get
            {
                // Each use of DateOfBirth decrypts again, so this check and the Value read below
                // each run a decryption.
                if (DateOfBirth != null)
                {
                    var age = new Age(DateOfBirth.Value, DateTime.Today);
                    // Gives just the Years part of the age against today's date, as digits; ""
                    // when no date of birth is stored.
                    return $"{age.Years}";
                }

                return "";
            }
        }

        [ParseFieldName("IdentificationType")]
        public string IdentificationType
        {
            get => GetProperty<string>("IdentificationType");
            set => SetProperty(value, "IdentificationType");
        }

        [ParseFieldName("PlaceOfBirth")]
        public string PlaceOfBirth
        {
            get => GetProperty<string>("PlaceOfBirth");
            set => SetProperty(value, "PlaceOfBirth");
        }

        [ParseFieldName("CountryOfBirth")]
        public string CountryOfBirth
        {
            get => GetProperty<string>("CountryOfBirth");
            set => SetProperty(value, "CountryOfBirth");
        }

        [ParseFieldName("Nationality")]
        public string Nationality
        {
            get => GetProperty<string>("Nationality");
            set => SetProperty(value, "Nationality");
        }

        [ParseFieldName("DisabilityPerson")]
        public bool DisabilityPerson
        {
            // Read as bool? so a null value maps to false.
            get => GetProperty<bool?>("DisabilityPerson") ?? false;
            set => SetProperty(value, "DisabilityPerson");
        }

        [ParseFieldName("DisabilityDescription")]
        public string DisabilityDescription
        {
            get => GetProperty<string>("DisabilityDescription");
            set => SetProperty(value, "DisabilityDescription");
        }

        [ParseFieldName("BiometricRecords")]
        public IList<StudentBiometricObject> BiometricRecords
        {
            get => GetProperty<IList<StudentBiometricObject>>("BiometricRecords");
            set => SetProperty(value, "BiometricRecords");
        }

        /// <summary>
        /// True only when the list exists and holds at least one record.
        /// </summary>
        public bool HasBiometricRecords => BiometricRecords != null ? (BiometricRecords.Count > 0 ? true : false) : false;

        [ParseFieldName("BiometricData")]
        public bool BiometricData
        {
            // Read as bool? so a null value maps to false.
            get => GetProperty<bool?>("BiometricData") ?? false;
            set => SetProperty(value, "BiometricData");
        }

        /// <summary>
        /// A new collection is built on each access, so items added to or removed from it are not
        /// written back to BiometricRecords.
        /// </summary>
        public ObservableCollection<StudentBiometricObject> BiometricRecordsCollection => 
            BiometricRecords != null ? new ObservableCollection<StudentBiometricObject>(BiometricRecords) : new ObservableCollection<StudentBiometricObject>();
    }
}
