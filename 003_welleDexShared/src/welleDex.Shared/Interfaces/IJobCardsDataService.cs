/*
 * Declares an asynchronous list query over JobCardsObject records and a single-record lookup by a
 * string job card id.
 */
using welleDex.Shared.DataService;
using welleDex.Shared.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace welleDex.Shared.Interfaces
{
    public interface IJobCardsDataService
    {
        Task<IEnumerable<JobCardsObject>> GetAllJobCards(ViewQuerySelectionObject config);
        Task<JobCardsObject> GetJobCardWithId(string jobCardId);
    }
}
