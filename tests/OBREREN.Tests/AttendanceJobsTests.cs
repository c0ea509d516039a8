/*
 * Checks the View Data menu and the three attendance views by signing in, tapping a tile and then
 * VIEW, and matching the rendered text against counts from the seeded records. Screen normalises
 * line ends so that assertions spanning several lines, such as a caption and its value, match on
 * any platform. Rows counts the list rows, marked "- " or "* ", that begin with a given prefix.
 * Each test starts from a fresh sign-in and moves through the pages with Tap and Back.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xunit;

namespace OBREREN.Tests
{
    // Issue 5: the "View Data" menu (J02) and the attendance jobs (J03 day dashboard, J04 period attendance,
    // J05 period totals), from sign-in on the text screen, on the seeded records (server/seed.js, D0 = today).
    public class AttendanceJobsTests
    {
        // the screen with one "\n" a line, so that a label and its value can be matched together
        private static string Screen() => TextScreen.Render().Replace("\r\n", "\n");

        private static int Rows(string screen, string prefix)
            => screen.Split('\n').Count(l => l.StartsWith("- " + prefix) || l.StartsWith("* " + prefix));

        [Fact]
        public void J02_TheMenuEnablesTheViewsThatThePermissionsAllow()
        {
            var menu = Phone.SignIn();
            foreach (var tile in new[] { "Employee Attendance Dashboard", "Employee Attendance for Period", "Employee Attendance Totals",
                         "Employee Clocking Dashboard", "Job Cards List", "Employee Activities", "Scanner Information" })
                Assert.Contains("- " + tile + " | ", menu);
            Assert.DoesNotContain("[disabled]", menu);
            TextScreen.Tap("Employee Attendance Totals");
            // Render writes "<- " before the title only when the navigation stack holds more than
            // one page, so the filter page was pushed onto the menu.
            Assert.Contains("<- == Select Filters ==", Screen());
            Assert.Contains("Picker(Select Period): Demo Period", Screen());

            // viewer may only view attendance (of Legacy Orchards): the other views are disabled and do nothing
            menu = Phone.SignIn("viewer", "viewer123");
            // The "\n" right after the description proves that no " [disabled]" suffix follows it.
            Assert.Contains("- Employee Attendance Totals | View employees attendance totals and averages for period\n", menu.Replace("\r\n", "\n"));
            Assert.Contains("- Employee Clocking Dashboard | View employees clocking for day summary [disabled]", menu);
            Assert.Contains("- Scanner Information | View scanner device information [disabled]", menu);
            // Tapping a disabled line does nothing, so the menu stays on screen: its tab is
            // rendered as <View Data>, and its title has no "<- ".
            TextScreen.Tap("Employee Clocking Dashboard");
            Assert.StartsWith("Tabs: <View Data>", Screen());
            Assert.Contains("\n== Select Data to View ==", Screen());
        }

        [Fact]
        public void J03_TheDayDashboardCountsTodaysAttendanceAndOpensEachGroup()
        {
            Phone.SignIn();
            TextScreen.Tap("Employee Attendance Dashboard");
            // Turns all units off, picks North Farm, then turns all units back on, so the view
            // covers both farms again.
            TextScreen.Toggle("All Your Business Units");
            TextScreen.Tap("North Farm"); // a unit picked, then all of them again
            TextScreen.Toggle("All Your Business Units");
            TextScreen.Tap("VIEW");
            // The buckets add up to 1 + 1 + 1 + 1 + 1 + 2 = 7 employees, and the whole block has
            // to appear in this order.
            const string counts = "Absent\n1\nClocked\n1\nManual Captures\n1\nSick\n1\nOther Leave\n1\nClocking not required\n2\n";
            var screen = Screen();
            Assert.Contains("Attendance for Today\nNorth Farm, South Farm\n", screen);
            Assert.Contains("Chart CLOCKING NOT REQUIRED: 2", screen);
            Assert.Contains(counts, screen);

            TextScreen.Tap("Absent");
            Assert.Contains("== Employees Absent ==", Screen());
            Assert.Equal(1, Rows(Screen(), "E002 - Anna Botha | North Farm"));
            TextScreen.Back();

            TextScreen.Tap("Clocking not required");
            // The 2 in "Clocking not required" is E006 and M001. The lowercase filter "khum" is
            // expected to keep only Khumalo.
            Assert.Equal((1, 1), (Rows(Screen(), "E006 - Naledi Khumalo"), Rows(Screen(), "M001 - Mia Manager")));
            TextScreen.Enter("FilterText", "khum");
            Assert.Equal((1, 0), (Rows(Screen(), "E006 - Naledi Khumalo"), Rows(Screen(), "M001 - Mia Manager")));
            TextScreen.Back();

            TextScreen.Tap("Clocked");
            Assert.Contains("== Employees Clocked ==", Screen());
            TextScreen.Tap("E001 Sipho Dlamini");
            screen = Screen();
            Assert.Contains("== Clocking Records ==", screen);
            Assert.Equal(2, Rows(screen, "E001 Sipho Dlamini"));
            Assert.Contains("CLOCK-ON | North Farm", screen);
            Assert.Contains("| South Gate Scanner - South Farm", screen);
            TextScreen.Back();
            // The first Back leaves the clocking records and the second leaves the employee list,
            // which returns to the dashboard.
            TextScreen.Back();

            TextScreen.Tap("Refresh");
            Assert.Contains(counts, Screen());
            // A refresh that fails while offline shows a load-error alert instead of counts.
            Server.Offline(() => TextScreen.Tap("Refresh"));
            Assert.Contains("Alert: Load Error: There was an error loading the records!", Screen());
        }

        [Fact]
        public void ViewWithoutABusinessUnitOrPeriodAsksForASelection()
        {
            Phone.SignIn();
            TextScreen.Tap("Employee Attendance Dashboard");
            // This turns off the only unit selection, so VIEW has nothing to show and asks for
            // units.
            TextScreen.Toggle("All Your Business Units");
            TextScreen.Tap("VIEW");
            Assert.Contains("Alert: Selection Required: Please select Business Units to view", Screen());
            Assert.Contains("== Select Filters ==", Screen());
            TextScreen.Back();

            TextScreen.Tap("Employee Attendance for Period");
            // The period view asks for both a period and units in the same message.
            TextScreen.Toggle("All Your Business Units");
            TextScreen.Tap("VIEW");
            Assert.Contains("Alert: Selection Required: Please select Period and Business Units to continue", Screen());
        }

        [Fact]
        public void J04_PeriodAttendanceListsEachEmployeeAndOpensTheirDays()
        {
            Phone.SignIn();
            TextScreen.Tap("Employee Attendance for Period");
            TextScreen.Tap("VIEW");
            var screen = Screen();
            Assert.Contains("Attendance for Demo Period\nNorth Farm, South Farm\n", screen);
            // Four employees are listed. E003 appears with all totals at zero.
            Assert.Equal(4, Rows(screen, "E00"));
            foreach (var e in new[] { "E001 - Sipho Dlamini", "E004 - Lerato Mokoena", "E007 - Johan Venter" })
                Assert.Equal(1, Rows(screen, e));
            Assert.Equal(1, Rows(screen, "E003 - Thabo Nkosi | HOURLY | North Farm | 0.00 hrs | 0.00 O/T hrs | 0.00 man days | 0 days"));

            TextScreen.Enter("FilterText", "south");
            // "south" keeps the 2 South Farm rows and drops E001, who is on North Farm.
            Assert.Equal((2, 0), (Rows(Screen(), "E00"), Rows(Screen(), "E001")));
            // The filter is cleared so that the E001 row is on screen to be tapped.
            TextScreen.Enter("FilterText", "");

            TextScreen.Tap("E001 - Sipho Dlamini");
            screen = Screen();
            Assert.Contains("<- == E001 - Sipho Dlamini ==", screen);
            Assert.Equal(2, Rows(screen, "E001 Sipho Dlamini | HOURLY | North Farm"));
            // The target is found by the contains-text rule, in the row that shows the 16:31
            // clocking.
            TextScreen.Tap("16:31");
            screen = Screen();
            Assert.Contains("== Clocking Records ==", screen);
            Assert.Contains("E001 Sipho Dlamini | CLOCK-ON | North Farm", screen);
            TextScreen.Back();
            TextScreen.Back();
            TextScreen.Tap("E001 - Sipho Dlamini"); // the row opens again once back
            Assert.Contains("<- == E001 - Sipho Dlamini ==", Screen());
            TextScreen.Back();

            TextScreen.Tap("Refresh");
            Assert.Equal(4, Rows(Screen(), "E00"));
        }

        [Fact]
        public void J05_PeriodTotalsCountTheEmployeesDaysAndHolidays()
        {
            Phone.SignIn();
            TextScreen.Tap("Employee Attendance Totals");
            TextScreen.Tap("VIEW");
            var screen = Screen();
            Assert.Contains("== Employee Attendance Totals ==", screen);
            Assert.Contains("Employee Count\n4\nAttendance Days\n4.0\n", screen);
            // 4.0 attendance days over 4 employees gives 1.000 day each.
            Assert.Contains("Days Worked per Employee\n1.000\n", screen);
            // Demo Period runs from 20 days ago to 10 days ahead, counted up to today (21 days); the holiday is 10 days ago
            Assert.Contains("Days in Period\n21\nSaturdays in Period\n3\nSundays in Period\n3\nPublic Holidays in Period\n1\n", screen);
        }
    }
}
