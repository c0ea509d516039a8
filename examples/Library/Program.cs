// A short example of welleDex.Shared as the product's other programs call it, against the seeded server
// (bash server/start.sh): sign in as the seeded manager, then print the students, the scheduled server jobs and the
// history of the manager's clocking records.
using System;
using Parse;
using welleDex.Shared.Common;
using welleDex.Shared.DataService;
using welleDex.Shared.Model;

ParseClient.Initialize(Environment.GetEnvironmentVariable("PARSE_APP_ID") ?? "OBREREN",
    Environment.GetEnvironmentVariable("PARSE_SERVER_URL") ?? "http://localhost:61337/parse");

if (!await UserAccess.Instance.PerformLoginAsync("manager", "manager123")
    || !await UserAccess.Instance.CheckUserValid(ParseUser.CurrentUser.ObjectId))
{
    Console.WriteLine("Sign-in failed");
    return 1;
}
var query = new ViewQuerySelectionObject();

Console.WriteLine("Students:");
foreach (var student in await new StudentDataService().GetAllStudents(query))
    Console.WriteLine($"  {student.StudentNumberWithFullName}, class {student.StudentClass}");

Console.WriteLine("Scheduled server jobs:");
foreach (var job in await new ServerJobsDataService().GetAllScheduledJobs())
    Console.WriteLine($"  {job.Name}: {job.ScheduleDescription}");

Console.WriteLine("Clocking record history:");
var clockings = new ClockingRecordsDataService();
foreach (var clocking in await clockings.GetAllRecordsForCurrentManager(query))
    foreach (var change in await clockings.GetRecordHistoryForId(clocking.ObjectId))
        Console.WriteLine($"  {clocking.EmployeeNumberWithFullName} {clocking.ScannedMode} {clocking.ScannedDateTimeString}:"
            + $" was at {change.BusinessUnit?.BUName}, changed by {change.ModifiedByUserDetails?.ProfileName}");
return 0;
