/*
 * Models a financial period for a client company: a name, start and end dates, calendar and
 * financial year numbers, and a stored count of monthly employee records. Dates arrive from the
 * server in UTC and are converted to local time when read, and the start is cut to midnight. Three
 * read-only counters work out the number of Sundays, Saturdays and weekdays between the two local
 * dates. Each counter returns 0 when either date is missing.
 */
using Parse;
using System;

namespace welleDex.Shared.Model
{
    [ParseClassName("FinancePeriods")]
    public class FinancialPeriodObject : ParseObject
    {
        [ParseFieldName("BaseClientCompany")]
        public ClientCompanyObject BaseClientCompany
        {
            get { return GetProperty<ClientCompanyObject>(); }
            set { SetProperty<ClientCompanyObject>(value); }
        }

        public string ClientCompanyName
        {
            // Shows "<error>" rather than an empty string when no company is linked.
            get { return BaseClientCompany == null ? "<error>" : BaseClientCompany.CompanyName; }
        }

        [ParseFieldName("PeriodName")]
        public string PeriodName
        {
            get { return GetProperty<string>(); }
            set { SetProperty<string>(value); }
        }

        [ParseFieldName("StartDate")]//important note: all dates from cloud to be treated as in UTC timezone
        public DateTime? StartDate
        {
            // Cut to the local date, so a period always begins at local midnight. The setter
            // stores the value unchanged.
            get { return GetProperty<DateTime?>()?.ToLocalTime().Date; }
            set { SetProperty<DateTime?>(value); }
        }

        [ParseFieldName("EndDate")]//important note: all dates from cloud to be treated as in UTC timezone
        public DateTime? EndDate
        {
            // Unlike StartDate, the end keeps its local time of day. The Sunday and Saturday
            // counts therefore measure from a midnight start to the exact end moment.
            get { return GetProperty<DateTime?>()?.ToLocalTime(); }
            set { SetProperty<DateTime?>(value); }
        }

        [ParseFieldName("PhysicalYear")]
        public int PhysicalYear
        {
            get { return GetProperty<int>(); }
            set { SetProperty<int>(value); }
        }

        [ParseFieldName("FinancialYear")]
        public int FinancialYear
        {
            get { return GetProperty<int>(); }
            set { SetProperty<int>(value); }
        }

        [ParseFieldName("CountEmployeeMonthlyRecords")]
        public int CountEmployeeMonthlyRecords
        {
            get { return GetProperty<int>(); }
            set { SetProperty<int>(value); }
        }

        public int NumberOfSundays
        {
            get
            {
                if (StartDate.HasValue && EndDate.HasValue)
                {
                    var startDayOfWeek = DayOfWeek.Sunday;
                    var start = StartDate.Value;
                    var end = EndDate.Value;

                    var diff = end - start;
                    // Counts whole weeks in the span, then adds one more if the leftover days
                    // reach back to a Sunday. Example: start Monday the 1st and end Sunday the
                    // 14th at 00:00 give 13 days, so fullWeeks is 1 with 6 left over. The end is a
                    // Sunday, so the offset is 0, and 6 >= 0 adds one, giving 2.
                    int fullWeeks = (int)Math.Floor(diff.TotalDays / 7);
                    // The (int) cast drops any fractional day, such as the part that comes from an
                    // end time later than midnight.
                    int totalRemainingDays = (int)diff.TotalDays % 7;
                    // Number of days from the last Sunday on or before the end date to the end
                    // date itself. The check below wraps negative results into the range 0 to 6.
                    int remainingDaysFromStartDay = (int)end.DayOfWeek - (int)startDayOfWeek;

                    if (remainingDaysFromStartDay < 0)
                        remainingDaysFromStartDay += 7;

                    if (totalRemainingDays >= remainingDaysFromStartDay)
                        fullWeeks++;

                    return fullWeeks;
                }
                else
                    return 0;
            }
        }

        public int NumberOfSaturdays
        {
            get
            {
                if (StartDate.HasValue && EndDate.HasValue)
                {
                    // Uses the same method as NumberOfSundays, with Saturday as the target day.
                    var startDayOfWeek = DayOfWeek.Saturday;
                    var start = StartDate.Value;
                    var end = EndDate.Value;

                    var diff = end - start;
                    int fullWeeks = (int)Math.Floor(diff.TotalDays / 7);
                    int totalRemainingDays = (int)diff.TotalDays % 7;
                    int remainingDaysFromStartDay = (int)end.DayOfWeek - (int)startDayOfWeek;

                    if (remainingDaysFromStartDay < 0)
                        remainingDaysFromStartDay += 7;

                    if (totalRemainingDays >= remainingDaysFromStartDay)
                        fullWeeks++;

                    return fullWeeks;
                }
                else
                    return 0;
            }
        }

        /// <summary>
        /// Counts Monday to Friday days, with both ends included, using dates only. Each whole week
        /// adds five, and the leftover days are reduced by any Saturday or Sunday they contain.
        /// </summary>
        public int NumberOfWeekDays
        {
            get
            {
                if (StartDate.HasValue && EndDate.HasValue)
                {
                    var start = StartDate.Value;
                    var end = EndDate.Value;
                    var startDate = start.Date;
                    var endDate = end.Date;
                    var diff = endDate - startDate;
                    // Adding 1 makes the range inclusive, so a start equal to the end counts as
                    // one day.
                    int daysBetween = diff.Days + 1;

                    int weeks = daysBetween / 7;

                    // if there are remaining days then 
                    if (daysBetween > (weeks * 7))
                    {
                        // Renumbers Sunday from 0 to 7, so the days run Monday 1 to Sunday 7.
                        // endDay has 7 added when the leftover span wraps past Sunday.
                        int startDay = startDate.DayOfWeek == DayOfWeek.Sunday ? 7 : (int)startDate.DayOfWeek;
                        int endDay = endDate.DayOfWeek == DayOfWeek.Sunday ? 7 : (int)endDate.DayOfWeek;
                        if (endDay < startDay)
                            endDay += 7;

                        if (startDay <= 6)
                        {
                            if (endDay >= 7)
                            {
                                daysBetween = daysBetween - 2;
                            }
                            else if (endDay >= 6)
                            {
                                // Example: a Wednesday the 1st to a Saturday the 11th is 11 days,
                                // 1 week and 4 leftover days. startDay is 3 and endDay is 6, so 1
                                // is removed for the Saturday and then 2 for the whole week,
                                // giving 8.
                                daysBetween = daysBetween - 1;
                            }
                        }
                        else if (startDay <= 7)
                        {
                            if (endDay >= 7)
                            {
                                daysBetween = daysBetween - 1;
                            }
                        }
                    }

                    // Removes the two weekend days held in each whole week.
                    daysBetween = daysBetween - (weeks + weeks);

                    return daysBetween;
                }
                else
                    return 0;
            }
        }
    }
}
