/*
 * Finds queued requests that match both a request string and a numeric code, newest first, up to
 * 1000 rows.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Parse;
using welleDex.Shared.Model;
using welleDex.Shared.Interfaces;

namespace welleDex.Shared.DataService
{
    public class TelegramRequestQueueDataService : ITelegramRequestQueueDataService
    {
        public async Task<IEnumerable<TelegramRequestQueueObject>> GetRequestsForCode(string request, long code)
        {
            ParseQuery<TelegramRequestQueueObject> query = new ParseQuery<TelegramRequestQueueObject>();
            query = query.Limit(1000);

            query = query.WhereEqualTo("Request", request);
            query = query.WhereEqualTo("Code", code);
            // Sorting by createdAt in descending order puts the most recent request first in the
            // result.
            query = query.OrderByDescending("createdAt");

            return await query.FindAsync();
        }
    }
}
