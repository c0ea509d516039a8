/*
 * Finds the processing record whose JobIdExecuting equals the given job id. It returns the first
 * match, or null if no record matches.
 */
using System;
using System.Threading.Tasks;

using Parse;
using welleDex.Shared.Model;
using welleDex.Shared.Interfaces;

namespace welleDex.Shared.DataService
{
    public class ServerJobsProcessingDataService : IServerJobsProcessingDataService
    {
        public async Task<ServerJobProcessingObject> GetExecutingJobForId(string jobId)
        {
            ParseQuery<ServerJobProcessingObject> query = new ParseQuery<ServerJobProcessingObject>();
            // No sort order is set, so if several records match, which one is returned is not
            // fixed.
            return await query.WhereEqualTo("JobIdExecuting", jobId).FirstOrDefaultAsync();
        }
    }
}
