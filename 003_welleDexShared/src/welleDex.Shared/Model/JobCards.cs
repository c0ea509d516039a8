/*
 * Models one job card as a Parse-backed record and derives display text, a date-driven status and
 * progress figures from its fields. Stored fields are read and written through the ParseObject
 * property helpers, and every other member is computed from them on each read. Two cached lists
 * carry the progress maths. EmployeeStatusCollection splits each employee's logged work into
 * per-activity shares of each day. ActivityStatusCollection merges those shares with the planned
 * activities, and the job-level counts, progress and manday totals are read from it.
 * ResetStatusLists clears both caches and must be called after the underlying record lists change.
 */
using System;
using Parse;
using MoreLinq;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;

using Newtonsoft.Json;

namespace welleDex.Shared.Model
{
    /// <summary>
    /// Binds this class to the Parse class "JobCards"; each property carrying ParseFieldName is
    /// read and written through GetProperty/SetProperty, which take the field from the calling
    /// property.
    /// </summary>
    [ParseClassName("JobCards")]
    public class JobCardsObject : ParseObject
    {
        //--------------------------------------------------------------------------------
        [ParseFieldName("StartDate")]
        public DateTime StartDate
        {
            // Throughout this class DateTime.MinValue is treated as "no date set", so the text,
            // status and day-count properties all test for it before using a date.
            get { return GetProperty<DateTime>(); }
            set { SetProperty(value); }
        }
        public string StartDateText
        {
            // Returns "" for an unset date, otherwise the culture's short date pattern ("d"), so
            // the text follows the current culture.
            get { return StartDate == DateTime.MinValue ? "" : string.Format("{0:d}", StartDate); }
        }
        //--------------------------------------------------------------------------------
        [ParseFieldName("ExpectedEndDate")]
        public DateTime ExpectedEndDate
        {
            get { return GetProperty<DateTime>(); }
            set { SetProperty(value); }
        }
        public string EndDateText
        {
            // Same rule as StartDateText: empty for MinValue, short date otherwise.
            get { return ExpectedEndDate == DateTime.MinValue ? "" : string.Format("{0:d}", ExpectedEndDate); }
        }
        //--------------------------------------------------------------------------------
        [ParseFieldName("ActualEndDate")]
        public DateTime? ActualEndDate
        {
            get { return GetProperty<DateTime>(); }
            set { SetProperty(value); }
        }
        //--------------------------------------------------------------------------------
        [ParseFieldName("Location")]
        public LocationsObject Location {
            get { return GetProperty<LocationsObject>(); }
            set { SetProperty<LocationsObject>(value); }
        }
        public string LocationName
        {
            get { 
                // A card without a location shows "<unknown>" instead of failing, so list and
                // scheduler views can bind to it directly.
                if (Location == null) { return "<unknown>"; }
                return Location.FullLocation;
            }
        }
        //--------------------------------------------------------------------------------
        [ParseFieldName("BusinessUnit")]
        public BusinessUnitObject BusinessUnit {
            get { return GetProperty<BusinessUnitObject>(); }
            set { SetProperty<BusinessUnitObject>(value); }
        }
        public string BusinessUnitName
        {
            get
            {
                // Same fallback as LocationName: "<unknown>" when no business unit is linked.
                if (BusinessUnit == null) { return "<unknown>"; }
                return BusinessUnit.BUName;
            }
        }
        //--------------------------------------------------------------------------------
        [ParseFieldName("JobType")]
        public JobMastersTypeObject JobType
        {
            get { return GetProperty<JobMastersTypeObject>(); }
            set { SetProperty<JobMastersTypeObject>(value); }
        }
        public string JobTypeName
        {
            get
            {
                // Falls back to "<unknown>" when no job type is linked.
                if (JobType == null) { return "<unknown>"; }
                return JobType.Name;
            }
        }
        //--------------------------------------------------------------------------------
        [ParseFieldName("JobCategory")]
        public JobMastersCategoryObject JobCategory
        {
            get { return GetProperty<JobMastersCategoryObject>(); }
            set { SetProperty<JobMastersCategoryObject>(value); }
        }
        public string JobCategoryName
        {
            get
            {
                // Falls back to "<unknown>" when no job category is linked.
                if (JobCategory == null) { return "<unknown>"; }
                return JobCategory.Name;
            }
        }
        //--------------------------------------------------------------------------------
        [ParseFieldName("Difficulty")]
        public string Difficulty
        {
            get { return GetProperty<string>(); }
            set { SetProperty(value); }
        }
        //--------------------------------------------------------------------------------
        [ParseFieldName("Template")]
        public JobTemplateObject Template {
            get { return GetProperty<JobTemplateObject>(); }
            set { SetProperty<JobTemplateObject>(value); }
        }
        public string TemplateName
        {
            get
            {
                // A null template means the card was not made from one, so a readable phrase is
                // shown instead of a blank.
                if (Template == null) { return "No Template Used"; }
                return Template.Name;
            }
        }
        //--------------------------------------------------------------------------------
        [ParseFieldName("JobName")]
        public string JobName
        {
            get { return GetProperty<string>(); }
            set { SetProperty(value); }
        }
        //--------------------------------------------------------------------------------
        [ParseFieldName("JobCardNumber")]
        public int JobCardNumber
        {
            get { return GetProperty<int>(); }
            set { SetProperty(value); }
        }
        public string JobCardNumberWithName
        {
            get { 
                // D5 zero-pads the number to at least five digits, e.g. number 42 with name "Pump"
                // gives "00042 - Pump"; numbers above 99999 print in full.
                return string.Format("{0:D5} - {1}", JobCardNumber, JobName);
            }
        }

        public string JobCardNumberText
        {
            // Same five-digit padding as JobCardNumberWithName, without the name.
            get { return string.Format("{0:D5}", JobCardNumber); }
        }
        //--------------------------------------------------------------------------------
        [ParseFieldName("StatusValue")]
        public string StatusValue
        {
            get { return GetProperty<string>(); }
            set { 
                // Status and both scheduler ids are computed from StatusValue, so change
                // notifications are raised for them too; without these, bound views would keep
                // showing the old status.
                SetProperty(value);
                OnPropertyChanged("Status");
                OnPropertyChanged("SchedulerStatusId");
                OnPropertyChanged("SchedulerLabelId");
            }
        }
        public string Status
        {
            get { 
                // Only a stored "COMPLETE" is returned as is; any other stored value is ignored
                // and the status is worked out from the dates against today. Example with today as
                // day 10: start on day 15 gives PLANNED; start day 5 and expected end day 8 gives
                // OVERDUE; start day 5 and end day 12 gives ACTIVE. A card with no start date gets
                // "".
                if (string.IsNullOrEmpty(StatusValue) || StatusValue != "COMPLETE") {
                    // Empty or no value found, calculate 
                    if (StartDate != DateTime.MinValue)
                    {
                        if (StartDate.Date > DateTime.Today) {
                            // Future start date
                            return "PLANNED";
                        }
                        else if (ExpectedEndDate != DateTime.MinValue)
                        {
                            // Dates are compared by calendar day only, so a card whose expected
                            // end is today still counts as ACTIVE.
                            if (ExpectedEndDate.Date < DateTime.Today) {
                                // End date is before current date
                                return "OVERDUE";
                            } else if (ExpectedEndDate.Date >= DateTime.Today) {
                                return "ACTIVE";
                            } else {
                                return "UNKNOWN";
                            }
                        }
                        else
                        {
                            // No end date
                            if (StartDate.Date < DateTime.Today) {
                                // Start date is already past, not complete and no end date.
                                return "OVERDUE";
                            } else if (StartDate.Date >= DateTime.Today) {
                                return "ACTIVE";
                            }  else {
                                return "UNKNOWN";
                            }
                        }
                    } else {
                        return "";
                    }
                } else {
                    // COMPLETE status was selected, return as is
                    return StatusValue;
                }
            }
       
        }
        //--------------------------------------------------------------------------------
        [ParseFieldName("Employees")]
        public IList<JobCardsEmployeeObject> EmployeesRecords
        {
            // The employees allocated to the card; AllocatedEmployeeCount counts these entries.
            get { return GetProperty<IList<JobCardsEmployeeObject>>(); }
            set { SetProperty(value); }
        }
        //--------------------------------------------------------------------------------
        private List<EmployeeActivityStatus> _activityStatusCollection;

        [ParseFieldName("Activities")]
        public IList<JobCardsActivityObject> ActivitiesRecords
        {
            // Planned activities for the card. ActivityStatusCollection builds its expected
            // quantities and mandays from these entries.
            get { return GetProperty<IList<JobCardsActivityObject>>(); }
            set { SetProperty(value); }
        }
        //--------------------------------------------------------------------------------
        [ParseFieldName("EmployeeActivities")]
        public IList<EmployeeActivityObject> EmployeeActivitiesRecords
        {
            // The logged employee work. Each entry is expected to have JobActivity, Employee and
            // StartDateTime set, since the counts and status lists dereference them without null
            // checks.
            get { return GetProperty<IList<EmployeeActivityObject>>(); }
            set { SetProperty(value); }
        }
        //--------------------------------------------------------------------------------
        [ParseFieldName("BaseClientCompany")]
        public ClientCompanyObject BaseClientCompany {
            get { return GetProperty<ClientCompanyObject>(); }
            set { SetProperty(value); }
        }
        public string ClientCompanyName
        {
            get
            {
                // Empty text, not a placeholder, when no client company is linked.
                return BaseClientCompany != null ? BaseClientCompany.CompanyName : "";
            }
        }
        //--------------------------------------------------------------------------------
        [ParseFieldName("DeletedRecord")]
        public bool DeletedRecord
        {
            get { return GetProperty<bool>(); }
            set { SetProperty(value); }
        }
        //--------------------------------------------------------------------------------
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
                // Shows "N/A" when no modifying user is linked.
                return ModifiedByUserDetails != null ? ModifiedByUserDetails.ProfileName : "N/A";
            }
        }
        public string ModifiedDateTime
        {
            // The update time is shown only when a modifying user is linked, so a record with an
            // UpdatedAt but no user still shows "N/A". The time is converted to local time and
            // formatted with the culture's general short pattern "g".
            get { return ModifiedByUserDetails != null ? string.Format("{0:g}", UpdatedAt.GetValueOrDefault().ToLocalTime()) : "N/A"; }
        }
        //--------------------------------------------------------------------------------
        public string CreatedDateTimeString { get { return CreatedAt == null || CreatedAt == DateTime.MinValue ? "" : CreatedAt.Value.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture); } }
        /// <summary>
        /// Like CreatedDateTimeString, this gives "" for a null or MinValue timestamp. Otherwise it
        /// gives local time in a fixed invariant format with milliseconds, so the text sorts in
        /// time order.
        /// </summary>
        public string UpdatedDateTimeString { get { return UpdatedAt == null || UpdatedAt == DateTime.MinValue ? "" : UpdatedAt.Value.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture); } }

        //--------------------------------------------------------------------------------
        public int AllocatedActivityCount //ok
        {
            get
            {
                // The number of planned activity entries, or 0 when the list is null or empty.
                if (ActivitiesRecords != null && ActivitiesRecords.Count > 0) { return ActivitiesRecords.Count; }
                else { return 0; }
            }

        }
        //--------------------------------------------------------------------------------

        public int ActualActivityCount  //ok
        {
            get {
                // Counts distinct activities that have logged work, not log entries: entries on
                // activities A, A and B give 2.
                if (EmployeeActivitiesRecords != null && EmployeeActivitiesRecords.Count > 0) 
                { return EmployeeActivitiesRecords.DistinctBy((EmployeeActivityObject y) => y.JobActivity.ObjectId).ToList().Count(); }
                else { return 0; }          
            }
        }
        //--------------------------------------------------------------------------------

        public int AllocatedDayCount // OK
        {
            get {
                // An inclusive day span: a start on day 3 and an expected end on day 5 gives (day
                // 6 − day 3) = 3. When either date is unset the result is 1. An end before the
                // start gives 0 or a negative number, e.g. start day 5 and end day 3 gives −1.
                if (StartDate != DateTime.MinValue && ExpectedEndDate != DateTime.MinValue)
                {
                    return (int)Math.Ceiling((ExpectedEndDate.Date.AddDays(1) - StartDate.Date).TotalDays);
                }
                return 1;
            }
        }

        public int ActualDayCount  // OK
        {
            get
            {
                if (EmployeeActivitiesRecords?.Count > 0)
                {
                    // Spans from the earliest to the latest logged start day, inclusive. It is not
                    // a count of days actually worked: entries on days 2 and 9 only give 8.
                    var orderedActivities = EmployeeActivitiesRecords.OrderBy(x => x.StartDateTime).ToList();
                    var first = orderedActivities.First();
                    var last = orderedActivities.Last().StartDateTime;
                    return (int)Math.Ceiling((last.Date.AddDays(1) - first.StartDateTime.Date).TotalDays);
                }
                else { return 0; }
            }
        }
        //--------------------------------------------------------------------------------
        public int AllocatedEmployeeCount //ok
        {
            get { 
                // The number of allocated employee entries, or 0 when there are none.
                if (EmployeesRecords != null && EmployeesRecords.Count > 0) 
                { return EmployeesRecords.Count; }
                else { return 0; }   
            }
        }
        public int ActualEmployeeCount //ok
        {
            get { 
                // Counts distinct employees across all logged work; one person logging on several
                // days counts once.
                if (EmployeeActivitiesRecords != null && EmployeeActivitiesRecords.Count > 0) 
                { return EmployeeActivitiesRecords.DistinctBy((EmployeeActivityObject x) => x.Employee.ObjectId).ToList().Count(); }
                else { return 0; }
            }
        }
        //--------------------------------------------------------------------------------
       
        public List<EmployeeActivityStatus> ActivityStatusCollection {
            get {
                // Only a non-empty cached list is reused. An empty result is rebuilt on every
                // access, and a filled one stays until ResetStatusLists clears it.
                if (_activityStatusCollection != null && _activityStatusCollection.Count > 0) 
                { return _activityStatusCollection; }
                
                _activityStatusCollection = new List<EmployeeActivityStatus>();

                // Use the data from the Activities and Employee Activities to calculate this

                // a) Calculate Expected Qty for activity from Activities collection.
                if (ActivitiesRecords != null && ActivitiesRecords.Count > 0)
                {
                    // Builds one status entry per planned activity. An activity planned twice gets
                    // two entries, but later only the first one matched receives the actuals.
                    foreach (var jobActivity in ActivitiesRecords) {
                        double expectedQty = 0;
                        double expectedMandays = 0;
                        // If activity is set to EMPLOYEE, then use: Employee Qty x Activity Qty
                        if (jobActivity.QuantityMeasurement == "EMPLOYEE" && jobActivity.EmployeesQty > 0 && jobActivity.DaysQty > 0) {
                            expectedQty = jobActivity.EmployeesQty * jobActivity.DaysQty * jobActivity.Quantity;
                            expectedMandays = jobActivity.EmployeesQty * jobActivity.DaysQty;
                        }
                        // If GROUP, then just use the activity qty
                        if (jobActivity.QuantityMeasurement == "GROUP" && jobActivity.DaysQty > 0) {
                            expectedQty = jobActivity.DaysQty * jobActivity.Quantity;
                            expectedMandays = jobActivity.DaysQty;
                        }
                        // Add/Update to main Collection
                        var activityStatus = new EmployeeActivityStatus()
                        {
                            Activity = jobActivity.JobActivity,
                            QuantityMeasurement = jobActivity.JobActivity.QuantityMeasurement,
                            Measurement = jobActivity.Measurement,
                            MeasurementDescription = jobActivity.MeasurementDescription,
                            ExpectedQty = expectedQty,
                            ActualQty = 0,
                            Progress = 0,
                            DaysCount = 0,
                            ExpectedMandays = expectedMandays,
                            ActualMandays = 0,
                            EmployeeCount = EmployeeActivitiesRecords?.Where(o => o.JobActivity.ObjectId == jobActivity.JobActivity.ObjectId).DistinctBy(e => e.Employee.ObjectId).Count() ?? 0
                        };
                        // EmployeeCount counts the distinct employees who logged this activity.
                        // QuantityMeasurement is taken from the linked activity itself, while the
                        // other measurement fields come from the planned entry.
                        _activityStatusCollection.Add(activityStatus);
                    }
                }
                // b) for the actuals, grab the activities collection.
                if (EmployeeStatusCollection?.Count > 0)
                {
                    // Reading EmployeeStatusCollection builds that cache if needed. Its
                    // per-employee rows are then summed per activity to get the actual totals for
                    // each activity.
                    var actGroupped = EmployeeStatusCollection
                                               .GroupBy(x => x.Activity.ObjectId)
                                               .Select(g => g.ToList()).ToList();

                    foreach( var group in actGroupped)
                    {
                        var empAct = group.First().Activity;
                        var expQty = group.Sum(a => a.ExpectedQty);
                        var actQty = group.Sum(a => a.ActualQty);
                        var dysQty = group.Sum(a => a.DaysCount);
                        var actMd = group.Sum(m => m.ActualMandays);
                        var expMd = group.Sum(m => m.ExpectedMandays);
                        // Planned activities are matched by activity ObjectId. The actual
                        // quantity, mandays and day count always replace the zeros set above.
                        var current = _activityStatusCollection.FirstOrDefault(c => c.Activity.ObjectId == empAct.ObjectId);
                        if (current != null)
                        {
                            current.ActualQty = actQty;
                            current.ActualMandays = actMd;
                            current.DaysCount = dysQty;
                            // Sometimes Planned sheet gets deleted, so handle it.
                            if (current.ExpectedQty <= 0) { current.ExpectedQty = expQty; }
                            if (current.ExpectedMandays <= 0) { current.ExpectedMandays = expMd; }
                            // Progress will change, so just calc each time
                            var prog = (current.ActualQty / current.ExpectedQty) * 100;
                            current.Progress = (int)Math.Ceiling(prog);
                        } else {
                            // Logged work on an activity with no planned entry still gets a row.
                            // Its expected values come only from the per-employee shares.
                            var activityStatus = new EmployeeActivityStatus()
                            {
                                Activity = empAct,
                                QuantityMeasurement = empAct.QuantityMeasurement,
                                Measurement = empAct.Measurement,
                                MeasurementDescription = empAct.MeasurementDescription,
                                ExpectedQty = expQty,
                                ActualQty = actQty,
                                ExpectedMandays = expMd,
                                ActualMandays = actMd,
                                DaysCount = dysQty,
                                EmployeeCount = group.DistinctBy(e => e.Employee.ObjectId).Count()
                            };
                            var prog = (activityStatus.ActualQty / activityStatus.ExpectedQty) * 100;
                            activityStatus.Progress = (int)Math.Ceiling(prog);
                            _activityStatusCollection.Add(activityStatus);
                        }

                    }
                }


                return _activityStatusCollection; // Just return, no need to db load
            }
        }

        public int ActivityStatusCount // OK
        {
            get { 
                // Reading this builds both status caches if they are not already filled.
                if (ActivityStatusCollection != null && ActivityStatusCollection.Count > 0) { return ActivityStatusCollection.Count; }
                else { return 0; }
            }
        }
        //--------------------------------------------------------------------------------
        public int JobCardProgress // OK
        {
            get { 
                if (ActivityStatusCollection != null && ActivityStatusCollection.Count > 0) 
                { 
                    // The mean Progress over activities with a positive expectation; activities
                    // without one are left out. Progress values of 50 and 75 give a total of 125
                    // against a count of 200, so 62.5 is rounded up to 63. Values above 100 are
                    // not capped.
                    var total = ActivityStatusCollection.Where(b => b.ExpectedQty > 0).Sum(s => s.Progress);
                    var count = ActivityStatusCollection.Count(a => a.ExpectedQty > 0) * 100;
                    // When no activity has a positive expectation, the count is 0 and the method
                    // returns 0 instead of dividing.
                    if (count > 0) {
                        return (int)Math.Ceiling(((double)total / (double)count) * 100);
                    }
                }
                return 0;
            }
        }

        public string JobCardProgressText // OK
        {
            // Formats as the number, a space and a percent sign, e.g. "63 %".
            get { return string.Format("{0} %", JobCardProgress); }
        }
        //--------------------------------------------------------------------------------
        public double ExpectedMandays // OK
        {
            get {
                if (ActivityStatusCollection != null && ActivityStatusCollection.Count > 0) 
                { return ActivityStatusCollection.Sum(z => z.ExpectedMandays); }
                return 0;
            }
        }

        public double ActualMandays // OK
        {
            get {
                if (ActivityStatusCollection != null && ActivityStatusCollection.Count > 0) 
                { return ActivityStatusCollection.Sum(z => z.ActualMandays); }
                return 0;
            }
        }
        //--------------------------------------------------------------------------------
        private List<EmployeeActivityStatus> _employeeStatusCollection;

        public List<EmployeeActivityStatus> EmployeeStatusCollection {
            get { 
                // Uses the same caching rule as ActivityStatusCollection: a non-empty list is
                // reused until ResetStatusLists is called.
                if (_employeeStatusCollection != null && _employeeStatusCollection.Count > 0) 
                { return _employeeStatusCollection; }

                _employeeStatusCollection = new List<EmployeeActivityStatus>();

                // Work is grouped by employee, then by calendar day of StartDateTime, then by
                // activity. Each activity an employee touched on a given day gets an equal share
                // of that day.
                if (EmployeeActivitiesRecords != null && EmployeeActivitiesRecords.Count > 0)
                {
                    // Very complex, first we group the activities performed by the employee
                    var actGroupped = EmployeeActivitiesRecords
                                               .GroupBy(z => z.Employee.ObjectId)
                                               .Select(g => g.ToList()).ToList();

                    // We loop through each employee activities now.

                    foreach (var empActGroup in actGroupped)
                    {

                        // Then we group each employee activities by date
                        var actDatesGroupped = empActGroup
                                               .GroupBy(d => d.StartDateTime.Date)
                                               .Select(grp => grp.ToList()).ToList();

                        // We are calculating EACH DAY the employee has performed activities
                        foreach (var groupByDate in actDatesGroupped)
                        {
                            // We count how many different activities does the employee perform ON THE SAME DAY
                            var qtyActThisDay = groupByDate.DistinctBy(z => z.JobActivity.ObjectId).Count();

                            // Then we also group the employee activities by activity
                            var actGroupByActivity = groupByDate
                                                   .GroupBy(x => x.JobActivity.ObjectId)
                                                   .Select(g => g.ToList()).ToList();

                            // We are now looping through each activity performed by that specific employee (EACH ACTIVITY BY SPECIFIC DAY)
                            foreach (var currAct in actGroupByActivity)
                            {
                                // Activity and employee details come from the first entry in the
                                // group; the other entries in the group add only their
                                // ActualQuantity.
                                var act = currAct.First().JobActivity; // Because we want the original details
                                var emp = currAct.First().Employee; // Because we want the original details

                                // Get the expected qty by dividing by total number of activities performed
                                var expectedQty = act.Quantity / qtyActThisDay;

                                // Get the actual qty by doing a sum
                                var actualQty = currAct.Sum(y => y.ActualQuantity);
                                double actualMandays = 0;
                                double expectedMandays = 0;
                                // With two activities on a day, each activity gets 0.5 of a day,
                                // both in DaysCount and in expected mandays.
                                double daysCount = (double)1 / (double)qtyActThisDay;
                                if (act.UseQtyManday) {
                                    // Get actual qty per day eg. 100m / 6 = 16.6m
                                    // Then Actual qty/16.66 = 30 / 16.6 = 1.8
                                    expectedMandays = ((double)1 / (double)qtyActThisDay);
                                    // With quantity-based mandays, actual effort is measured
                                    // against the expected share: 30 done against an expected 50
                                    // gives 0.6 mandays. Without it, actual mandays simply equal
                                    // the time share.
                                    actualMandays = (double)actualQty / (double)expectedQty;
                                } else {
                                    expectedMandays = ((double)1 / (double)qtyActThisDay);
                                    actualMandays = ((double)1 / (double)qtyActThisDay);
                                }

                                // Add/Update to main Collection
                                var currentStatus = _employeeStatusCollection.FirstOrDefault(e => e.Employee.ObjectId == emp.ObjectId && e.Activity.ObjectId == act.ObjectId);
                                if (currentStatus != null) // Update
                                {
                                    currentStatus.ExpectedQty += expectedQty;
                                    currentStatus.ActualQty += actualQty;
                                    currentStatus.DaysCount += daysCount;
                                    currentStatus.ExpectedMandays += expectedMandays;
                                    currentStatus.ActualMandays += actualMandays;
                                    // Progress is recomputed from the running totals, not summed,
                                    // so it always reflects total actual over total expected,
                                    // rounded up.
                                    var progress = (currentStatus.ActualQty / currentStatus.ExpectedQty) * 100;
                                    currentStatus.Progress = (int)Math.Ceiling(progress);
                                } else { // Insert new record
                                    // First day seen for this employee and activity. Progress uses
                                    // the same round-up percentage as the update branch.
                                    var activityStatus = new EmployeeActivityStatus()
                                    {
                                        Employee = emp,
                                        Activity = act,
                                        QuantityMeasurement = act.QuantityMeasurement,
                                        Measurement = act.Measurement,
                                        MeasurementDescription = act.MeasurementDescription,
                                        DaysCount = daysCount,
                                        ExpectedQty = expectedQty,
                                        ActualQty = actualQty,
                                        ActualMandays = actualMandays,
                                        ExpectedMandays = expectedMandays,
                                        Progress = (int)Math.Ceiling((actualQty / expectedQty) * 100)
                                    };
                                    _employeeStatusCollection.Add(activityStatus);
                                }

                            } // Looped through each Activity in the collection (Bottom most Inner Foreach)
                        }

                    }//End of main employee activity loop
                }

                return _employeeStatusCollection;
            }
        }

        [ParseFieldName("Notes")]
        public string Notes
        {
            get { return GetProperty<string>(); }
            set { SetProperty(value); }
        }

        public void ResetStatusLists() {
            // Call this after changing the activity or employee-activity lists. Otherwise the
            // cached non-empty lists keep returning the old figures.
            _employeeStatusCollection = null;
            _activityStatusCollection = null;
        }

        //--------------------------------------------------------------------------------
        public string StatusTextColor // OK
        {
            get {
                // Hex colours keyed by the computed Status. The fallback colour also covers the
                // empty status of a card without a start date.
                switch(Status) {
                    case "OVERDUE": return "#ff4236";
                    case "PLANNED": return "#148eff";
                    case "ACTIVE": return "#6beb0e";
                    case "COMPLETE": return "#bc71e3";
                    default: return "#e8b15a";
                }
            }
        }
        //---------------------------------------------------------------------------
        // SCHEDULER RELATED PROPERTIES. Specify settings here instead of overcomplicating function params with settings
        public virtual string SchedulerId
        {
            // Scheduler entries are identified by the Parse object id.
            get { return ObjectId; }
        }

        public virtual bool SchedulerAllDay
        {
            get { return true; }
        }

        public virtual DateTime SchedulerStartTime
        {
            // Starts at local midnight on the start day. An unset start date gives midnight of
            // year 1.
            get { return new DateTime(StartDate.Year, StartDate.Month, StartDate.Day, 0, 0, 0, DateTimeKind.Local); }           
        }

        public virtual DateTime SchedulerEndTime
        {
            // Ends at the last millisecond of the expected end day, so an all-day entry covers the
            // whole final day.
            get { return new DateTime(ExpectedEndDate.Year, ExpectedEndDate.Month, ExpectedEndDate.Day, 23, 59, 59, 999, DateTimeKind.Local); }
        }

        public virtual string SchedulerSubject
        {
            // Same text as JobCardNumberWithName.
            get { return string.Format("{0:D5} - {1}", JobCardNumber, JobName); }
        }

        public virtual string SchedulerNotes
        {
            get { return ""; }
        }

        public virtual int SchedulerStatusId
        {
            get {
                // PLANNED maps to 1; OVERDUE, ACTIVE and COMPLETE share 2; any other status,
                // including an empty one, maps to 3.
                switch (Status) {
                    case "OVERDUE": return 2;
                    case "PLANNED": return 1;
                    case "ACTIVE": return 2;
                    case "COMPLETE": return 2;
                    default: return 3;
                }
            }
        }

        public virtual int SchedulerLabelId
        {
            get {
                // Each status gets its own label number; the empty status and any unknown value
                // fall back to 5.
                switch (Status) {
                    case "OVERDUE": return 1;
                    case "PLANNED": return 2;
                    case "ACTIVE": return 3;
                    case "COMPLETE": return 8;
                    default: return 5;
                }
            }
        }

        public virtual int ScheduleType //ok
        {
            get {return 0; }
        }

        public virtual string SchedulerLocation //ok
        {
            // The "<unknown>" placeholder carries over when no location is linked.
            get { return LocationName; }
        }

        public virtual string SchedulerRecurrenceInfo
        {
            get { return ""; }
        }

        public virtual string SchedulerReminderInfo
        {
            get { return ""; }
        }

        public virtual string SchedulerResourceId //ok
        {
            // Scheduler resources are keyed by business unit id. A card with no business unit
            // gives null, not a placeholder.
            get { return BusinessUnit?.ObjectId; }
        }
    }
}
