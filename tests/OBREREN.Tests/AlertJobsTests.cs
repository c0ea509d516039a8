/*
 * Tests the Alerts tab by signing in, acting on the text screen and reading what it renders; the
 * write jobs then reload the ticket through AlertsDataService to check what was saved. OpenAlert
 * signs in, switches to the Alerts tab, taps a business unit group and then an alert number. Alert
 * fetches one ticket by its number. Unique tags typed notes so that each run's note can be told
 * apart. All tests share the seeded server state: each write job owns its alert, and J16 restores
 * its alert's status in a finally block so that the counts the other tests assert still hold.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using welleDex.Shared.Common;
using welleDex.Shared.DataService;
using welleDex.Shared.Model;
using Xamarin.Forms;
using Xunit;

namespace OBREREN.Tests
{
    // Issue 8, the Alerts tab (jobs J11-J16), through the text screen from sign-in. The seed (server/seed.js) gives the
    // manager six outstanding alerts: North Farm 1001, 1003, 1012, 1013 and South Farm 1002, 1011. The read jobs use
    // 1001; each write job owns one alert that no other test reads (J14 1011, J15 1012, J16 1013), and leaves it listed.
    public class AlertJobsTests
    {
        // signs in and opens an alert of a business unit group
        private static string OpenAlert(string unit, string number)
        {
            Phone.SignIn();
            // Alert details view models never unsubscribe from "REFRESH": drop those of earlier app starts first
            // (their popped pages would otherwise be asked to pop again)
            GC.Collect();
            // Collect, wait for finalizers, then collect again: objects kept alive until their
            // finalizers ran are only freed by the second collection.
            GC.WaitForPendingFinalizers();
            GC.Collect();
            // Tab throws unless the current page shows tabs, so the sign-in has to come first.
            TextScreen.Tab("Alerts");
            // Tap takes the first match in screen order: an exact key, then a trimmed key, then a
            // case-insensitive key, and last any line whose text contains the target.
            TextScreen.Tap(unit);
            // The alert rows render as "- 1001 | OPEN | ...", so the number is found by the
            // contains-text rule.
            TextScreen.Tap(number);
            return TextScreen.Render();
        }

        private static async Task<TicketObject> Alert(int number)
            => (await new AlertsDataService().GetAlertsForSelection(new ViewQuerySelectionObject(), null, null)).Single(t => t.TicketNumber == number);

        /// <summary>
        /// Example: "Clocked in after lunch 3f9a1c", which is the text, a space and the first six
        /// lowercase hex digits of a new GUID.
        /// </summary>
        private static string Unique(string text) => $"{text} {Guid.NewGuid().ToString("N").Substring(0, 6)}";

        [Fact]
        public void J11_OutstandingAlertsLoadWithoutRefreshAndLeadToTheDetails()
        {
            // TextScreen renders a tab that has a badge as "Title (badge)". The 6 counts the
            // seeded outstanding alerts, which J16's finally block keeps at six.
            Assert.Contains("Alerts (6)", Phone.SignIn());
            TextScreen.Tab("Alerts");
            var screen = TextScreen.Render();
            Assert.Contains("You have 6 outstanding alerts", screen);
            // North Farm has 1001, 1003, 1012 and 1013, so 4. South Farm has 1002 and 1011, so 2.
            Assert.Contains("- North Farm | 4", screen);
            Assert.Contains("- South Farm | 2", screen);
            // Refreshing reloads the alerts, and the count must come out the same.
            TextScreen.Tap("Refresh");
            Assert.Contains("You have 6 outstanding alerts", TextScreen.Render());

            TextScreen.Tap("North Farm");
            screen = TextScreen.Render();
            Assert.Contains("== Alerts ==", screen);
            Assert.Contains("- 1001 | OPEN | INCOMPLETE SHIFT | HIGH | E001 Sipho Dlamini", screen);
            Assert.Contains("- 1003 |", screen);
            // 1002 belongs to South Farm, so it is missing from the North Farm group.
            Assert.DoesNotContain("- 1002 |", screen);
            TextScreen.Back();
            TextScreen.Tap("North Farm"); // the same group opens again
            // Typing into the filter field narrows the group to the rows that match 1001, so 1003
            // disappears.
            TextScreen.Enter("FilterText", "1001");
            screen = TextScreen.Render();
            Assert.Contains("- 1001 |", screen);
            Assert.DoesNotContain("- 1003 |", screen);

            TextScreen.Tap("1001");
            screen = TextScreen.Render();
            Assert.Contains("== Alert Details ==", screen);
            Assert.Contains("No clock-off recorded", screen);
            Assert.Contains("Employee did not clock off", screen);
            Assert.Contains("[Update Status]", screen);
            // Render appends " [disabled]" to a disabled line, so only an exact whole-line match
            // proves the item is enabled.
            Assert.Contains("[Convert to Leave]", screen.Split('\n')); // shown, and not disabled
        }

        [Fact]
        public void J12_AlertNoteHistory()
        {
            OpenAlert("North Farm", "1001");
            TextScreen.Tap("View Alert History");
            var screen = TextScreen.Render();
            Assert.Contains("== Alert Notes ==", screen);
            // Each note row shows its author first. Mia Manager is the user who signs in by
            // default, as J14 and J15 check on saved records.
            Assert.Contains("- Mia Manager |", screen);
            Assert.Contains("| Employee did not clock off", screen);
        }

        [Fact]
        public void J13_LinkedAttendanceRecordShowsItsClockings()
        {
            OpenAlert("North Farm", "1001");
            TextScreen.Tap("View Issue Record");
            var screen = TextScreen.Render();
            Assert.Contains("== Clocking Records ==", screen);
            Assert.Contains("- E001 Sipho Dlamini | CLOCK-ON | North Farm |", screen);
            Assert.Contains("| North Gate Scanner - North Farm", screen);
        }

        [Fact]
        public async Task J14_SolutionIsSavedWithItsNoteAndUpdate()
        {
            // 1011 is written only by this job.
            OpenAlert("South Farm", "1011");
            TextScreen.Tap("Update with Solution");
            TextScreen.Pick("comboBox", "Add Manual Clocking");
            var day = DateTime.Today.AddDays(-2);
            // "Select Date" matches a label line. Find then takes the first date-capable line
            // after that label in the same container.
            TextScreen.SetDate("Select Date", day);
            TextScreen.SetTime("Select Time", new TimeSpan(13, 0, 0));
            // The reason is cleared first so the test can check that Apply is disabled. A Tap on a
            // disabled line does nothing.
            TextScreen.Enter("Type your reason in here...", "");
            Assert.Contains("[Apply] [disabled]", TextScreen.Render());
            var reason = Unique("Clocked in after lunch");
            TextScreen.Enter("Type your reason in here...", reason);
            TextScreen.Tap("Apply");

            var screen = TextScreen.Render();
            Assert.Contains("== Alert Details ==", screen);
            Assert.Contains("DATA ADMIN TO ACTION", screen);
            Assert.Contains($"with note: {reason}", screen);
            TextScreen.Tap("Update with Solution"); // opened again, the solution shows its reason
            // Render ends lines with AppendLine, so the line ends are normalised. The trailing
            // "\n" proves that the editor holds exactly the reason.
            Assert.Contains($"Editor(Type your reason in here...): {reason}\n", TextScreen.Render().Replace("\r\n", "\n"));
            TextScreen.Back();

            var alert = await Alert(1011);
            Assert.Equal(("DATA ADMIN TO ACTION", 200, "Add Manual Clocking", reason),
                (alert.TicketStatus, alert.ResolutionCode, alert.ResolutionDescription, alert.SolutionNote));
            // Both sides are converted to UTC, so a local value and a UTC value for 13:00 two days
            // back compare equal.
            Assert.Equal(day.AddHours(13).ToUniversalTime(), alert.SolutionManualClocking.ToUniversalTime());
            // The latest note starts with the solution text and ends with the reason that was
            // typed.
            Assert.StartsWith("Added solution 'Add Manual Clocking' for time:", alert.TicketNotes.Last().Note);
            Assert.EndsWith(reason, alert.TicketNotes.Last().Note);
            Assert.Equal(("DATA ADMIN TO ACTION", "Mia Manager"), (alert.TicketUpdates.Last().NewTicketStatus, alert.TicketUpdates.Last().ModifiedByUserName));
        }

        [Fact]
        public async Task J15_StatusChangeIsSavedWithItsNote()
        {
            OpenAlert("North Farm", "1012");
            TextScreen.Tap("Update Status");
            // 1012 is written only by this job.
            TextScreen.Pick("Select Status", "PENDING");
            var note = Unique("Waiting for the sick note");
            TextScreen.Enter("Type your comments in here...", note);
            // The second Apply saves for real. Assert.Single below then checks that the failed
            // attempt added no duplicate note.
            Server.Offline(() => TextScreen.Tap("Apply")); // the failed save leaves nothing behind to save twice
            TextScreen.Tap("Apply");

            var screen = TextScreen.Render();
            Assert.Contains("== Alert Details ==", screen);
            Assert.Contains("PENDING", screen);
            Assert.Contains(note, screen);

            var alert = await Alert(1012);
            Assert.Equal("PENDING", alert.TicketStatus);
            Assert.Equal((note, "Mia Manager"), (alert.TicketNotes.Last().Note, alert.TicketNotes.Last().CreatedByUserName));
            Assert.Single(alert.TicketNotes, n => n.Note == note);
            Assert.Equal("PENDING", alert.TicketUpdates.Last().NewTicketStatus);
        }

        [Fact]
        public async Task J16_ConvertToLeaveWritesLeaveBalanceAttendanceAndResolvesTheAlert()
        {
            OpenAlert("North Farm", "1013");
            var alert = await Alert(1013);
            // The balance is read before the conversion, because the server keeps the deduction
            // after this run. Comparing against the captured value keeps the check valid on later
            // runs.
            var balance = (await new EmployeeDataService().GetEmployeeDetailsForId(alert.Employee.ObjectId)).LeaveBalanceAnnual;
            try
            {
                TextScreen.Tap("Convert to Leave");
                TextScreen.Pick("Leave Type", "ANNUAL");
                var note = Unique("Went home ill");
                TextScreen.Enter("Type your comments in here...", note);
                TextScreen.Tap("Apply");

                var screen = TextScreen.Render();
                Assert.Contains("== Alert Details ==", screen);
                Assert.Contains("RESOLVED", screen);
                // The saved note has no space after the colon, as the record check below also
                // expects.
                Assert.Contains("Converted to leave, with note:" + note, screen);

                alert = await Alert(1013);
                Assert.Equal(("RESOLVED", "Converted to leave, with note:" + note), (alert.TicketStatus, alert.TicketNotes.Last().Note));
                Assert.Equal("RESOLVED", alert.TicketUpdates.Last().NewTicketStatus);
                var employee = await new EmployeeDataService().GetEmployeeDetailsForId(alert.Employee.ObjectId);
                // Converting one day to annual leave deducts exactly one day.
                Assert.Equal(balance - 1, employee.LeaveBalanceAnnual);
                // The alert's linked attendance record itself becomes an annual leave day.
                var day = await new AttendanceRecordsDataService().GetRecordWithId(alert.LinkedRecordId);
                Assert.Equal(("LEAVE", "ANNUAL"), (day.AttendanceType, day.LeaveType));
                // Earlier runs may have left leave records for the same attendance record.
                // Ordering by CreatedAt and taking the last one picks this run's record.
                var leave = (await new EmployeeLeaveDataService().GetAllProcessedRecords(new ViewQuerySelectionObject()))
                    .Where(l => l.AttendanceRecords != null && l.AttendanceRecords.Any(a => a.ObjectId == alert.LinkedRecordId)).OrderBy(l => l.CreatedAt).Last();
                // The leave record keeps the balance before the change (balance) and after it
                // (balance - 1), for employee E002.
                Assert.Equal(("ANNUAL", "E002", balance, balance - 1), (leave.LeaveCategory, leave.EmployeeNumber, leave.LeaveAvailableBefore, leave.LeaveBalance));
            }
            finally
            {
                // the alert counts other tests assert (tab badge, active alerts) include 1013: list it again
                alert = await Alert(1013);
                // Only the status is reset. The notes, updates, leave record and balance change
                // stay on the server.
                alert.TicketStatus = "OPEN";
                await alert.SaveAsync();
            }
        }

        [Fact]
        public void MissingDetailsAreRefusedOnStatusAndLeave()
        {
            // 1002 is changed by no job here, because every Apply in this test is refused.
            OpenAlert("South Farm", "1002");
            TextScreen.Tap("Update Status");
            TextScreen.Enter("Type your comments in here...", "A note without a status");
            // A note with no status is refused with an alert, and the page stays on Update Alert
            // Status.
            TextScreen.Tap("Apply");
            var screen = TextScreen.Render();
            Assert.Contains("== Update Alert Status ==", screen);
            Assert.Contains("Alert: Missing Details: Please select a NEW STATUS and type in a NOTE.", screen);

            TextScreen.Back();
            TextScreen.Tap("Convert to Leave");
            // This time a leave type is picked but no note is typed, and the alert names both
            // fields.
            TextScreen.Pick("Leave Type", "SICK");
            TextScreen.Tap("Apply");
            screen = TextScreen.Render();
            Assert.Contains("== Convert to Leave ==", screen);
            Assert.Contains("Alert: Missing Details: Please select a LEAVE TYPE and type in a NOTE.", screen);
        }
    }
}
