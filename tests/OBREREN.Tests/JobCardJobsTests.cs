/*
 * Drives the job card and employee activity screens through the text screen helpers and checks the
 * rendered text against the seeded job card and its two employee activities. Each test signs in
 * first, then taps, toggles, enters filter text or sets a date, and reads the whole render after
 * each step.
 */
using System;
using Xamarin.Forms;
using Xunit;

namespace OBREREN.Tests
{
    // J09 job cards, J10 employee activities (issue 7), on the seeded job card JCARD1 with EA1 (E1, today, 80)
    // and EA2 (E2, yesterday, 60) against the activity ACT1 (100 per employee per day; 2 employees x 10 days)
    public class JobCardJobsTests
    {
        private static readonly string NL = Environment.NewLine;
        private const string Card = "00001 | ACTIVE | Prune Block 7 | Maintenance | Vineyard | North Farm | Block 7 (BLOCK)";

        /// <summary>
        /// The expected figures follow the seed in the class comment. Quantities are 80 + 60 = 140
        /// of 100 x 2 x 10 = 2,000. Mandays are 140 / 100 = 1.4 of 20. The 2 actual days are today
        /// and yesterday.
        /// </summary>
        [Fact]
        public void J09_JobCardsListSearchDetailsAndProgress()
        {
            Phone.SignIn();
            TextScreen.Tap("Job Cards List");
            TextScreen.Toggle("All Your Business Units");
            TextScreen.Tap("VIEW");
            // After the all-units toggle and before any unit is picked, VIEW shows this message
            // instead of a list.
            Assert.Contains("Selection Required: Please select Business Units to view", TextScreen.Render());

            TextScreen.Tap("North Farm");
            TextScreen.Tap("VIEW");
            Assert.Contains(Card, TextScreen.Render());
            Assert.Contains("Progress 8%", TextScreen.Render());
            TextScreen.Enter("FilterText", "South");
            Assert.DoesNotContain("Prune Block 7", TextScreen.Render());
            // The filter "1" matches the card number 00001, so the card the "South" filter hid
            // shows again.
            TextScreen.Enter("FilterText", "1");
            Assert.Contains(Card, TextScreen.Render());

            TextScreen.Tap("00001");
            var details = TextScreen.Render();
            Assert.Contains("== Job Card Details ==", details);
            Assert.Contains($"Progress %{NL}8{NL}Actual Days{NL}2{NL}Mandays{NL}1.4", details);

            TextScreen.Tap("Activities Status");
            Assert.Contains("Pruning (MEDIUM) - Prune vines | Vines pruned | QTY PER DAY, PER EMPLOYEE | Quantities | 140.00 of 2,000.00 | Mandays | 1.40 of 20.00 | Progress 8%",
                TextScreen.Render());
            TextScreen.Back();
            // E001's own row compares his 80 with the 100 per employee per day, so his mandays are
            // 0.80 of 1.00 and his progress is 80%.
            TextScreen.Tap("Employees Status");
            Assert.Contains("E001 - Sipho Dlamini | Pruning (MEDIUM) - Prune vines | Vines pruned | QTY PER DAY, PER EMPLOYEE | Quantities | 80.00 of 100.00 | Mandays | 0.80 of 1.00 | Progress 80%",
                TextScreen.Render());
        }

        /// <summary>
        /// By default only today's activity EA1 of E001 shows. After the date is moved to
        /// yesterday, E002's manual activity shows and E001 drops out.
        /// </summary>
        [Fact]
        public void J10_EmployeeActivitiesForADay()
        {
            Phone.SignIn();
            TextScreen.Tap("Employee Activities");
            TextScreen.Tap("VIEW");
            var today = TextScreen.Render();
            Assert.Contains($"E001 - Sipho Dlamini | SCANNED | North Farm | {DateTime.Today.AddHours(9):g} | Activity | Pruning (MEDIUM) | Job Card | 00001 | Vines pruned | 80.00", today);
            Assert.DoesNotContain("Anna Botha", today);
            TextScreen.Enter("FilterText", "South");
            Assert.DoesNotContain("Sipho Dlamini", TextScreen.Render());

            // Back returns to the selection screen, where the date has to be set before VIEW is
            // tapped again.
            TextScreen.Back();
            TextScreen.SetDate("Selected Date", DateTime.Today.AddDays(-1));
            TextScreen.Tap("VIEW");
            var yesterday = TextScreen.Render();
            Assert.Contains("E002 - Anna Botha | MANUAL | North Farm", yesterday);
            Assert.DoesNotContain("Sipho Dlamini", yesterday);
        }
    }
}
