/*
 * Declares one asynchronous lookup of a ServerJobProcessingObject by a string job id.
 */
using welleDex.Shared.Model;
using System.Threading.Tasks;

namespace welleDex.Shared.Interfaces
{
    public interface IServerJobsProcessingDataService
    {
        Task<ServerJobProcessingObject> GetExecutingJobForId(string jobId);
    }
}
