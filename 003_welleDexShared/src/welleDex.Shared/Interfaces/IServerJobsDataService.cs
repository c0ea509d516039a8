/*
 * Declares asynchronous reads of ServerJobObject records: all jobs, jobs for one
 * ClientCompanyObject, jobs for a list of group strings, and a single job by string id. The two
 * time-based queries take a DateTime and a group list, one named for groups included and the other
 * for groups excluded.
 */
using welleDex.Shared.Model;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace welleDex.Shared.Interfaces
{
    public interface IServerJobsDataService
    {
        Task<IEnumerable<ServerJobObject>> GetAllScheduledJobs();
        Task<IEnumerable<ServerJobObject>> GetAllScheduledJobsForCompany(ClientCompanyObject company);
        Task<IEnumerable<ServerJobObject>> GetScheduledJobsForGroups(List<string> filterGroups);
        Task<IEnumerable<ServerJobObject>> GetScheduledJobsEnabledForGroups(List<string> filterGroups);
        Task<IEnumerable<ServerJobObject>> GetScheduledJobsUpdatedSinceTimeForGroups(DateTime lastUpDateTime, List<string> filterGroups);
        Task<IEnumerable<ServerJobObject>> GetScheduledJobsUpdatedSinceTimeNotInGroups(DateTime lastUpDateTime, List<string> filterGroups);
        Task<ServerJobObject> GetScheduledJobForId(string jobId);
    }
}
