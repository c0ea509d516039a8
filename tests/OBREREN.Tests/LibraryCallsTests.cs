/*
 * Calls the data services directly against the seeded server and checks what each returns for the
 * signed-in user and company. Most tests start with SignInManager, which fills the shared
 * UserAccess.Instance and returns the second allowed company, used as `legacy`. Query builds the
 * selection object that carries an optional company filter. Sorted turns the results into
 * ordinal-sorted names, so the assertions do not depend on the order the server returns. L6 logs
 * out and L11 clears the companies of the signed-in user's details, and both change that shared
 * state. L3, L4 and L5 call their services without signing in inside the test.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Parse;
using welleDex.Shared.Common;
using welleDex.Shared.DataService;
using welleDex.Shared.Model;
using Xunit;

namespace OBREREN.Tests
{
    // The public data-service operations the app never calls, called as the product's other programs call them,
    // on the seeded data (server/seed.js): one test per group of issues 10 and 11.
    public class LibraryCallsTests
    {
        /// <summary>
        /// With no company the filter stays null. The tests expect that null to give the
        /// impersonated company's records, while Query(legacy) gives the second company's records.
        /// </summary>
        static ViewQuerySelectionObject Query(ClientCompanyObject company = null)
            => new ViewQuerySelectionObject { CompanyToFilterWith = company };

        /// <summary>
        /// Ordinal ordering keeps the comparison independent of culture, so "E007" sorts before
        /// "M001". Duplicates are kept, which L7 relies on when it expects the same name twice.
        /// </summary>
        static string[] Sorted<T>(IEnumerable<T> items, Func<T, string> name)
            => items.Select(name).OrderBy(n => n, StringComparer.Ordinal).ToArray();

        /// <summary>
        /// Holds the eight employee numbers of the impersonated company in ordinal order, the order
        /// Sorted produces, so the array can be compared directly.
        /// </summary>
        static readonly string[] DemoStaff = { "E001", "E002", "E003", "E004", "E005", "E006", "E007", "M001" };

        /// <summary>
        /// Single throws unless exactly one allowed company differs from the impersonated one, so
        /// this also checks that the manager has exactly two companies.
        /// </summary>
        static async Task<ClientCompanyObject> SignInManager()
        {
            Assert.True(await Server.SignIn(Server.Manager, Server.ManagerPassword));
            // the manager may also see Legacy Orchards, the second company
            return UserAccess.Instance.AllowedCompanies.Single(c => c.ObjectId != UserAccess.Instance.ImpersonatedCompany.ObjectId);
        }

        [Fact]
        public async Task L1_StudentsTheirBiometricsAndClockings()
        {
            // The student services are company-bound, so a signed-in user must exist before the
            // first call.
            await SignInManager();
            var students = new StudentDataService();
            var all = (await students.GetAllStudents(Query())).ToList();
            Assert.Equal(new[] { "S001", "S002" }, Sorted(all, s => s.StudentNumber));
            var lindiwe = await students.GetStudentDetailsForId(all.Single(s => s.StudentNumber == "S001").ObjectId);
            Assert.Equal("S001", lindiwe.BiometricRecords.Single().StudentRef);
            // S001 already has a biometric record, so S002 is the only active student without
            // biometrics.
            Assert.Equal(new[] { "S002" }, Sorted(await students.GetAllActiveRecordsWithoutBiometrics(Query()), s => s.StudentNumber));

            var clocking = (await new StudentClockingRecordsDataService().GetAllRecords(Query())).Single();
            Assert.Equal(("Lindiwe", "CLOCK-ON", "North Gate Scanner"), (clocking.Student.FirstName, clocking.ScannedMode, clocking.DeviceUsed.assetName));
            // today's, scanned at its first second
            Assert.Single(await new StudentClockingRecordsDataService().GetAllRecords(new ViewQuerySelectionObject { FilterDays = 1 }));

            var biometrics = new StudentBiometricsDataService();
            Assert.Equal("Lindiwe", (await biometrics.GetBiometricsForStudentId("S001")).Single().Student.FirstName);
            // The biometrics lookup takes the student number, not the ObjectId, which the earlier
            // details call used.
            Assert.Equal(new[] { "S001" }, Sorted(await biometrics.GetAllStudentsBiometrics(Query()), b => b.StudentRef));
        }

        [Fact]
        public async Task L2_EmployeeBiometricsDownloadOverHttpsAndScannerEnrolment()
        {
            // Here the second company is kept to check the per-company lists further down.
            var legacy = await SignInManager();
            var biometrics = new BiometricsDataService();
            var sipho = (await biometrics.GetBiometricsForEmployeeID("E001")).Single();
            Assert.Equal(("Sipho", "North Farm"), (sipho.Employee.FirstName, sipho.Employee.BusinessUnit.BUName));
            Assert.Equal(new[] { "E001" }, Sorted(await biometrics.GetAllEmployeesBiometrics(Query()), b => b.EmployeeRef));
            // another program's call for the Legacy Orchards viewer reads that company's biometrics
            var viewer = await new UserDetailsDataService().GetUserDetailsForTelegramNumber("+27000000004");
            // OverrideWithUser makes the query use the viewer's access instead of the signed-in
            // manager's, so only E010 of the second company comes back.
            var forViewer = new ViewQuerySelectionObject { OverrideWithUser = viewer };
            Assert.Equal(new[] { "E010" }, Sorted(await biometrics.GetAllEmployeesBiometrics(forViewer), b => b.EmployeeRef));

            // the server hands out an http URL; the download rewrites it to https and gets the uploaded bytes
            Assert.StartsWith("http://", sipho.LeftEyeTemplate.Url.ToString());
            Assert.True(await biometrics.DownloadTemplatesForBiometricDetailsObject(sipho));
            // The template is compared as the UTF-8 bytes the seed uploaded.
            Assert.Equal(Encoding.UTF8.GetBytes("E001-LEFT"), sipho.LeftEyeTemplateData);
            // The test expects no right-eye data for E001 after the download.
            Assert.Null(sipho.RightEyeTemplateData);

            var update = (await new BiometricUpdatesDataService().GetBiometricsDeviceUpdates()).Single();
            Assert.Equal(("ADD", "North Gate Scanner", "Sipho"), (update.UpdateType, update.UpdateTargetDevice.assetName, update.Employee.FirstName));

            var employees = new EmployeeDataService();
            // Both the plain list and the current manager's list are expected to contain all eight
            // of the impersonated company's staff.
            Assert.Equal(DemoStaff, Sorted(await employees.GetAllRecordsWithBiometrics(Query()), e => e.EmployeeNumber));
            Assert.Equal(DemoStaff, Sorted(await employees.GetAllRecordsWithBiometricsForCurrentManager(Query()), e => e.EmployeeNumber));
            // Within the second company E009 has no biometrics, while E010 does, as the viewer
            // query above showed.
            Assert.Equal(new[] { "E009" }, Sorted(await employees.GetAllActiveRecordsWithoutBiometrics(Query(legacy)), e => e.EmployeeNumber));

            var devices = new DeviceRecordsDataService();
            Assert.Equal(new[] { "North Gate Scanner", "Old Scanner", "South Gate Scanner" }, Sorted(await devices.GetAllDevices(Query()), d => d.assetName));
            var units = (await new BusinessUnitsDataService().GetAllBusinessUnits(Query())).ToList();
            // For North Farm the expected count is three, the same number as the company's devices
            // listed just above. For South Farm the expected list is empty.
            Assert.Equal(3, (await devices.GetAllDevicesForBuUpdate(Query(), units.Single(b => b.BUName == "North Farm"))).Count());
            Assert.Empty(await devices.GetAllDevicesForBuUpdate(Query(), units.Single(b => b.BUName == "South Farm")));
            // device rights per unit: the manager has them on North and South Farm, none on Legacy Orchard
            Assert.Empty(await devices.GetAllDevices(Query(legacy)));
            Assert.Empty(await employees.GetAllEmployees(Query(legacy), PermissionsModule.DeviceManagement));
            // With forCreatePermissions set, the same module returns all eight staff of the
            // impersonated company.
            Assert.Equal(DemoStaff, Sorted(await employees.GetAllEmployees(Query(), PermissionsModule.DeviceManagement, forCreatePermissions: true), e => e.EmployeeNumber));
        }

        [Fact]
        public async Task L3_DeviceCheckInsAndEventLogs()
        {
            var checkIns = new DeviceCheckInDataService();
            var all = (await checkIns.GetAllEvents(Query())).ToList();
            // The seed holds three check-ins, and all of them come from one device.
            Assert.Equal(3, all.Count);
            Assert.Equal(new[] { "North Gate Scanner" }, all.Select(c => c.Device.assetName).Distinct());
            var device = all[0].Device;

            // today's (from 00:00:01 local) and those of the last two days
            var todays = all.Count(c => c.CheckInTimeStamp.ToLocalTime() >= DateTime.Today.AddSeconds(1));
            // Without a day count, only the check-ins from today onward are expected. With 2 days,
            // all three are returned.
            Assert.Equal(todays, (await checkIns.GetEventsForDeviceId(device.ObjectId)).Count());
            Assert.Equal(3, (await checkIns.GetEventsForDeviceId(device.ObjectId, 2)).Count());
            // Sorting on CheckInTimeStamp is expected to return the check-ins oldest first,
            // matching the ascending order built from `all`.
            var oldestFirst = new ViewQuerySelectionObject { SortField = "CheckInTimeStamp" };
            Assert.Equal(all.Select(c => c.CheckInTimeStamp).OrderBy(t => t), (await checkIns.GetAllEvents(oldestFirst)).Select(c => c.CheckInTimeStamp));

            var log = (await new EventLogsDataService().GetAllEvents(Query())).Single();
            Assert.Equal(("Device started", "North Gate Scanner"), (log.Description, log.OriginatingDevice.assetName));
        }

        [Fact]
        public async Task L4_ScheduledJobsTheirSchedulesAndTheRunningJob()
        {
            var jobs = new ServerJobsDataService();
            // Ordering by name makes all[0] the daily alerts job, which the calls below use.
            var all = (await jobs.GetAllScheduledJobs()).OrderBy(j => j.Name).ToList();
            Assert.Equal(new[] { "Daily alerts", "Weekly summary" }, all.Select(j => j.Name));
            Assert.Equal(new[] { "At 06:00 AM", "At 07:00 AM, only on Monday" }, all.Select(j => j.ScheduleDescription));
            // `alerts` holds only the ALERTS group, and `reports` adds REPORTS to it.
            var (alerts, reports) = (new List<string> { "ALERTS" }, new List<string> { "ALERTS", "REPORTS" });

            // Both jobs act on the same company, so both come back for it.
            Assert.Equal(2, (await jobs.GetAllScheduledJobsForCompany(all[0].ActionOnCompany)).Count());
            Assert.Equal(new[] { "Daily alerts" }, Sorted(await jobs.GetScheduledJobsForGroups(alerts), j => j.Name));
            // Even with REPORTS added, only the daily alerts job is expected among the enabled
            // jobs.
            Assert.Equal(new[] { "Daily alerts" }, Sorted(await jobs.GetScheduledJobsEnabledForGroups(reports), j => j.Name));
            // This is the earliest UpdatedAt in local time. The two calls below together return
            // both jobs, split by whether they are in ALERTS.
            var since = all.Min(j => j.UpdatedAt.Value).ToLocalTime();
            Assert.Equal(new[] { "Daily alerts" }, Sorted(await jobs.GetScheduledJobsUpdatedSinceTimeForGroups(since, alerts), j => j.Name));
            Assert.Equal(new[] { "Weekly summary" }, Sorted(await jobs.GetScheduledJobsUpdatedSinceTimeNotInGroups(since, alerts), j => j.Name));

            var daily = await jobs.GetScheduledJobForId(all[0].ObjectId);
            Assert.Equal(("Demo Farms", "Mia Manager", "North Farm"),
                (daily.ActionOnCompany.CompanyName, daily.SendToUsers.Single().ProfileName, daily.ActionOnBusinessUnits.Single().BUName));

            // "job-1" is the seeded id of the executing job record.
            var running = await new ServerJobsProcessingDataService().GetExecutingJobForId("job-1");
            Assert.Equal(("AlertsJob", "RUNNING"), (running.JobClass, running.RunStatus));
        }

        [Fact]
        public async Task L5_TelegramRequestsAndUsersByTelegramIdAndNumber()
        {
            // The same number serves as the request code here and as the manager's Telegram id
            // below.
            var request = (await new TelegramRequestQueueDataService().GetRequestsForCode("LOGIN", 123456789)).Single();
            Assert.Equal(123456789, request.Code);
            var users = new UserDetailsDataService();
            Assert.Equal("Mia Manager", (await users.GetUserDetailsForTelegramId(123456789)).ProfileName);
            Assert.Equal("Ada Admin", (await users.GetUserDetailsForTelegramNumber("+27000000003")).ProfileName);
        }

        [Fact]
        public async Task L6_UsersCompaniesBusinessUnitsAndPermissions()
        {
            var legacy = await SignInManager();
            var access = UserAccess.Instance;
            var demo = access.ImpersonatedCompany;
            var users = new UserDetailsDataService();
            // The list includes the disabled user; only the push list in L10 leaves that user out.
            Assert.Equal(new[] { "Ada Admin", "Dirk Disabled", "Mia Manager" }, Sorted(await users.GetAllUsers(Query()), u => u.ProfileName));
            Assert.Equal("manager", (await users.GetUserDetailsWithId(access.UserDetails.ObjectId)).ProfileLogin);
            // the seeded sign-ins of Dirk, before his profile was disabled (the manager's are pushed out by the tests' own)
            var dirk = (await users.GetAllUsers(Query())).Single(u => u.ProfileName == "Dirk Disabled");
            var history = (await users.GetLoginHistoryForUser(dirk)).ToList();
            Assert.Equal(2, history.Count(h => h.DeviceName == "Seed phone"));
            // The login history is expected newest first.
            Assert.Equal(history.OrderByDescending(h => h.LoginDateTime), history);
            // A wrong password is expected to give false rather than throw.
            Assert.True(await users.PerformUserLogin(Server.Manager, Server.ManagerPassword));
            Assert.False(await users.PerformUserLogin(Server.Manager, "wrong"));

            var companies = new ClientCompanyDataService();
            // These lists are not sorted by the test, so the order the service returns is asserted
            // as well.
            Assert.Equal(new[] { "Demo Farms", "Legacy Orchards" }, (await companies.GetAllCompanies()).Select(c => c.CompanyName));
            Assert.Equal(new[] { "Demo Farms" }, (await companies.GetAllActiveCompanies()).Select(c => c.CompanyName));

            var units = new BusinessUnitsDataService();
            Assert.Equal(new[] { "North Farm", "South Farm" }, (await units.GetAllBusinessUnitsForCompany(demo)).Select(b => b.BUName));
            // Across both allowed companies there are three units, one of them in the second
            // company.
            Assert.Equal(new[] { "Legacy Orchard", "North Farm", "South Farm" }, Sorted(await units.GetBusinessUnitsForCompanies(access.AllowedCompanies), b => b.BUName));
            Assert.Equal(2, await units.GetBusinessUnitsCount(Query())); // as many as GetAllBusinessUnits lists
            var viewer = await users.GetUserDetailsForTelegramNumber("+27000000004");
            Assert.Equal(new[] { "Legacy Orchard" }, (await units.GetAllBusinessUnits(new ViewQuerySelectionObject { OverrideWithUser = viewer })).Select(b => b.BUName));
            // Ignoring permissions adds Packhouse, which the permission-filtered count of 2 above
            // leaves out.
            var demoUnits = (await units.GetAllBusinessUnitsIgnoringPermissions(Query())).ToList();
            Assert.Equal(new[] { "North Farm", "Packhouse", "South Farm" }, Sorted(demoUnits, b => b.BUName));
            var orchard = (await units.GetAllBusinessUnitsIgnoringPermissions(Query(legacy))).Single();
            foreach (var name in new[] { "Legacy Orchard East", "Legacy Orchard" }) // renamed, then back
            {
                orchard.BUName = name;
                // Saving the old name in the loop's second pass restores the seed for the other
                // tests.
                Assert.True(await units.SaveBusinessUnit(orchard));
                Assert.Equal(name, (await units.GetAllBusinessUnitsIgnoringPermissions(Query(legacy))).Single().BUName);
            }

            var (north, packhouse) = (demoUnits.Single(b => b.BUName == "North Farm"), demoUnits.Single(b => b.BUName == "Packhouse"));
            Assert.True(access.CanCreateRecord(PermissionsModule.RatesCodes));
            Assert.False(access.CanDeleteRecord(PermissionsModule.TimeSheets, north)); // "Update" is not "Delete"
            // Notification management is expected for the impersonated company only, not for
            // `legacy`.
            Assert.Equal((true, false), (access.CanManageNotifications(demo), access.CanManageNotifications(legacy)));
            Assert.Equal((true, false), (access.IsAlertsAdminForBusinessUnit(north), access.IsAlertsAdminForBusinessUnit(packhouse)));
            Assert.Equal(2, access.AllowedBusinessUnitCountForModule(PermissionsModule.Alerts));
            // The permitted unit names come as one string joined by ", ".
            Assert.Equal("North Farm, South Farm", access.AllowedBusinessUnitNamesForModule(PermissionsModule.Alerts));
            Assert.Equal(new[] { demo.ObjectId, legacy.ObjectId }, access.AllowedCompanies.Select(c => c.ObjectId));
            Assert.True(access.ModuleStudents && access.ModuleTimeAndAttendance);

            // Logout is expected to clear both the app's flag and the Parse current user.
            access.Logout();
            Assert.Equal((false, null), (access.LoggedIn, ParseUser.CurrentUser));
        }

        [Fact]
        public async Task L7_MasterDataListsOfTheUsersCompany()
        {
            await SignInManager();
            Assert.Equal(new[] { "HOURLY", "PIECE", "SALARIED" }, Sorted(await new RateCodesDataService().GetAllRateCodes(Query()), r => r.CodeName));
            Assert.Equal(new[] { "OT 1.5" }, Sorted(await new OvertimeTypesDataService().GetAllOvertimeTypes(Query()), o => o.Name));
            Assert.Equal(new[] { "Office", "Standard" }, Sorted(await new EmployeeWorkScheduleDataService().GetAllWorkSchedules(Query()), w => w.Name));
            Assert.Equal(new[] { "General", "Submitted Timesheets", "Team Leads" }, Sorted(await new GroupsDataService().GetAllRecords(Query()), g => g.Name));
            Assert.Equal(new[] { "General Worker" }, Sorted(await new EmployeeJobTitlesDataService().GetAllJobTitles(Query()), t => t.Name));
            Assert.Equal(new[] { "Demo Period" }, Sorted(await new FinancialPeriodsDataService().GetAllFinancialPeriods(Query()), p => p.PeriodName));

            var locations = new LocationsDataService();
            // Each call returns the single seeded location, so the joined list holds its name
            // twice. The three pairs below check the same thing for activities, types and
            // categories.
            Assert.Equal(new[] { "Block 7", "Block 7" }, Sorted((await locations.GetAllOnStartUp()).Concat(await locations.GetAllLocations(Query())), l => l.Name));
            var activities = new JobActivitiesDataService();
            Assert.Equal(new[] { "Pruning", "Pruning" }, Sorted((await activities.GetAllOnStartUp()).Concat(await activities.GetAllActivities(Query())), a => a.Name));
            var types = new JobMastersTypeDataService();
            Assert.Equal(new[] { "Maintenance", "Maintenance" }, Sorted((await types.GetAllOnStartUp()).Concat(await types.GetAllTypes(Query())), t => t.Name));
            var categories = new JobMastersCategoryDataService();
            Assert.Equal(new[] { "Vineyard", "Vineyard" }, Sorted((await categories.GetAllOnStartUp()).Concat(await categories.GetAllCategories(Query())), c => c.Name));

            var template = (await new JobTemplatesDataService().GetAllJobTemplates(Query())).Single();
            // The template carries its one activity record with it.
            Assert.Equal(("Pruning template", 1), (template.Name, template.ActivitiesRecords.Count));
        }

        [Fact]
        public async Task L8_EmployeesAttendanceClockingsSummaryLeaveJobCardsAndActivities()
        {
            await SignInManager();
            var employees = new EmployeeDataService();
            Assert.Equal(DemoStaff, Sorted(await employees.GetAllEmployees(Query(), PermissionsModule.EmployeeManagement), e => e.EmployeeNumber));
            Assert.Equal(new[] { "M001" }, Sorted(await employees.GetAllManagers(Query()), e => e.EmployeeNumber));
            Assert.Equal(DemoStaff, Sorted(await employees.GetAllRecordsForCurrentManager(Query()), e => e.EmployeeNumber));
            // Seven of the eight staff are active, and only those are counted.
            Assert.Equal(7, await employees.GetRecordsCountForAttendanceDashboard(Query())); // the active ones
            Assert.Equal(DemoStaff, Sorted(await employees.GetAllEmployeesForJobCard(Query()), e => e.EmployeeNumber));

            // E001 is in General and Team Leads: his two days
            var attendance = new AttendanceRecordsDataService();
            var grouped = (await attendance.GetAllRecordsForGroups(Query())).ToList();
            Assert.Equal(new[] { "E001", "E001" }, Sorted(grouped, a => a.Employee.EmployeeNumber));
            var sipho = await employees.GetEmployeeDetailsForId(grouped[0].Employee.ObjectId);
            Assert.Equal(("North Farm", "HOURLY", "Standard"), (sipho.BusinessUnit.BUName, sipho.RatesCode.CodeName, sipho.WorkSchedule.Name));
            var leaveDays = (await attendance.GetAllLeaveRecords(Query())).ToList();
            Assert.Contains(leaveDays, a => a.Employee.EmployeeNumber == "E003" && a.LeaveType == "SICK");
            Assert.Contains(leaveDays, a => a.Employee.EmployeeNumber == "E007" && a.LeaveType == "ANNUAL");
            // E002's attendance record is the only one without a start time.
            Assert.Equal("E002", (await attendance.GetAttendanceRecordsWithNoStartTime()).Single().Employee.EmployeeNumber);

            // today's shift of E001 and its first clocking
            var shift = grouped.Single(a => a.ClockingRecords.Count == 2);
            var clockOn = shift.ClockingRecords.OrderBy(c => c.ScannedDateTime).First();
            var clockings = new ClockingRecordsDataService();
            // Only E001, E004 and E005 have clockings visible to the current manager.
            Assert.Equal(new[] { "E001", "E004", "E005" }, (await clockings.GetAllRecordsForCurrentManager(Query())).Select(c => c.ScannedId).Distinct().OrderBy(n => n));
            // The attendance and clocking services are both expected to map the clocking back to
            // the same shift.
            Assert.Equal(shift.ObjectId, (await attendance.GetAttendanceRecordsForClocking(clockOn.ObjectId)).Single().ObjectId);
            Assert.Equal(shift.ObjectId, (await clockings.GetAttendanceRecordsForClocking(clockOn.ObjectId)).Single().ObjectId);
            var history = (await clockings.GetRecordHistoryForId(clockOn.ObjectId)).Single();
            Assert.Equal((clockOn.ObjectId, "Sipho"), (history.ClockingRecord.ObjectId, history.Employee.FirstName));

            var summary = await new AttendanceSummaryDataService().GetAllRecords(Query());
            Assert.Equal(new[] { "E001", "E002", "E003", "E004", "E007" }, Sorted(summary, s => s.Employee.EmployeeNumber));
            // DaysTotal is expected to equal the number of attendance records for each employee.
            Assert.All(summary, s => Assert.Equal(s.DaysTotal, s.AttendanceRecords.Count));
            Assert.Equal(1, summary.Single(s => s.Employee.EmployeeNumber == "E003").DaysSick);
            Assert.Equal(1, summary.Single(s => s.Employee.EmployeeNumber == "E007").DaysLeave);
            // the weekdays worked go by the local day: in Los Angeles Sipho's shift of 07:58 UTC began the evening before
            LibraryModelTests.InTimeZone("America/Los_Angeles", () =>
            {
                // The lambda is not async, so the call blocks on its result.
                var sipho = new AttendanceSummaryDataService().GetAllRecords(Query()).GetAwaiter().GetResult().Single(s => s.Employee.EmployeeNumber == "E001");
                // Leave records are left out, and each remaining start time is turned into a
                // weekday in the current local time zone.
                var days = sipho.AttendanceRecords.Where(a => a.AttendanceType != "LEAVE").Select(a => a.StartDateTime.ToLocalTime().DayOfWeek).ToList();
                // Enum.GetValues<DayOfWeek> runs Sunday to Saturday, which is the order of the
                // seven counters in the array.
                Assert.Equal(Enum.GetValues<DayOfWeek>().Select(d => (double)days.Count(x => x == d)),
                    new[] { sipho.SundaysWorked, sipho.MondaysWorked, sipho.TuesdaysWorked, sipho.WednesdaysWorked, sipho.ThursdaysWorked, sipho.FridaysWorked, sipho.SaturdaysWorked });
            });

            var leave = new EmployeeLeaveDataService();
            Assert.Contains(await leave.GetAllRecords(Query()), l => l.Employee.EmployeeNumber == "E002" && l.Status == "PENDING");
            var processed = (await leave.GetAllProcessedRecords(Query())).ToList();
            Assert.Contains(processed, l => l.Employee.EmployeeNumber == "E007");
            // Every processed record is expected to have the status PROCESSED.
            Assert.All(processed, l => Assert.Equal("PROCESSED", l.Status));

            // The card found in the list is loaded again by id, and that record's
            // EmployeeActivitiesRecords holds its two activities.
            var card = await new JobCardsDataService().GetJobCardWithId((await new JobCardsDataService().GetAllJobCards(Query())).Single().ObjectId);
            Assert.Equal(("Prune Block 7", 2), (card.JobName, card.EmployeeActivitiesRecords.Count));
            var activity = await new EmployeeActivitiesDataService().GetEmployeeActivityForId(card.EmployeeActivitiesRecords[0].ObjectId);
            Assert.Equal("Pruning", activity.JobActivity.Name);
        }

        [Fact]
        public async Task L9_AlertAdministrationAndEscalations()
        {
            var legacy = await SignInManager();
            var alerts = new AlertsDataService();
            // Ticket numbers are sorted so the lists can be compared with the literal arrays.
            var numbers = new Func<IEnumerable<TicketObject>, int[]>(list => list.Select(t => t.TicketNumber).OrderBy(n => n).ToArray());

            var active = (await alerts.GetAllActiveAlerts(Query())).ToList();
            Assert.Equal(new[] { 1001, 1002, 1003, 1011, 1012, 1013 }, numbers(active)); // 1004 resolved, 1005 in Packhouse
            Assert.Empty(await alerts.GetAllActiveAlerts(Query(legacy)));
            // Only with includeSupport does the second company show ticket 1006.
            var support = (await alerts.GetAllActiveAlerts(Query(legacy), includeSupport: true)).ToList();
            Assert.Equal(new[] { 1006 }, numbers(support));
            Assert.Empty(alerts.FilteredRecordsForPermissions(support, UserAccess.Instance.UserDetails)); // not of the current company

            var statuses = new List<string> { "OPEN", "RESOLVED" };
            // OPEN and RESOLVED with the issue INCOMPLETE SHIFT give 1001 and the resolved 1004.
            Assert.Equal(new[] { 1001, 1004 }, numbers(await alerts.GetAlertsForSelection(Query(), statuses, new List<string> { "INCOMPLETE SHIFT" })));
            // With null statuses and issues, every permitted ticket is expected, resolved ones
            // included, but 1005 in Packhouse is not.
            var permitted = await alerts.GetAlertsForSelectionForPermissions(Query(), null, null);
            Assert.Equal(new[] { 1001, 1002, 1003, 1004, 1011, 1012, 1013 }, numbers(permitted));
            Assert.Equal(1001, permitted.Single(t => t.FlaggedEscalation).TicketNumber); // open for 5 days, escalation age 3
            // The age passed here is 3, which ticket 1001 exceeds.
            Assert.Equal(new[] { 1001 }, numbers(await alerts.GetAllActiveEscalations(Query(), 3)));

            // Ticket 1001 is linked to an attendance shift, which is why the lookup below passes
            // "ATTENDANCE".
            var shift = active.Single(t => t.TicketNumber == 1001).LinkedRecordId;
            var found = await alerts.FindAlertForRecord("ATTENDANCE", "INCOMPLETE SHIFT", shift);
            Assert.Equal(("INCOMPLETE SHIFT", shift), (found.IssueName, found.LinkedRecordId));
            // Tickets 1001 and 1004 are both linked to that record.
            Assert.Equal(new[] { 1001, 1004 }, numbers(await alerts.GetAlertsForRecordId(shift)));
        }

        [Fact]
        public async Task L10_UsersWithPushClients()
        {
            await SignInManager();
            var users = (await new UserDetailsDataService().GetAllUsersForPush(Query())).ToList();
            Assert.Contains("seed-device", users.Single(u => u.ProfileName == "Mia Manager").PushClients.Select(p => p.DeviceId));
            // The disabled user is left out of the push list, although GetAllUsers in L6 lists
            // that user.
            Assert.DoesNotContain(users, u => u.ProfileName == "Dirk Disabled");
        }

        [Fact]
        public async Task L11_AnUnpermittedUnitOrNoCompanyGivesEmptyResults()
        {
            await SignInManager();
            var packhouse = (await new BusinessUnitsDataService().GetAllBusinessUnitsIgnoringPermissions(Query())).Single(b => b.BUName == "Packhouse");
            // The manager has no permission on Packhouse, so filtering on that unit alone is
            // expected to empty every list below.
            var unpermitted = new ViewQuerySelectionObject { FilterByBusinessUnits = new ObservableCollection<BusinessUnitObject> { packhouse } };
            var attendance = new AttendanceRecordsDataService();
            Assert.Empty(await attendance.GetAllRecords(unpermitted));
            Assert.Empty(await attendance.GetAllRecordsForGroups(unpermitted));
            Assert.Empty(await attendance.GetAllLeaveRecords(unpermitted));
            Assert.Empty(await new ClockingRecordsDataService().GetAllRecords(unpermitted));
            Assert.Empty(await new ClockingRecordsDataService().GetAllRecordsForCurrentManager(unpermitted));
            Assert.Empty(await new EmployeeActivitiesDataService().GetAllEmployeeActivities(unpermitted));
            Assert.Empty(await new JobCardsDataService().GetAllJobCards(unpermitted));
            Assert.Empty(await new EmployeeLeaveDataService().GetAllRecords(unpermitted));
            Assert.Empty(await new EmployeeMonthlyAttendanceDataService().GetAllRecords(unpermitted));
            Assert.Empty(await new EmployeeDataService().GetAllEmployees(unpermitted, PermissionsModule.EmployeeManagement));
            Assert.Empty(await new DeviceRecordsDataService().GetAllDevices(unpermitted));

            var activityId = (await new EmployeeActivitiesDataService().GetAllEmployeeActivities(Query())).First().ObjectId;
            // Only the signed-in user's details are changed, and every company-bound call after
            // this is expected to give nothing.
            var user = UserAccess.Instance.UserDetails; // a user of no company
            (user.ImpersonatedCompany, user.BaseClientCompany) = (null, null);
            // The activity id was read while the company was still set. Without a company, the
            // lookup by id is expected to give null.
            Assert.Null(await new EmployeeActivitiesDataService().GetEmployeeActivityForId(activityId));
            Assert.Empty(await new OvertimeTypesDataService().GetAllOvertimeTypes(Query()));
            Assert.Empty(await new RateCodesDataService().GetAllRateCodes(Query()));
            Assert.Empty(await new StudentDataService().GetAllStudents(Query()));
            Assert.Empty(await new StudentDataService().GetAllActiveRecordsWithoutBiometrics(Query()));
            Assert.Empty(await new StudentClockingRecordsDataService().GetAllRecords(Query()));
            Assert.Empty(await new JobActivitiesDataService().GetAllActivities(Query()));
            Assert.Empty(await new JobTemplatesDataService().GetAllJobTemplates(Query()));
            Assert.Empty(await new UserDetailsDataService().GetAllUsers(Query()));
            Assert.Empty(await new JobMastersCategoryDataService().GetAllCategories(Query()));
            Assert.Empty(await new LocationsDataService().GetAllLocations(Query()));
            Assert.Empty(await new EmployeeJobTitlesDataService().GetAllJobTitles(Query()));
            Assert.Empty(await new JobMastersTypeDataService().GetAllTypes(Query()));
        }

        [Fact]
        public async Task L12_ActivitiesWorkedInAPermittedUnitKeepTheWindowFiltersAndCompany()
        {
            var legacy = await SignInManager();
            var activities = new EmployeeActivitiesDataService();
            // E008 of the Packhouse worked in North Farm yesterday
            Assert.Equal(new[] { "E001", "E002", "E008" }, Sorted(await activities.GetAllEmployeeActivities(new ViewQuerySelectionObject { FilterDays = 1 }, true), a => a.Employee.EmployeeNumber));
            var manual = new ViewQuerySelectionObject { Filters = new[] { new ViewQueryFilterFields { FieldName = "CaptureMethod", FieldValue = "MANUAL" } } };
            // The CaptureMethod filter still applies, so only E002's manual activity remains.
            Assert.Equal(new[] { "E002" }, Sorted(await activities.GetAllEmployeeActivities(manual, true), a => a.Employee.EmployeeNumber));
            // The company filter still applies, and the second company has no such activities.
            Assert.Empty(await activities.GetAllEmployeeActivities(Query(legacy), true));
        }
    }
}
