/*
 * Reads scheduled server job records for several kinds of selection. The methods can return all
 * jobs, jobs for one company, jobs in or outside given groups, only enabled jobs, jobs changed
 * since a given time, or a single job found by id. Every list query is capped at 1000 rows. The
 * queries for all jobs, a company's jobs and a single job also pull in the linked user, company,
 * business units, recipients and the company's license counts. The group and time queries return
 * the job records without those linked objects.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Parse;
using welleDex.Shared.Common;
using welleDex.Shared.Model;
using welleDex.Shared.Interfaces;

namespace welleDex.Shared.DataService
{
    public class ServerJobsDataService : IServerJobsDataService
    {
        public async Task<IEnumerable<ServerJobObject>> GetAllScheduledJobs()
        {
            ParseQuery<ServerJobObject> query = new ParseQuery<ServerJobObject>();
            // No more than 1000 jobs come back, and any beyond that are left out of the result.
            query = query.Limit(1000);
            query = query.Include("ActionOnUser");
            query = query.Include("ActionOnCompany");
            query = query.Include("ActionOnBusinessUnits");
            query = query.Include("SendToUsers");
            // The dotted path also fetches LicenseCounts inside the company object that was
            // already included.
            query = query.Include("ActionOnCompany.LicenseCounts");

            return await query.FindAsync();
        }

        public async Task<IEnumerable<ServerJobObject>> GetAllScheduledJobsForCompany(ClientCompanyObject company)
        {
            ParseQuery<ServerJobObject> query = new ParseQuery<ServerJobObject>();
            query = query.Limit(1000);
            query = query.Include("ActionOnUser");
            query = query.Include("ActionOnCompany");
            query = query.Include("ActionOnBusinessUnits");
            query = query.Include("SendToUsers");
            query = query.Include("ActionOnCompany.LicenseCounts");
            // Only jobs whose ActionOnCompany points to the given company are returned.
            query = query.WhereEqualTo("ActionOnCompany", company);

            return await query.FindAsync();
        }

        public async Task<IEnumerable<ServerJobObject>> GetScheduledJobsForGroups(List<string> filterGroups)
        {
            ParseQuery<ServerJobObject> query = new ParseQuery<ServerJobObject>();
            query = query.Limit(1000);
            // A null or empty group list adds no group filter, so all jobs up to the cap come
            // back.
            if (filterGroups != null && filterGroups.Count > 0)
            {
                query = query.WhereContainedIn("JobGroup", filterGroups);
            }

            return await query.FindAsync();
        }

        public async Task<IEnumerable<ServerJobObject>> GetScheduledJobsEnabledForGroups(List<string> filterGroups)
        {
            ParseQuery<ServerJobObject> query = new ParseQuery<ServerJobObject>();
            query = query.Limit(1000);
            if (filterGroups != null && filterGroups.Count > 0)
            {
                query = query.WhereContainedIn("JobGroup", filterGroups);
            }
            // Only jobs with the enabled flag set are returned, combined with any group filter.
            query = query.WhereEqualTo("JobEnabled", true);

            return await query.FindAsync();
        }

        public async Task<IEnumerable<ServerJobObject>> GetScheduledJobsUpdatedSinceTimeForGroups(DateTime lastUpDateTime, List<string> filterGroups)
        {
            ParseQuery<ServerJobObject> query = new ParseQuery<ServerJobObject>();
            query = query.Limit(1000);
            // The time is rebuilt with Kind set to Local, ignoring the Kind the caller passed, and
            // sub-millisecond ticks are dropped. It is then converted to UTC for comparison with
            // updatedAt. For example, on a machine at UTC+2, 10:00 becomes 08:00 UTC.
            DateTime sd = new DateTime(lastUpDateTime.Year, lastUpDateTime.Month, lastUpDateTime.Day, lastUpDateTime.Hour, lastUpDateTime.Minute, lastUpDateTime.Second, lastUpDateTime.Millisecond, DateTimeKind.Local);
            query = query.WhereGreaterThanOrEqualTo("updatedAt", sd.ToUniversalTime());

            if (filterGroups != null && filterGroups.Count > 0)
            {
                query = query.WhereContainedIn("JobGroup", filterGroups);
            }

            return await query.FindAsync();
        }

        public async Task<IEnumerable<ServerJobObject>> GetScheduledJobsUpdatedSinceTimeNotInGroups(DateTime lastUpDateTime, List<string> filterGroups)
        {
            ParseQuery<ServerJobObject> query = new ParseQuery<ServerJobObject>();
            query = query.Limit(1000);
            DateTime sd = new DateTime(lastUpDateTime.Year, lastUpDateTime.Month, lastUpDateTime.Day, lastUpDateTime.Hour, lastUpDateTime.Minute, lastUpDateTime.Second, lastUpDateTime.Millisecond, DateTimeKind.Local);
            query = query.WhereGreaterThanOrEqualTo("updatedAt", sd.ToUniversalTime());

            if (filterGroups != null && filterGroups.Count > 0)
            {
                // This is the opposite of the method above: jobs in the listed groups are
                // excluded. An empty list excludes nothing, so every job updated since the given
                // time is returned.
                query = query.WhereNotContainedIn("JobGroup", filterGroups);
            }

            return await query.FindAsync();
        }

        public async Task<ServerJobObject> GetScheduledJobForId(string jobId)
        {
            ParseQuery<ServerJobObject> query = new ParseQuery<ServerJobObject>();
            query = query.Limit(1000);
            query = query.Include("ActionOnUser");
            query = query.Include("ActionOnCompany");
            query = query.Include("ActionOnBusinessUnits");
            query = query.Include("SendToUsers");
            query = query.Include("ActionOnCompany.LicenseCounts");

            // Fetches the single job whose objectId matches, with the linked objects included.
            return await query.GetAsync(jobId);
        }
    }
}
