/*
 * Holds one client company's license usage for a month as a Parse object: a link to the company,
 * the month itself, two peak figures, and a count of active employees and of active students for
 * each day from 1 to 31. Every stored value goes through the ParseObject base via GetProperty and
 * SetProperty, so the data lives in the object's Parse key-value state rather than in C# fields,
 * and writes stay local until the object is saved. The four day-indexed methods turn a day number
 * into one of the sixty-two fixed day properties, so callers can loop over a month instead of
 * naming each property. A day outside 1 to 31 reads as 0 and is ignored on write.
 */
using System;
using System.Dynamic;
using Newtonsoft.Json;
using Parse;


namespace welleDex.Shared.Model
{
    /// <summary>
    /// Maps this subclass to the server class named in the attribute; the Parse SDK builds
    /// instances of this type from query results only once the subclass has been registered with
    /// it, and otherwise hands back plain ParseObject instances.
    /// </summary>
    [ParseClassName("ClientCompanyLicenseCounts")]
    public class ClientCompanyLicenseCountsObject : ParseObject
    {
        /// <summary>
        /// A pointer to the owning company record. A related Parse object's own fields are filled
        /// only when it has been fetched or included with the query, so reading CompanyName through
        /// this pointer can find nothing even when the pointer itself is set.
        /// </summary>
        [ParseFieldName("BaseClientCompany")]
        public ClientCompanyObject BaseClientCompany
        {
            // Every accessor in this class follows this pattern: nameof supplies the key, so the
            // getter and setter of a property always use the same key, and that key matches the
            // ParseFieldName text on the attribute.
            get => GetProperty<ClientCompanyObject>(nameof(BaseClientCompany));
            // Assigning here changes only the object's local state; the new company link reaches
            // the server when the object is saved.
            set => SetProperty(value, nameof(BaseClientCompany));
        }

        /// <summary>
        /// A display helper with no ParseFieldName and no setter, so it is worked out on every read
        /// and never stored. It yields the literal "&lt;error&gt;" both when BaseClientCompany
        /// returns null and when the company's CompanyName is null; for example, a record whose
        /// company pointer was never assigned shows "&lt;error&gt;" in place of a name.
        /// </summary>
        public string ClientCompanyName => BaseClientCompany?.CompanyName ?? "<error>";

        /// <summary>
        /// The month the counts belong to, kept as a full DateTime. Nothing here trims it to the
        /// first of the month or checks it against the day numbers used by the per-day methods, so
        /// the length of the month does not limit which day slots can be read or written.
        /// </summary>
        [ParseFieldName("LicenseMonth")]
        public DateTime LicenseMonth
        {
            // Returns the stored DateTime as is, including any time-of-day part, so two values for
            // the same month compare equal only when their time parts match too.
            get => GetProperty<DateTime>(nameof(LicenseMonth));
            set => SetProperty(value, nameof(LicenseMonth));
        }

        /// <summary>
        /// Stored as its own column like any other field. This class does not compute it from the
        /// daily employee counts, so keeping it in step with ActiveEmployeesDay1 to
        /// ActiveEmployeesDay31 is up to whoever sets those values.
        /// </summary>
        [ParseFieldName("EmployeesHighest")]
        public int EmployeesHighest
        {
            get => GetProperty<int>(nameof(EmployeesHighest));
            set => SetProperty(value, nameof(EmployeesHighest));
        }

        /// <summary>
        /// The student counterpart of EmployeesHighest, and just as independent of the
        /// ActiveStudentsDay properties: setting a daily student count does not change it.
        /// </summary>
        [ParseFieldName("StudentsHighest")]
        public int StudentsHighest
        {
            get => GetProperty<int>(nameof(StudentsHighest));
            set => SetProperty(value, nameof(StudentsHighest));
        }

        /// <summary>
        /// Turns a 1-based day of the month into the matching ActiveEmployeesDayN property, so
        /// callers can loop with for (d = 1; d &lt;= 31; d++) rather than naming each property. For
        /// example, GetActiveEmployeesForDay(15) returns ActiveEmployeesDay15.
        /// </summary>
        public int GetActiveEmployeesForDay(int day)
        {
            // This switch is the only link between a day number and a property on the read side.
            // Adding or renaming a day property means changing this switch,
            // SetActiveEmployeesForDay and the property itself together, or reads and writes will
            // reach different columns.
            switch (day)
            {
                // Case 1 is the first day and there is no slot for day 0, so a zero-based loop
                // index has to be shifted by one before calling; index 0 maps to day 1 and index
                // 30 to day 31.
                case 1:
                    return ActiveEmployeesDay1;
                case 2:
                    return ActiveEmployeesDay2;
                case 3:
                    return ActiveEmployeesDay3;
                case 4:
                    return ActiveEmployeesDay4;
                case 5:
                    return ActiveEmployeesDay5;
                case 6:
                    return ActiveEmployeesDay6;
                case 7:
                    return ActiveEmployeesDay7;
                case 8:
                    return ActiveEmployeesDay8;
                case 9:
                    return ActiveEmployeesDay9;
                case 10:
                    return ActiveEmployeesDay10;
                case 11:
                    return ActiveEmployeesDay11;
                case 12:
                    return ActiveEmployeesDay12;
                case 13:
                    return ActiveEmployeesDay13;
                case 14:
                    return ActiveEmployeesDay14;
                case 15:
                    return ActiveEmployeesDay15;
                case 16:
                    return ActiveEmployeesDay16;
                case 17:
                    return ActiveEmployeesDay17;
                case 18:
                    return ActiveEmployeesDay18;
                case 19:
                    return ActiveEmployeesDay19;
                case 20:
                    return ActiveEmployeesDay20;
                case 21:
                    return ActiveEmployeesDay21;
                case 22:
                    return ActiveEmployeesDay22;
                case 23:
                    return ActiveEmployeesDay23;
                case 24:
                    return ActiveEmployeesDay24;
                case 25:
                    return ActiveEmployeesDay25;
                case 26:
                    return ActiveEmployeesDay26;
                case 27:
                    return ActiveEmployeesDay27;
                case 28:
                    return ActiveEmployeesDay28;
                case 29:
                    return ActiveEmployeesDay29;
                case 30:
                    return ActiveEmployeesDay30;
                case 31:
                    return ActiveEmployeesDay31;
                // Any day below 1 or above 31, such as 0 or 32, lands here and returns 0. That
                // looks the same as a day whose stored count is 0, so the return value alone
                // cannot tell an out-of-range day from an empty one.
                default:
                    return 0;
            }
        }
        /// <summary>
        /// The write-side mirror of GetActiveEmployeesForDay. SetActiveEmployeesForDay(3, 42)
        /// assigns 42 to ActiveEmployeesDay3 through its setter, so the value enters the Parse
        /// state exactly as a direct property assignment would.
        /// </summary>
        public void SetActiveEmployeesForDay(int day, int value)
        {
            // There is no default branch. A day outside 1 to 31, for example
            // SetActiveEmployeesForDay(32, 5), matches no case, writes nothing and raises no
            // error, and a later GetActiveEmployeesForDay(32) still returns 0.
            switch (day)
            {
                // Only the case that matches the day runs, and its break ends the switch, so one
                // call touches at most one property.
                case 1:
                    ActiveEmployeesDay1 = value;
                    break;
                case 2:
                    ActiveEmployeesDay2 = value;
                    break;
                case 3:
                    ActiveEmployeesDay3 = value;
                    break;
                case 4:
                    ActiveEmployeesDay4 = value;
                    break;
                case 5:
                    ActiveEmployeesDay5 = value;
                    break;
                case 6:
                    ActiveEmployeesDay6 = value;
                    break;
                case 7:
                    ActiveEmployeesDay7 = value;
                    break;
                case 8:
                    ActiveEmployeesDay8 = value;
                    break;
                case 9:
                    ActiveEmployeesDay9 = value;
                    break;
                case 10:
                    ActiveEmployeesDay10 = value;
                    break;
                case 11:
                    ActiveEmployeesDay11 = value;
                    break;
                case 12:
                    ActiveEmployeesDay12 = value;
                    break;
                case 13:
                    ActiveEmployeesDay13 = value;
                    break;
                case 14:
                    ActiveEmployeesDay14 = value;
                    break;
                case 15:
                    ActiveEmployeesDay15 = value;
                    break;
                case 16:
                    ActiveEmployeesDay16 = value;
                    break;
                case 17:
                    ActiveEmployeesDay17 = value;
                    break;
                case 18:
                    ActiveEmployeesDay18 = value;
                    break;
                case 19:
                    ActiveEmployeesDay19 = value;
                    break;
                case 20:
                    ActiveEmployeesDay20 = value;
                    break;
                case 21:
                    ActiveEmployeesDay21 = value;
                    break;
                case 22:
                    ActiveEmployeesDay22 = value;
                    break;
                case 23:
                    ActiveEmployeesDay23 = value;
                    break;
                case 24:
                    ActiveEmployeesDay24 = value;
                    break;
                case 25:
                    ActiveEmployeesDay25 = value;
                    break;
                case 26:
                    ActiveEmployeesDay26 = value;
                    break;
                case 27:
                    ActiveEmployeesDay27 = value;
                    break;
                case 28:
                    ActiveEmployeesDay28 = value;
                    break;
                case 29:
                    ActiveEmployeesDay29 = value;
                    break;
                case 30:
                    ActiveEmployeesDay30 = value;
                    break;
                // The highest day the setter accepts. It matches the 31 in the getter, so reads
                // and writes cover the same range of days.
                case 31:
                    ActiveEmployeesDay31 = value;
                    break;
            }
        }

        /// <summary>
        /// The employee day properties run from 1 to 31 and all have the same shape. Each maps to
        /// its own server column of the same name, so a month's data is spread over 31 separate
        /// columns rather than held in one array field.
        /// </summary>
        [ParseFieldName("ActiveEmployeesDay1")]
        public int ActiveEmployeesDay1
        {
            // GetProperty<int> returns the stored value as an int. What it yields for a key the
            // server never set is decided inside the Parse SDK, not in this class.
            get => GetProperty<int>(nameof(ActiveEmployeesDay1));
            set => SetProperty(value, nameof(ActiveEmployeesDay1));
        }

        [ParseFieldName("ActiveEmployeesDay2")]
        public int ActiveEmployeesDay2
        {
            get => GetProperty<int>(nameof(ActiveEmployeesDay2));
            set => SetProperty(value, nameof(ActiveEmployeesDay2));
        }

        [ParseFieldName("ActiveEmployeesDay3")]
        public int ActiveEmployeesDay3
        {
            get => GetProperty<int>(nameof(ActiveEmployeesDay3));
            set => SetProperty(value, nameof(ActiveEmployeesDay3));
        }

        [ParseFieldName("ActiveEmployeesDay4")]
        public int ActiveEmployeesDay4
        {
            get => GetProperty<int>(nameof(ActiveEmployeesDay4));
            set => SetProperty(value, nameof(ActiveEmployeesDay4));
        }

        [ParseFieldName("ActiveEmployeesDay5")]
        public int ActiveEmployeesDay5
        {
            get => GetProperty<int>(nameof(ActiveEmployeesDay5));
            set => SetProperty(value, nameof(ActiveEmployeesDay5));
        }

        [ParseFieldName("ActiveEmployeesDay6")]
        public int ActiveEmployeesDay6
        {
            get => GetProperty<int>(nameof(ActiveEmployeesDay6));
            set => SetProperty(value, nameof(ActiveEmployeesDay6));
        }

        [ParseFieldName("ActiveEmployeesDay7")]
        public int ActiveEmployeesDay7
        {
            get => GetProperty<int>(nameof(ActiveEmployeesDay7));
            set => SetProperty(value, nameof(ActiveEmployeesDay7));
        }

        [ParseFieldName("ActiveEmployeesDay8")]
        public int ActiveEmployeesDay8
        {
            get => GetProperty<int>(nameof(ActiveEmployeesDay8));
            set => SetProperty(value, nameof(ActiveEmployeesDay8));
        }

        [ParseFieldName("ActiveEmployeesDay9")]
        public int ActiveEmployeesDay9
        {
            get => GetProperty<int>(nameof(ActiveEmployeesDay9));
            set => SetProperty(value, nameof(ActiveEmployeesDay9));
        }

        /// <summary>
        /// From day 10 onward the naming stays the same. The number in the property name, in the
        /// attribute and in the nameof argument must all agree for the switches above to reach the
        /// right column.
        /// </summary>
        [ParseFieldName("ActiveEmployeesDay10")]
        public int ActiveEmployeesDay10
        {
            get => GetProperty<int>(nameof(ActiveEmployeesDay10));
            set => SetProperty(value, nameof(ActiveEmployeesDay10));
        }

        [ParseFieldName("ActiveEmployeesDay11")]
        public int ActiveEmployeesDay11
        {
            get => GetProperty<int>(nameof(ActiveEmployeesDay11));
            set => SetProperty(value, nameof(ActiveEmployeesDay11));
        }

        [ParseFieldName("ActiveEmployeesDay12")]
        public int ActiveEmployeesDay12
        {
            get => GetProperty<int>(nameof(ActiveEmployeesDay12));
            set => SetProperty(value, nameof(ActiveEmployeesDay12));
        }

        [ParseFieldName("ActiveEmployeesDay13")]
        public int ActiveEmployeesDay13
        {
            get => GetProperty<int>(nameof(ActiveEmployeesDay13));
            set => SetProperty(value, nameof(ActiveEmployeesDay13));
        }

        [ParseFieldName("ActiveEmployeesDay14")]
        public int ActiveEmployeesDay14
        {
            get => GetProperty<int>(nameof(ActiveEmployeesDay14));
            set => SetProperty(value, nameof(ActiveEmployeesDay14));
        }

        [ParseFieldName("ActiveEmployeesDay15")]
        public int ActiveEmployeesDay15
        {
            get => GetProperty<int>(nameof(ActiveEmployeesDay15));
            set => SetProperty(value, nameof(ActiveEmployeesDay15));
        }

        [ParseFieldName("ActiveEmployeesDay16")]
        public int ActiveEmployeesDay16
        {
            get => GetProperty<int>(nameof(ActiveEmployeesDay16));
            set => SetProperty(value, nameof(ActiveEmployeesDay16));
        }

        [ParseFieldName("ActiveEmployeesDay17")]
        public int ActiveEmployeesDay17
        {
            get => GetProperty<int>(nameof(ActiveEmployeesDay17));
            set => SetProperty(value, nameof(ActiveEmployeesDay17));
        }

        [ParseFieldName("ActiveEmployeesDay18")]
        public int ActiveEmployeesDay18
        {
            get => GetProperty<int>(nameof(ActiveEmployeesDay18));
            set => SetProperty(value, nameof(ActiveEmployeesDay18));
        }

        [ParseFieldName("ActiveEmployeesDay19")]
        public int ActiveEmployeesDay19
        {
            get => GetProperty<int>(nameof(ActiveEmployeesDay19));
            set => SetProperty(value, nameof(ActiveEmployeesDay19));
        }

        [ParseFieldName("ActiveEmployeesDay20")]
        public int ActiveEmployeesDay20
        {
            get => GetProperty<int>(nameof(ActiveEmployeesDay20));
            set => SetProperty(value, nameof(ActiveEmployeesDay20));
        }

        [ParseFieldName("ActiveEmployeesDay21")]
        public int ActiveEmployeesDay21
        {
            get => GetProperty<int>(nameof(ActiveEmployeesDay21));
            set => SetProperty(value, nameof(ActiveEmployeesDay21));
        }

        [ParseFieldName("ActiveEmployeesDay22")]
        public int ActiveEmployeesDay22
        {
            get => GetProperty<int>(nameof(ActiveEmployeesDay22));
            set => SetProperty(value, nameof(ActiveEmployeesDay22));
        }

        [ParseFieldName("ActiveEmployeesDay23")]
        public int ActiveEmployeesDay23
        {
            get => GetProperty<int>(nameof(ActiveEmployeesDay23));
            set => SetProperty(value, nameof(ActiveEmployeesDay23));
        }

        [ParseFieldName("ActiveEmployeesDay24")]
        public int ActiveEmployeesDay24
        {
            get => GetProperty<int>(nameof(ActiveEmployeesDay24));
            set => SetProperty(value, nameof(ActiveEmployeesDay24));
        }

        [ParseFieldName("ActiveEmployeesDay25")]
        public int ActiveEmployeesDay25
        {
            get => GetProperty<int>(nameof(ActiveEmployeesDay25));
            set => SetProperty(value, nameof(ActiveEmployeesDay25));
        }

        [ParseFieldName("ActiveEmployeesDay26")]
        public int ActiveEmployeesDay26
        {
            get => GetProperty<int>(nameof(ActiveEmployeesDay26));
            set => SetProperty(value, nameof(ActiveEmployeesDay26));
        }

        [ParseFieldName("ActiveEmployeesDay27")]
        public int ActiveEmployeesDay27
        {
            get => GetProperty<int>(nameof(ActiveEmployeesDay27));
            set => SetProperty(value, nameof(ActiveEmployeesDay27));
        }

        [ParseFieldName("ActiveEmployeesDay28")]
        public int ActiveEmployeesDay28
        {
            get => GetProperty<int>(nameof(ActiveEmployeesDay28));
            set => SetProperty(value, nameof(ActiveEmployeesDay28));
        }

        [ParseFieldName("ActiveEmployeesDay29")]
        public int ActiveEmployeesDay29
        {
            get => GetProperty<int>(nameof(ActiveEmployeesDay29));
            set => SetProperty(value, nameof(ActiveEmployeesDay29));
        }

        [ParseFieldName("ActiveEmployeesDay30")]
        public int ActiveEmployeesDay30
        {
            get => GetProperty<int>(nameof(ActiveEmployeesDay30));
            set => SetProperty(value, nameof(ActiveEmployeesDay30));
        }

        /// <summary>
        /// The last employee slot. The getter and setter switches stop at this day, so a further
        /// day property would also need new cases in both methods.
        /// </summary>
        [ParseFieldName("ActiveEmployeesDay31")]
        public int ActiveEmployeesDay31
        {
            // Reading ActiveEmployeesDay31 directly and calling GetActiveEmployeesForDay(31) give
            // the same value, because the method only forwards to this getter.
            get => GetProperty<int>(nameof(ActiveEmployeesDay31));
            set => SetProperty(value, nameof(ActiveEmployeesDay31));
        }

        /// <summary>
        /// Works like GetActiveEmployeesForDay but over the ActiveStudentsDay properties; for
        /// example, GetActiveStudentsForDay(7) returns ActiveStudentsDay7. The employee and student
        /// series use the same day numbers, so one loop over days 1 to 31 can read both.
        /// </summary>
        public int GetActiveStudentsForDay(int day)
        {
            switch (day)
            {
                // Day numbering starts at 1 here as well, so a zero-based index has to be shifted
                // by one, exactly as for employees.
                case 1:
                    return ActiveStudentsDay1;
                case 2:
                    return ActiveStudentsDay2;
                case 3:
                    return ActiveStudentsDay3;
                case 4:
                    return ActiveStudentsDay4;
                case 5:
                    return ActiveStudentsDay5;
                case 6:
                    return ActiveStudentsDay6;
                case 7:
                    return ActiveStudentsDay7;
                case 8:
                    return ActiveStudentsDay8;
                case 9:
                    return ActiveStudentsDay9;
                case 10:
                    return ActiveStudentsDay10;
                case 11:
                    return ActiveStudentsDay11;
                case 12:
                    return ActiveStudentsDay12;
                case 13:
                    return ActiveStudentsDay13;
                case 14:
                    return ActiveStudentsDay14;
                case 15:
                    return ActiveStudentsDay15;
                case 16:
                    return ActiveStudentsDay16;
                case 17:
                    return ActiveStudentsDay17;
                case 18:
                    return ActiveStudentsDay18;
                case 19:
                    return ActiveStudentsDay19;
                case 20:
                    return ActiveStudentsDay20;
                case 21:
                    return ActiveStudentsDay21;
                case 22:
                    return ActiveStudentsDay22;
                case 23:
                    return ActiveStudentsDay23;
                case 24:
                    return ActiveStudentsDay24;
                case 25:
                    return ActiveStudentsDay25;
                case 26:
                    return ActiveStudentsDay26;
                case 27:
                    return ActiveStudentsDay27;
                case 28:
                    return ActiveStudentsDay28;
                case 29:
                    return ActiveStudentsDay29;
                case 30:
                    return ActiveStudentsDay30;
                case 31:
                    return ActiveStudentsDay31;
                // Out-of-range days such as -1 or 40 return 0 here too, matching the employee
                // getter, so a stored zero and a bad day number look alike.
                default:
                    return 0;
            }
        }
        /// <summary>
        /// Assigns through the ActiveStudentsDayN setter chosen by day. For example,
        /// SetActiveStudentsForDay(20, 8) sets ActiveStudentsDay20 to 8 in local state, where it
        /// stays until the object is saved.
        /// </summary>
        public void SetActiveStudentsForDay(int day, int value)
        {
            // As in the employee setter, there is no default case, so a day number outside 1 to 31
            // is dropped silently rather than raising an error.
            switch (day)
            {
                case 1:
                    ActiveStudentsDay1 = value;
                    break;
                case 2:
                    ActiveStudentsDay2 = value;
                    break;
                case 3:
                    ActiveStudentsDay3 = value;
                    break;
                case 4:
                    ActiveStudentsDay4 = value;
                    break;
                case 5:
                    ActiveStudentsDay5 = value;
                    break;
                case 6:
                    ActiveStudentsDay6 = value;
                    break;
                case 7:
                    ActiveStudentsDay7 = value;
                    break;
                case 8:
                    ActiveStudentsDay8 = value;
                    break;
                case 9:
                    ActiveStudentsDay9 = value;
                    break;
                case 10:
                    ActiveStudentsDay10 = value;
                    break;
                case 11:
                    ActiveStudentsDay11 = value;
                    break;
                case 12:
                    ActiveStudentsDay12 = value;
                    break;
                case 13:
                    ActiveStudentsDay13 = value;
                    break;
                case 14:
                    ActiveStudentsDay14 = value;
                    break;
                case 15:
                    ActiveStudentsDay15 = value;
                    break;
                case 16:
                    ActiveStudentsDay16 = value;
                    break;
                case 17:
                    ActiveStudentsDay17 = value;
                    break;
                case 18:
                    ActiveStudentsDay18 = value;
                    break;
                case 19:
                    ActiveStudentsDay19 = value;
                    break;
                case 20:
                    ActiveStudentsDay20 = value;
                    break;
                case 21:
                    ActiveStudentsDay21 = value;
                    break;
                case 22:
                    ActiveStudentsDay22 = value;
                    break;
                case 23:
                    ActiveStudentsDay23 = value;
                    break;
                case 24:
                    ActiveStudentsDay24 = value;
                    break;
                case 25:
                    ActiveStudentsDay25 = value;
                    break;
                case 26:
                    ActiveStudentsDay26 = value;
                    break;
                case 27:
                    ActiveStudentsDay27 = value;
                    break;
                case 28:
                    ActiveStudentsDay28 = value;
                    break;
                case 29:
                    ActiveStudentsDay29 = value;
                    break;
                case 30:
                    ActiveStudentsDay30 = value;
                    break;
                case 31:
                    ActiveStudentsDay31 = value;
                    break;
            }
        }

        /// <summary>
        /// The student day properties mirror the employee ones: 31 int columns, one for each day,
        /// each named ActiveStudentsDay followed by the day number.
        /// </summary>
        [ParseFieldName("ActiveStudentsDay1")]
        public int ActiveStudentsDay1
        {
            // Reads go through the same ParseObject accessor as every other field, so the value is
            // whatever the object last received from the server or last had assigned locally.
            get => GetProperty<int>(nameof(ActiveStudentsDay1));
            // Any int is accepted. Nothing here checks that a count is non-negative or that it
            // stays at or below StudentsHighest.
            set => SetProperty(value, nameof(ActiveStudentsDay1));
        }

        [ParseFieldName("ActiveStudentsDay2")]
        public int ActiveStudentsDay2
        {
            get => GetProperty<int>(nameof(ActiveStudentsDay2));
            set => SetProperty(value, nameof(ActiveStudentsDay2));
        }

        [ParseFieldName("ActiveStudentsDay3")]
        public int ActiveStudentsDay3
        {
            get => GetProperty<int>(nameof(ActiveStudentsDay3));
            set => SetProperty(value, nameof(ActiveStudentsDay3));
        }

        [ParseFieldName("ActiveStudentsDay4")]
        public int ActiveStudentsDay4
        {
            get => GetProperty<int>(nameof(ActiveStudentsDay4));
            set => SetProperty(value, nameof(ActiveStudentsDay4));
        }

        [ParseFieldName("ActiveStudentsDay5")]
        public int ActiveStudentsDay5
        {
            get => GetProperty<int>(nameof(ActiveStudentsDay5));
            set => SetProperty(value, nameof(ActiveStudentsDay5));
        }

        [ParseFieldName("ActiveStudentsDay6")]
        public int ActiveStudentsDay6
        {
            get => GetProperty<int>(nameof(ActiveStudentsDay6));
            set => SetProperty(value, nameof(ActiveStudentsDay6));
        }

        [ParseFieldName("ActiveStudentsDay7")]
        public int ActiveStudentsDay7
        {
            get => GetProperty<int>(nameof(ActiveStudentsDay7));
            set => SetProperty(value, nameof(ActiveStudentsDay7));
        }

        [ParseFieldName("ActiveStudentsDay8")]
        public int ActiveStudentsDay8
        {
            get => GetProperty<int>(nameof(ActiveStudentsDay8));
            set => SetProperty(value, nameof(ActiveStudentsDay8));
        }

        [ParseFieldName("ActiveStudentsDay9")]
        public int ActiveStudentsDay9
        {
            get => GetProperty<int>(nameof(ActiveStudentsDay9));
            set => SetProperty(value, nameof(ActiveStudentsDay9));
        }

        [ParseFieldName("ActiveStudentsDay10")]
        public int ActiveStudentsDay10
        {
            get => GetProperty<int>(nameof(ActiveStudentsDay10));
            set => SetProperty(value, nameof(ActiveStudentsDay10));
        }

        [ParseFieldName("ActiveStudentsDay11")]
        public int ActiveStudentsDay11
        {
            get => GetProperty<int>(nameof(ActiveStudentsDay11));
            set => SetProperty(value, nameof(ActiveStudentsDay11));
        }

        [ParseFieldName("ActiveStudentsDay12")]
        public int ActiveStudentsDay12
        {
            get => GetProperty<int>(nameof(ActiveStudentsDay12));
            set => SetProperty(value, nameof(ActiveStudentsDay12));
        }

        [ParseFieldName("ActiveStudentsDay13")]
        public int ActiveStudentsDay13
        {
            get => GetProperty<int>(nameof(ActiveStudentsDay13));
            set => SetProperty(value, nameof(ActiveStudentsDay13));
        }

        [ParseFieldName("ActiveStudentsDay14")]
        public int ActiveStudentsDay14
        {
            get => GetProperty<int>(nameof(ActiveStudentsDay14));
            set => SetProperty(value, nameof(ActiveStudentsDay14));
        }

        [ParseFieldName("ActiveStudentsDay15")]
        public int ActiveStudentsDay15
        {
            get => GetProperty<int>(nameof(ActiveStudentsDay15));
            set => SetProperty(value, nameof(ActiveStudentsDay15));
        }

        [ParseFieldName("ActiveStudentsDay16")]
        public int ActiveStudentsDay16
        {
            get => GetProperty<int>(nameof(ActiveStudentsDay16));
            set => SetProperty(value, nameof(ActiveStudentsDay16));
        }

        [ParseFieldName("ActiveStudentsDay17")]
        public int ActiveStudentsDay17
        {
            get => GetProperty<int>(nameof(ActiveStudentsDay17));
            set => SetProperty(value, nameof(ActiveStudentsDay17));
        }

        [ParseFieldName("ActiveStudentsDay18")]
        public int ActiveStudentsDay18
        {
            get => GetProperty<int>(nameof(ActiveStudentsDay18));
            set => SetProperty(value, nameof(ActiveStudentsDay18));
        }

        [ParseFieldName("ActiveStudentsDay19")]
        public int ActiveStudentsDay19
        {
            get => GetProperty<int>(nameof(ActiveStudentsDay19));
            set => SetProperty(value, nameof(ActiveStudentsDay19));
        }

        [ParseFieldName("ActiveStudentsDay20")]
        public int ActiveStudentsDay20
        {
            get => GetProperty<int>(nameof(ActiveStudentsDay20));
            set => SetProperty(value, nameof(ActiveStudentsDay20));
        }

        [ParseFieldName("ActiveStudentsDay21")]
        public int ActiveStudentsDay21
        {
            get => GetProperty<int>(nameof(ActiveStudentsDay21));
            set => SetProperty(value, nameof(ActiveStudentsDay21));
        }

        [ParseFieldName("ActiveStudentsDay22")]
        public int ActiveStudentsDay22
        {
            get => GetProperty<int>(nameof(ActiveStudentsDay22));
            set => SetProperty(value, nameof(ActiveStudentsDay22));
        }

        [ParseFieldName("ActiveStudentsDay23")]
        public int ActiveStudentsDay23
        {
            get => GetProperty<int>(nameof(ActiveStudentsDay23));
            set => SetProperty(value, nameof(ActiveStudentsDay23));
        }

        [ParseFieldName("ActiveStudentsDay24")]
        public int ActiveStudentsDay24
        {
            get => GetProperty<int>(nameof(ActiveStudentsDay24));
            set => SetProperty(value, nameof(ActiveStudentsDay24));
        }

        [ParseFieldName("ActiveStudentsDay25")]
        public int ActiveStudentsDay25
        {
            get => GetProperty<int>(nameof(ActiveStudentsDay25));
            set => SetProperty(value, nameof(ActiveStudentsDay25));
        }

        [ParseFieldName("ActiveStudentsDay26")]
        public int ActiveStudentsDay26
        {
            get => GetProperty<int>(nameof(ActiveStudentsDay26));
            set => SetProperty(value, nameof(ActiveStudentsDay26));
        }

        [ParseFieldName("ActiveStudentsDay27")]
        public int ActiveStudentsDay27
        {
            get => GetProperty<int>(nameof(ActiveStudentsDay27));
            set => SetProperty(value, nameof(ActiveStudentsDay27));
        }

        [ParseFieldName("ActiveStudentsDay28")]
        public int ActiveStudentsDay28
        {
            get => GetProperty<int>(nameof(ActiveStudentsDay28));
            set => SetProperty(value, nameof(ActiveStudentsDay28));
        }

        [ParseFieldName("ActiveStudentsDay29")]
        public int ActiveStudentsDay29
        {
            get => GetProperty<int>(nameof(ActiveStudentsDay29));
            set => SetProperty(value, nameof(ActiveStudentsDay29));
        }

        [ParseFieldName("ActiveStudentsDay30")]
        public int ActiveStudentsDay30
        {
            get => GetProperty<int>(nameof(ActiveStudentsDay30));
            set => SetProperty(value, nameof(ActiveStudentsDay30));
        }

        /// <summary>
        /// The final student slot, paired with case 31 in both GetActiveStudentsForDay and
        /// SetActiveStudentsForDay.
        /// </summary>
        [ParseFieldName("ActiveStudentsDay31")]
        public int ActiveStudentsDay31
        {
            // Like every day getter, this reads a single column. The class has no total or maximum
            // over the month, so such figures have to be built from days 1 to 31 outside this
            // class.
            get => GetProperty<int>(nameof(ActiveStudentsDay31));
            set => SetProperty(value, nameof(ActiveStudentsDay31));
        }
    }
}
