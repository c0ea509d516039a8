/*
 * Reads the clocking dashboard, an employee's clocking history and the scanner list through the
 * text screen, and compares the rows with values from the seeded day. Lines splits a render into
 * lines without a trailing "\r", Count reads the value on the line under a dashboard caption, and
 * OpenClockingDashboard signs in and opens the dashboard for all units. Lists are checked by
 * keeping only the "- " rows and "#" date headers. The last test also builds DeviceTabbedPage on
 * the main thread and waits for idle before inspecting it.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using OBREREN.Mobile.ViewModels;
using OBREREN.Mobile.Views;
using Xamarin.Forms;
using Xunit;

namespace OBREREN.Tests
{
    // Issue 6: the clocking dashboard (J06), an employee's clocking history (J07) and the scanner devices (J08),
    // on the seeded day D0 (server/seed.js: clockings C1-C7 and E004's of D-10, devices DEV1-DEV3). All read-only.
    public class ClockingJobsTests
    {
        /// <summary>
        /// Trimming "\r" lets whole lines compare equal whichever line ending Render used.
        /// </summary>
        static string[] Lines(string screen) => screen.Split('\n').Select(l => l.TrimEnd('\r')).ToArray();

        // the value shown on the line under a dashboard row's caption
        static string Count(string screen, string caption)
        {
            var lines = Lines(screen);
            // A missing caption gives an index of -1, so the first line of the screen is returned.
            // That shows up as a wrong value, not as an exception.
            return lines[Array.IndexOf(lines, caption) + 1];
        }

        static string OpenClockingDashboard()
        {
            Phone.SignIn();
            TextScreen.Tap("Employee Clocking Dashboard");
            TextScreen.Tap("VIEW");
            return TextScreen.Render();
        }

        [Fact]
        public void J06_ClockingDashboardCountsEachBucketRefreshesAndOpensItsLists()
        {
            var screen = OpenClockingDashboard();
            Assert.Contains("== Employee Clocking ==", screen);
            Assert.Contains("Clocking for Today", screen);
            Assert.Contains("North Farm, South Farm", screen);
            var expected = new[]
            {
                ("Did Not Clock", "3"), ("In-Active clocking", "1"), ("Who Clocked", "2"), ("All Employees", "8"),
                ("Clocked out of Business Unit", "1"), ("Clocked from Other Business Unit", "0"),
                ("Clocking Not Required", "2"), ("TAG Clocking", "1"),
            };
            // Pairing each caption with its count makes a failure name the bucket whose count is
            // wrong.
            Assert.Equal(expected, expected.Select(e => (e.Item1, Count(screen, e.Item1))));
            // The chart segments repeat the bucket counts: 2 clocked, 3 not clocked, 1 inactive, 2
            // not required and 0 from another unit.
            Assert.Contains("Chart CLOCKED: 2\nChart NOT CLOCKED: 3\nChart INACTIVE: 1\nChart NOT REQUIRED: 2\nChart OTHER BUSINESS UNIT: 0", screen);

            TextScreen.Tap("Refresh");
            Assert.Equal(expected, expected.Select(e => (e.Item1, Count(TextScreen.Render(), e.Item1))));

            // a count of employees opens the employee list, searchable
            TextScreen.Tap("Did Not Clock");
            screen = TextScreen.Render();
            Assert.Contains("== Employees Not Clocked ==", screen);
            // These three rows match the "Did Not Clock" count of 3.
            Assert.Equal(new[] { "- E002 - Anna Botha | North Farm", "- E003 - Thabo Nkosi | North Farm", "- E007 - Johan Venter | South Farm" },
                Lines(screen).Where(l => l.StartsWith("- ")));
            TextScreen.Enter("FilterText", "Venter");
            Assert.Equal(new[] { "- E007 - Johan Venter | South Farm" }, Lines(TextScreen.Render()).Where(l => l.StartsWith("- ")));

            // a count of clockings opens the clocking records list
            TextScreen.Back();
            TextScreen.Tap("Clocked out of Business Unit");
            screen = TextScreen.Render();
            Assert.Contains("== Clocked out of BU ==", screen);
            // Concatenating a DateTime formats it with the current culture's default format, which
            // today at 16:31 has to match in the row.
            Assert.Equal(new[] { "- E001 Sipho Dlamini | CLOCK-OFF | North Farm | " + DateTime.Today.AddHours(16).AddMinutes(31) + " | South Gate Scanner - South Farm" },
                Lines(screen).Where(l => l.StartsWith("- ")));
        }

        [Fact]
        public void J07_ARowOfEitherListOpensThatEmployeesLastSevenDaysOfClockingsByDate()
        {
            OpenClockingDashboard();
            TextScreen.Tap("Who Clocked");
            TextScreen.Tap("E004 Lerato Mokoena");
            var screen = TextScreen.Render();
            Assert.Contains("== Clocking History ==", screen);
            Assert.Contains("E004\nEmployee Name:\nLerato Mokoena\nBusiness Unit:\nSouth Farm", screen);
            // Each row is cut to its first two fields, for example "- E004 Lerato Mokoena |
            // CLOCK-TAG". Dates run newest first: today, then 2 days back, then 6 days back.
            Assert.Equal(new[]
            {
                "# " + DateTime.Today.ToShortDateString(), "- E004 Lerato Mokoena | CLOCK-TAG",
                "# " + DateTime.Today.AddDays(-2).ToShortDateString(), "- E004 Lerato Mokoena | CLOCK-OFF", "- E004 Lerato Mokoena | CLOCK-ON",
                "# " + DateTime.Today.AddDays(-6).ToShortDateString(), "- E004 Lerato Mokoena | CLOCK-OFF", // at 00:00:01
            }, Lines(screen).Where(l => l.StartsWith("#") || l.StartsWith("- ")).Select(l => l.StartsWith("#") ? l : string.Join(" |", l.Split(" |").Take(2))));
            Assert.DoesNotContain(DateTime.Today.AddDays(-10).ToShortDateString(), screen); // seeded outside the 7 days

            // back on the employee list of the dashboard, a row opens the same page for that employee
            TextScreen.Back();
            // Two Backs leave the history and the "Who Clocked" list, which returns to the
            // dashboard.
            TextScreen.Back();
            TextScreen.Tap("All Employees");
            TextScreen.Tap("E001 - Sipho Dlamini");
            screen = TextScreen.Render();
            Assert.Contains("Sipho Dlamini", screen);
            // E001 has clockings today and yesterday, 3 records in all.
            Assert.Equal(new[] { "# " + DateTime.Today.ToShortDateString(), "# " + DateTime.Today.AddDays(-1).ToShortDateString() },
                Lines(screen).Where(l => l.StartsWith("#")));
            Assert.Equal(3, Lines(screen).Count(l => l.StartsWith("- E001 Sipho Dlamini | CLOCK-")));

            // the selection was cleared, so the same row opens it again
            TextScreen.Back();
            TextScreen.Tap("E001 - Sipho Dlamini");
            Assert.Contains("== Clocking History ==", TextScreen.Render());
        }

        [Fact]
        public async Task J08_ScannerInformationGroupsTheActiveDevicesByLastSeenAndTheTabbedPageBuildsFromTheLocator()
        {
            Phone.SignIn();
            TextScreen.Tap("Scanner Information");
            var screen = TextScreen.Render();
            Assert.Contains("== Scanner Information ==", screen);
            var rows = Lines(screen).Where(l => l.StartsWith("#") || l.StartsWith("- ")).ToArray();
            // Split(" |")[0] keeps only the group header or the device name. Devices are grouped
            // under last-seen ranges in days.
            Assert.Equal(new[] { "# 0 - 2", "- North Gate Scanner", "# 3 - 7", "- South Gate Scanner" },
                rows.Select(l => l.Split(" |")[0]));
            // business unit and last user; the retired scanner is not shown
            Assert.EndsWith("| North Farm | manager", rows[1]);
            // South Gate was last seen 5 days ago at noon, which puts it in the 3 - 7 group.
            Assert.Equal("- South Gate Scanner | " + DateTime.Today.AddDays(-5).AddHours(12) + " | South Farm | manager", rows[3]);
            Assert.DoesNotContain("Old Scanner", screen);

            // DeviceTabbedPage (opened by nothing): its Map tab takes its view model from the Locator resource
            DeviceTabbedPage tabbed = null;
            await Device.InvokeOnMainThreadAsync(() => tabbed = new DeviceTabbedPage());
            // Waiting for idle lets work queued by the page's construction finish before its
            // children are read.
            TextScreen.WaitIdle();
            Assert.Equal(new[] { "Status", "Map" }, tabbed.Children.Select(p => p.Title));
            Assert.IsType<DeviceDashboardViewModel>(tabbed.Children[1].BindingContext);
            Assert.IsType<DeviceDashboardViewModel>(tabbed.Children[0].BindingContext);
        }
    }
}
