/*
 * Declares one asynchronous query returning RateCodesObject records for a
 * ViewQuerySelectionObject.
 */
using welleDex.Shared.DataService;
using welleDex.Shared.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace welleDex.Shared.Interfaces
{
    public interface IRateCodesDataService
    {
        Task<IEnumerable<RateCodesObject>> GetAllRateCodes(ViewQuerySelectionObject config);
    }
}
