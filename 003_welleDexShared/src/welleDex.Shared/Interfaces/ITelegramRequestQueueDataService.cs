/*
 * Declares one asynchronous query returning TelegramRequestQueueObject records that match a
 * request string and a long code.
 */
using welleDex.Shared.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace welleDex.Shared.Interfaces
{
    public interface ITelegramRequestQueueDataService
    {
        Task<IEnumerable<TelegramRequestQueueObject>> GetRequestsForCode(string request, long code);
    }
}
