/*
 * Maps one record of the Parse class ServerJobsScheduled, which describes a scheduled job: its
 * cron schedule, the company, user and business units it acts on, who it sends to and by which
 * channels, and bookkeeping from its last run. Each persisted property reads and writes the Parse
 * field store through GetProperty and SetProperty. The properties without a field attribute only
 * derive display text from the persisted ones, using fallback strings, local-time formatting and a
 * cron description. The class holds no state beyond what ParseObject keeps, so no call order is
 * needed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Parse;
using welleDex.Shared.Model;

namespace welleDex.Shared.Model
{
    /// <summary>
    /// Binds this subclass to the ServerJobsScheduled class on the Parse server, so queries and
    /// saves for that class produce and accept this type.
    /// </summary>
    [ParseClassName("ServerJobsScheduled")]
    public class ServerJobObject : ParseObject
    {
        /// <summary>
        /// The job to run, kept as a plain string; nothing here checks that it names an existing
        /// job.
        /// </summary>
        [ParseFieldName("JobToExecute")]
        public String JobToExecute {
            get {
                return GetProperty<string>("JobToExecute");
            }
            set {
                SetProperty<string>(value, "JobToExecute");
            }
        }

        [ParseFieldName("Name")]
        public String Name {
            get {
                return GetProperty<string>("Name");
            }
            set {
                SetProperty<string>(value, "Name");
            }
        }

        [ParseFieldName("JobGroup")]
        public String JobGroup {
            get {
                return GetProperty<string>("JobGroup");
            }
            set {
                SetProperty<string>(value, "JobGroup");
            }
        }

        /// <summary>
        /// Raw cron expression text; ScheduleDescription below turns it into readable text.
        /// </summary>
        [ParseFieldName("CronSchedule")]
        public String CronSchedule {
            get {
                return GetProperty<string>("CronSchedule");
            }
            set {
                SetProperty<string>(value, "CronSchedule");
            }
        }

        /// <summary>
        /// Read as a non-nullable bool, so callers only ever see true or false.
        /// </summary>
        [ParseFieldName("JobEnabled")]
        public Boolean JobEnabled {
            get {
                return GetProperty<Boolean>("JobEnabled");
            }
            set {
                SetProperty<Boolean>(value, "JobEnabled");
            }
        }

        /// <summary>
        /// Pointer to the company the job acts on; the helper below reads CompanyName through it.
        /// </summary>
        [ParseFieldName("ActionOnCompany")]
        public ClientCompanyObject ActionOnCompany {
            get {
                return GetProperty<ClientCompanyObject>("ActionOnCompany");
            }
            set {
                SetProperty<ClientCompanyObject>(value, "ActionOnCompany");
            }
        }

        /// <summary>
        /// Display helper that returns "&lt;error&gt;" when the company pointer is missing or its
        /// CompanyName is null, so grids never show a blank for a broken link.
        /// </summary>
        public String ClientCompanyName {
            get {
                if (ActionOnCompany != null && ActionOnCompany.CompanyName != null)
                    return ActionOnCompany.CompanyName;
                else
                    return "<error>";
            }
        }

        [ParseFieldName("ActionOnUser")]
        public UserDetailsObject ActionOnUser {
            get {
                return GetProperty<UserDetailsObject>("ActionOnUser");
            }
            set {
                SetProperty<UserDetailsObject>(value, "ActionOnUser");
            }
        }

        /// <summary>
        /// Display helper that falls back to "N/A" when there is no user pointer or the user has no
        /// ProfileName.
        /// </summary>
        public String UserName {
            get {
                if (ActionOnUser != null && ActionOnUser.ProfileName != null)
                    return ActionOnUser.ProfileName;
                else
                    return "N/A";
            }
        }

        /// <summary>
        /// Business units the job acts on, returned as whatever list the Parse field currently
        /// holds.
        /// </summary>
        [ParseFieldName("ActionOnBusinessUnits")]
        public IList<BusinessUnitObject> ActionOnBusinessUnits {
            get {
                return GetProperty<IList<BusinessUnitObject>>("ActionOnBusinessUnits");
            }
            set {
                SetProperty<IList<BusinessUnitObject>>(value, "ActionOnBusinessUnits");
            }
        }

        /// <summary>
        /// Users the job sends to, held as a list of pointers; the channel flags further down
        /// choose how they are reached.
        /// </summary>
        [ParseFieldName("SendToUsers")]
        public IList<UserDetailsObject> SendToUsers {
            get {
                return GetProperty<IList<UserDetailsObject>>("SendToUsers");
            }
            set {
                SetProperty<IList<UserDetailsObject>>(value, "SendToUsers");
            }
        }

        [ParseFieldName("SendMethod")]
        public String SendMethod {
            get {
                return GetProperty<string>("SendMethod");
            }
            set {
                SetProperty<string>(value, "SendMethod");
            }
        }

        /// <summary>
        /// Stored as a non-nullable DateTime, so a value of DateTime.MinValue is what
        /// LastRunTimeStartString treats as no run.
        /// </summary>
        [ParseFieldName("LastRunTimeStart")]
        public DateTime LastRunTimeStart {
            get {
                return GetProperty<DateTime>("LastRunTimeStart");
            }
            set {
                SetProperty<DateTime>(value, "LastRunTimeStart");
            }
        }

        /// <summary>
        /// Shows "Never" for DateTime.MinValue; any other value is converted to local time and
        /// formatted with the current culture's "G" pattern, for example month/day/year followed by
        /// h:mm:ss AM/PM under en-US.
        /// </summary>
        public String LastRunTimeStartString {
            get {
                if (LastRunTimeStart == DateTime.MinValue)
                    return "Never";
                else
                    return string.Format("{0:G}", LastRunTimeStart.ToLocalTime());
            }
        }

        [ParseFieldName("LastRunTimeFinish")]
        public DateTime LastRunTimeFinish {
            get {
                return GetProperty<DateTime>("LastRunTimeFinish");
            }
            set {
                SetProperty<DateTime>(value, "LastRunTimeFinish");
            }
        }

        /// <summary>
        /// Same rule as LastRunTimeStartString, applied to the finish time.
        /// </summary>
        public String LastRunTimeFinishString {
            get {
                if (LastRunTimeFinish == DateTime.MinValue)
                    return "Never";
                else
                    return string.Format("{0:G}", LastRunTimeFinish.ToLocalTime());
            }
        }

        /// <summary>
        /// Whole-second duration of the last run as an int.
        /// </summary>
        [ParseFieldName("LastRunTimeInSeconds")]
        public int LastRunTimeInSeconds {
            get {
                return GetProperty<int>("LastRunTimeInSeconds");
            }
            set {
                SetProperty<int>(value, "LastRunTimeInSeconds");
            }
        }

        /// <summary>
        /// Status and message of the last run are free strings; this class does not restrict their
        /// values.
        /// </summary>
        [ParseFieldName("LastRunStatus")]
        public String LastRunStatus {
            get {
                return GetProperty<string>("LastRunStatus");
            }
            set {
                SetProperty<string>(value, "LastRunStatus");
            }
        }

        [ParseFieldName("LastRunMessage")]
        public String LastRunMessage {
            get {
                return GetProperty<string>("LastRunMessage");
            }
            set {
                SetProperty<string>(value, "LastRunMessage");
            }
        }

        [ParseFieldName("JobTimeOut")]
        public int JobTimeOut {
            get {
                return GetProperty<int>("JobTimeOut");
            }
            set {
                SetProperty<int>(value, "JobTimeOut");
            }
        }

        /// <summary>
        /// SendTelegram, SendEmail and SendPush are independent flags, so any combination of
        /// channels, or none, can be set at once.
        /// </summary>
        [ParseFieldName("SendTelegram")]
        public bool SendTelegram {
            get {
                return GetProperty<bool>("SendTelegram");
            }
            set {
                SetProperty<bool>(value, "SendTelegram");
            }
        }

        [ParseFieldName("SendEmail")]
        public bool SendEmail {
            get {
                return GetProperty<bool>("SendEmail");
            }
            set {
                SetProperty<bool>(value, "SendEmail");
            }
        }

        [ParseFieldName("SendPush")]
        public bool SendPush {
            get {
                return GetProperty<bool>("SendPush");
            }
            set {
                SetProperty<bool>(value, "SendPush");
            }
        }

        /// <summary>
        /// Uses the CronExpressionDescriptor library to turn CronSchedule into human-readable text,
        /// and returns an empty string when no schedule is set.
        /// </summary>
        public string ScheduleDescription {
            get {
                if (!String.IsNullOrEmpty(CronSchedule))
                    return CronExpressionDescriptor.ExpressionDescriptor.GetDescription(CronSchedule);
                else
                    return "";
            }
        }

        /// <summary>
        /// CreatedAt comes from ParseObject as a nullable value; null or DateTime.MinValue yields
        /// an empty string, otherwise local time is formatted with the invariant culture as
        /// "yyyy-MM-dd HH:mm:ss.fff", giving a 24-hour clock with milliseconds that does not vary
        /// by user culture.
        /// </summary>
        public string CreatedDateTimeString {
            get {
                if (CreatedAt == null || CreatedAt  == DateTime.MinValue)
                    return "";
                else
                    return CreatedAt.GetValueOrDefault().ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss.fff",
                                               CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Same formatting and empty-string rule as CreatedDateTimeString, applied to UpdatedAt.
        /// </summary>
        public string UpdatedDateTimeString {
            get {
                if (UpdatedAt == null || UpdatedAt == DateTime.MinValue)
                    return "";
                else
                    return UpdatedAt.GetValueOrDefault().ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss.fff",
                                               CultureInfo.InvariantCulture);
            }
        }
    }
}
