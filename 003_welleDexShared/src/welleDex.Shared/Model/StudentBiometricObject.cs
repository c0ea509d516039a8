/*
 * Maps one record of the Parse class StudentsBiometrics, which holds iris data for a student:
 * pointers to the company and the student, per-eye presence flags, scores, usable areas, and image
 * and template files. RightEyeTemplateData and LeftEyeTemplateData turn raw template bytes into
 * Base64, encrypt them with CryptLib using a key hashed from cKey and the shared BiometricIv, and
 * store the ciphertext in BioField1 and BioField2; reading reverses these steps. The student and
 * company pass-through properties return empty strings when their pointer is null. OnDevice lives
 * only in memory and raises a change notification.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using Parse;
using welleDex.Shared.Model;
using System.Timers;
using welleDex.Shared.Crypto;

namespace welleDex.Shared.Model
{
    /// <summary>
    /// Binds this subclass to the StudentsBiometrics class on the Parse server.
    /// </summary>
    [ParseClassName("StudentsBiometrics")]
    public class StudentBiometricObject : ParseObject
    {
        /// <summary>
        /// Rebuilds a 32-character string on every read by changing each character of the literal
        /// in place through a fixed chain of add, XOR, negate and subtract steps on its code and
        /// index, keeping the low 16 bits. The result is the input to getHashSha256 in both
        /// template properties. Changing the literal or any step changes the key, and stored
        /// ciphertext can then no longer be decrypted.
        /// </summary>
        private string cKey {
            get {
                string encryptedString = "骢骗骃骄骉验骊顐骃骀骑驾驹驱驶顀驴马骁驤驶驳驱驴頮體驟驠驟驜髏驕";
                // The loop runs a fixed 32 times and replaces position i through Substring, so the
                // literal must have at least 32 characters or Substring throws.
                for (int i = 0; i < 32; i++) {
                    int b = encryptedString[i];
                    b += 47756;
                    b += i;
                    b ^= 14022;
                    b -= 25676;
                    b += i;
                    b = ~b;
                    b -= i;
                    b++;
                    b += i;
                    encryptedString = encryptedString.Substring(0, i) + ((char)((int)b & 0xFFFF)).ToString() + encryptedString.Substring(i + 1);
                }
                return encryptedString;
            }
        }

        [ParseFieldName("StudentRef")]
        public String StudentRef {
            get {
                return GetProperty<string>("StudentRef");
            }
            set {
                SetProperty<string>(value, "StudentRef");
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

        /// <summary>
        /// Unlike the scheduled-job helper, this returns CompanyName as it is, even null, once the
        /// pointer exists; an empty string is returned only when there is no pointer.
        /// </summary>
        public String ClientCompanyName {
            get {
                if (BaseClientCompany != null)
                    return BaseClientCompany.CompanyName;
                else
                    return "";
            }
        }

        // Pointer to Student
        [ParseFieldName("Student")]
        public StudentObject Student {
            get {
                return GetProperty<StudentObject>("Student");
            }
            set {
                SetProperty<StudentObject>(value, "Student");
            }
        }

        /// <summary>
        /// This and the next four helpers forward to the Student pointer and return an empty string
        /// when it is null.
        /// </summary>
        public String FullName {
            get {
                if (Student != null)
                    return Student.FullName;
                else
                    return "";
            }
        }

        public String StudentNumber {
            get {
                if (Student != null)
                    return Student.StudentNumber;
                else
                    return "";
            }
        }

        public String StudentNumberWithFullName {
            get {
                if (Student != null)
                    return Student.StudentNumberWithFullName;
                else
                    return "";
            }
        }

        public String StudentGrade {
            get {
                if (Student != null)
                    return Student.StudentGrade;
                else
                    return "";
            }
        }

        public String StudentClass {
            get {
                if (Student != null)
                    return Student.StudentClass;
                else
                    return "";
            }
        }

        /// <summary>
        /// Constant label, the same for every record.
        /// </summary>
        public String BioName {
            get {
                return "IRIS Biometric Information";
            }
        }

        /// <summary>
        /// A plain backing field that is never passed to SetProperty, so the value stays with this
        /// instance and is not stored in a Parse field.
        /// </summary>
        private bool _onDevice = false;
        public bool OnDevice {
            get {
                return _onDevice;
            }
            set {
                // Raises OnPropertyChanged only when the value actually changes, so setting the
                // same value again notifies no one.
                if (_onDevice != value) {
                    _onDevice = value;
                    OnPropertyChanged("OnDevice");
                }
            }
        }

        /// <summary>
        /// Read as a nullable bool and mapped to false when the field is unset or null, so callers
        /// always get a definite answer.
        /// </summary>
        [ParseFieldName("HasLeftEye")]
        public bool HasLeftEye {
            get {
                return GetProperty<bool?>("HasLeftEye") ?? false;
            }
            set {
                SetProperty<bool?>(value, "HasLeftEye");
            }
        }

        [ParseFieldName("HasRightEye")]
        public bool HasRightEye {
            get {
                return GetProperty<bool?>("HasRightEye") ?? false;
            }
            set {
                SetProperty<bool?>(value, "HasRightEye");
            }
        }

        /// <summary>
        /// Scores and usable areas are plain ints with no range checks in this class.
        /// </summary>
        [ParseFieldName("LeftEyeScore")]
        public int LeftEyeScore {
            get {
                return GetProperty<int>("LeftEyeScore");
            }
            set {
                SetProperty<int>(value, "LeftEyeScore");
            }
        }

        [ParseFieldName("RightEyeScore")]
        public int RightEyeScore {
            get {
                return GetProperty<int>("RightEyeScore");
            }
            set {
                SetProperty<int>(value, "RightEyeScore");
            }
        }

        [ParseFieldName("LeftEyeUsableArea")]
        public int LeftEyeUsableArea {
            get {
                return GetProperty<int>("LeftEyeUsableArea");
            }
            set {
                SetProperty<int>(value, "LeftEyeUsableArea");
            }
        }

        [ParseFieldName("RightEyeUsableArea")]
        public int RightEyeUsableArea {
            get {
                return GetProperty<int>("RightEyeUsableArea");
            }
            set {
                SetProperty<int>(value, "RightEyeUsableArea");
            }
        }

        /// <summary>
        /// Eye images and templates are ParseFile references, apart from the encrypted byte
        /// templates kept in BioField1 and BioField2.
        /// </summary>
        [ParseFieldName("LeftEyeImage")]
        public ParseFile LeftEyeImage {
            get {
                return GetProperty<ParseFile>("LeftEyeImage");
            }
            set {
                SetProperty<ParseFile>(value, "LeftEyeImage");
            }
        }

        [ParseFieldName("RightEyeImage")]
        public ParseFile RightEyeImage {
            get {
                return GetProperty<ParseFile>("RightEyeImage");
            }
            set {
                SetProperty<ParseFile>(value, "RightEyeImage");
            }
        }

        [ParseFieldName("LeftEyeTemplate")]
        public ParseFile LeftEyeTemplate {
            get {
                return GetProperty<ParseFile>("LeftEyeTemplate");
            }
            set {
                SetProperty<ParseFile>(value, "LeftEyeTemplate");
            }
        }

        [ParseFieldName("RightEyeTemplate")]
        public ParseFile RightEyeTemplate {
            get {
                return GetProperty<ParseFile>("RightEyeTemplate");
            }
            set {
                SetProperty<ParseFile>(value, "RightEyeTemplate");
            }
        }


        /// <summary>
        /// The IV string shared by both encrypted templates; RightEyeTemplateData and
        /// LeftEyeTemplateData both read it.
        /// </summary>
        [ParseFieldName("BiometricRef")]
        public String BiometricIv {
            get {
                return GetProperty<string>("BiometricIv");
            }
            set {
                SetProperty<string>(value, "BiometricIv");
            }
        }

        /// <summary>
        /// Holds the right-eye ciphertext written by RightEyeTemplateData.
        /// </summary>
        [ParseFieldName("BioField1")]
        public String BioField1 {
            get {
                return GetProperty<string>("BioField1");
            }
            set {
                SetProperty<string>(value, "BioField1");
            }
        }

        /// <summary>
        /// Holds the left-eye ciphertext written by LeftEyeTemplateData.
        /// </summary>
        [ParseFieldName("BioField2")]
        public String BioField2 {
            get {
                return GetProperty<string>("BioField2");
            }
            set {
                SetProperty<string>(value, "BioField2");
            }
        }

        /// <summary>
        /// Decrypted right-eye template bytes, which travel through BioField1 and BiometricIv.
        /// </summary>
        public byte[] RightEyeTemplateData {
            get {
                // Returns null instead of trying to decrypt when either the IV or the ciphertext
                // is missing.
                if (String.IsNullOrEmpty(BiometricIv) || String.IsNullOrEmpty(BioField1))
                    return null;

                CryptLib crypt = new CryptLib();

                // The key is hashed again from cKey on every access, so reads and writes agree as
                // long as cKey stays the same.
                string key = CryptLib.getHashSha256(cKey, 32); //32 bytes = 256 bit
                // Decrypts to the Base64 text the setter produced, then decodes it back to the
                // original bytes.
                return Convert.FromBase64String(crypt.decrypt(BioField1, key, BiometricIv));
            }
            set {
                CryptLib crypt = new CryptLib();

                // An IV is made only when none exists, so whichever template is set first creates
                // it and the other one reuses it; replacing the IV afterwards would leave the
                // ciphertext already stored unreadable.
                if (string.IsNullOrEmpty(BiometricIv))
                    BiometricIv = CryptLib.GenerateRandomIV(16); //16 bytes = 128 bit

                // Convert.ToBase64String throws ArgumentNullException when value is null, so null
                // cannot be assigned here to clear the template.
                string data = Convert.ToBase64String(value);
                string key = CryptLib.getHashSha256(cKey, 32); //32 bytes = 256 bit
                BioField1 = crypt.encrypt(data, key, BiometricIv);
            }
        }

        /// <summary>
        /// The left-eye counterpart of RightEyeTemplateData, doing the same steps through BioField2
        /// and the same shared IV.
        /// </summary>
        public byte[] LeftEyeTemplateData {
            get {
                if (String.IsNullOrEmpty(BiometricIv) || String.IsNullOrEmpty(BioField2))
                    return null;

                CryptLib crypt = new CryptLib();

                string key = CryptLib.getHashSha256(cKey, 32); //32 bytes = 256 bit
                return Convert.FromBase64String(crypt.decrypt(BioField2, key, BiometricIv));
            }
            set {
                CryptLib crypt = new CryptLib();

                if (string.IsNullOrEmpty(BiometricIv))
                    BiometricIv = CryptLib.GenerateRandomIV(16); //16 bytes = 128 bit

                string data = Convert.ToBase64String(value);
                string key = CryptLib.getHashSha256(cKey, 32); //32 bytes = 256 bit
                BioField2 = crypt.encrypt(data, key, BiometricIv);
            }
        }

        /// <summary>
        /// Empty when CreatedAt is null or DateTime.MinValue; otherwise local time in the invariant
        /// "yyyy-MM-dd HH:mm:ss.fff" format.
        /// </summary>
        public string CreatedDateTimeString {
            get {
                if (CreatedAt != null && CreatedAt != DateTime.MinValue) {
                    return CreatedAt.GetValueOrDefault().ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss.fff",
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
                if (UpdatedAt != null && UpdatedAt != DateTime.MinValue) {
                    return UpdatedAt.GetValueOrDefault().ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss.fff",
                                               CultureInfo.InvariantCulture);
                }
                return "";
            }
        }
    }
}
