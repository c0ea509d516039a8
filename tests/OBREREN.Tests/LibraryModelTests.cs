using System;
using System.Collections.Generic;
using System.Linq;
using Parse;
using welleDex.Shared.Model;
using Xunit;

namespace OBREREN.Tests
{
    // The data layer's model classes on plain records, as the app and the product's other programs read them:
    // missing links and dates, the job card scheduler and mandays, and attendance hours in a time zone far from UTC.
    public class LibraryModelTests
    {
        /// <summary>
        /// Makes an object that holds only its class name and id, like a link whose record was
        /// never fetched.
        /// </summary>
        static T Pointer<T>(string className, string id) where T : ParseObject
            => (T)ParseObject.CreateWithoutData(className, id);

        // runs the check with the machine's local time zone set to zone
        internal static void InTimeZone(string zone, Action check)
        {
            // Keeps the previous zone so that it is restored afterwards, even if it was unset.
            var before = Environment.GetEnvironmentVariable("TZ");
            Environment.SetEnvironmentVariable("TZ", zone);
            // TimeZoneInfo caches the local zone, so without this the new TZ would not be read.
            // The finally block clears the cache again for the same reason.
            TimeZoneInfo.ClearCachedData();
            try { check(); }
            finally { Environment.SetEnvironmentVariable("TZ", before); TimeZoneInfo.ClearCachedData(); }
        }

        // 8 hours and an hour's break, Monday to Friday; overtime types named after their day
        static EmployeeWorkScheduleObject Schedule() => new EmployeeWorkScheduleObject
        {
            NormalHours = 8, BreakMinutes = 60,
            NormalDayMonday = true, NormalDayTuesday = true, NormalDayWednesday = true, NormalDayThursday = true, NormalDayFriday = true,
            OvertimeTypeFriday = new OvertimeTypeObject { Name = "Friday" },
            OvertimeTypeSaturday = new OvertimeTypeObject { Name = "Saturday" },
            OvertimeTypeSunday = new OvertimeTypeObject { Name = "Sunday" },
        };

        // a shift clocked on and off at these UTC times
        static AttendanceRecordObject Shift(DateTime on, DateTime off) => new AttendanceRecordObject
        {
            WorkSchedule = Schedule(), StartDateTime = on, EndDateTime = off,
            ClockingRecords = new List<ClockingRecordsObject>
            {
                new ClockingRecordsObject { ScannedMode = "CLOCK-ON", ScannedDateTime = on },
                new ClockingRecordsObject { ScannedMode = "CLOCK-OFF", ScannedDateTime = off },
            },
        };

        /// <summary>
        /// All test times are 2024 UTC. Their kind is Utc, so reading them as local days shifts
        /// them by the zone's offset.
        /// </summary>
        static DateTime Utc(int month, int day, int hour) => new DateTime(2024, month, day, hour, 0, 0, DateTimeKind.Utc);

        [Fact]
        public void ClockingRecordWithoutItsBusinessUnitOrEmployee()
        {
            var device = new DeviceDetailsObject { BusinessUnit = Pointer<BusinessUnitObject>("BusinessUnits", "north") };
            var record = new ClockingRecordsObject { DeviceUsed = device };
            // The record has no business unit or employee, and the device's unit has no data. Both
            // checks read false instead of failing.
            Assert.False(record.ScannedOnMatchingBusinessUnit);
            Assert.False(record.IsInActiveClocking);
        }

        [Fact]
        public void JobCardSchedulerAndMandays()
        {
            var card = new JobCardsObject { ExpectedEndDate = new DateTime(2024, 1, 10) };
            // The scheduler ends at the last millisecond of the expected end date.
            Assert.Equal(new DateTime(2024, 1, 10, 23, 59, 59, 999), card.SchedulerEndTime);
            Assert.Null(card.SchedulerResourceId);

            // one employee on two activities on one day: 50 of the 50 expected of the first is one manday
            var employee = Pointer<EmployeeObject>("Employee", "E1");
            // Both activities share the same quantity and manday setting, so the mandays differ
            // only by the actual quantity.
            var (first, second) = (Pointer<JobActivitiesObject>("JobActivities", "A1"), Pointer<JobActivitiesObject>("JobActivities", "A2"));
            foreach (var activity in new[] { first, second })
                (activity.Quantity, activity.UseQtyManday) = (100, true);
            card.EmployeeActivitiesRecords = new List<EmployeeActivityObject>
            {
                new EmployeeActivityObject { Employee = employee, JobActivity = first, StartDateTime = Utc(1, 8, 8), ActualQuantity = 50 },
                new EmployeeActivityObject { Employee = employee, JobActivity = second, StartDateTime = Utc(1, 8, 12), ActualQuantity = 25 },
            };
            // This follows the record order: 50 reads 1.0 and 25 reads 0.5.
            Assert.Equal(new[] { 1.0, 0.5 }, card.EmployeeStatusCollection.Select(s => s.ActualMandays));
        }

        [Fact]
        public void ActivitiesWithoutRatesCodeHaveNoMeasurement()
        {
            var activity = new EmployeeActivityObject { JobActivity = new JobActivitiesObject() };
            // With no rates code the measurement is an empty string, not null.
            Assert.Equal("", activity.ActivityRatesCodeMeasurement);
            Assert.Equal("", new JobCardsActivityObject { JobActivity = new JobActivitiesObject() }.ActivityRatesCodeMeasurement);
        }

        [Fact]
        public void UnsetOrClearedDatesReadAsNone()
        {
            var period = new FinancialPeriodObject();
            // An unset period has no dates and zero weekdays.
            Assert.Equal((null, null, 0), (period.StartDate, period.EndDate, period.NumberOfWeekDays));
            var leave = new EmployeeLeaveObject { StartDate = new DateTime(2024, 1, 8) };
            Assert.Equal((new DateTime(2024, 1, 8), null), (leave.StartDate, leave.EndDate));
            Assert.Null(new EmployeeLeaveObject().StartDate);

            // the stored (encrypted) dates go when they are cleared
            var employee = new EmployeeObject { EmployeeIv = "iv", EmployeeField2 = "dob", EmployeeField12 = "spouse", EmployeeField14 = "child" };
            (employee.DateOfBirth, employee.SpouseDob, employee.Child1Dob) = (null, null, null);
            // Setting a date to null clears its stored field as well.
            Assert.Equal((null, null, null), (employee.EmployeeField2, employee.EmployeeField12, employee.EmployeeField14));
            Assert.Null(employee.DateOfBirth);
        }

        [Fact]
        public void AttendanceHoursWithoutClockingsOrSchedule()
        {
            var record = Shift(Utc(1, 8, 8), Utc(1, 8, 17));
            // Without clockings no hours are counted, even though start and end are set.
            record.ClockingRecords = null;
            Assert.Equal(0, record.HoursWorked);

            var unscheduled = new AttendanceRecordObject { StartDateTime = Utc(1, 8, 8), EndDateTime = Utc(1, 8, 17) };
            // Without a work schedule, neither day counts as a normal day.
            Assert.Equal((false, false), (unscheduled.IsNormalDayForStart, unscheduled.IsNormalDayForEnd));
        }

        [Fact]
        public void AttendanceHoursAndOvertimeTypeGoByTheLocalDay()
        {
            // In January Auckland is UTC+13, so 19:00 UTC on the 7th is 08:00 on Monday the 8th.
            InTimeZone("Pacific/Auckland", () =>
            {
                // Monday 08:00-19:00 local began on Sunday in UTC: 8 normal hours, 11 less 8 and the break overtime
                var monday = Shift(Utc(1, 7, 19), Utc(1, 8, 6));
                // The 11 hours give 8 normal hours, and 11 - 8 - 1 = 2 overtime.
                Assert.Equal((8.0, 2.0), (monday.HoursNormalTime, monday.HoursOvertime));
                Assert.True(monday.IsNormalDayForStart);
                // Sunday 08:00-19:00 local began on Saturday in UTC
                Assert.Equal("Sunday", Shift(Utc(1, 13, 19), Utc(1, 14, 6)).OvertimeType);
            });
            // In January New York is UTC-5, so 00:00 UTC on the 13th is 19:00 on Friday the 12th.
            InTimeZone("America/New_York", () =>
            {
                // Friday 19:00 to Saturday 06:00 local, all on Saturday in UTC: the overtime is Saturday's
                Assert.Equal("Saturday", Shift(Utc(1, 13, 0), Utc(1, 13, 11)).OvertimeType);
            });
        }
    }
}
