/*
 * Builds and runs the Parse query for event log entries, including the originating user and device
 * of each entry. No company or business-unit scope is applied, and the build never returns null.
 * Filters support an integer match, an exact string match and a case-insensitive partial match.
 * Date options act either on createdAt, for the current month, today and the last N days, or on
 * LogTimeStamp, for explicit start and end dates. GetAllEvents sorts the result by LogTimeStamp,
 * newest first, before running it.
 */
using welleDex.Shared.Interfaces;
using welleDex.Shared.Model;
using Parse;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace welleDex.Shared.DataService
{
    public class EventLogsDataService : IEventLogsDataService
    {
        private ParseQuery<EventLogObject> InitQueryForSelection(ViewQuerySelectionObject config)
        {
            var query = new ParseQuery<EventLogObject>();
            // The limit is set again below from FetchLimit, and that later call decides the value
            // used.
            query = query.Limit(3000); // At execution this will be condensed.
            query = query.Include("OriginatingUser");
            query = query.Include("OriginatingDevice");

            if (config.SortField != "")
            {
                if (config.SortDescending)
                    query = query.OrderByDescending(config.SortField);
                else
                    query = query.OrderBy(config.SortField);
            }

            // A FetchLimit of zero or less falls back to 3000 entries.
            if (config.FetchLimit > 0)
                query = query.Limit(config.FetchLimit);
            else
                query = query.Limit(3000);
            
            if (config.Filters != null)
            {
                // Only one test applies per filter, checked in order: a positive FieldValueInt32
                // wins, then a non-null FieldValue, then a non-null FieldValuePartial. A filter
                // with none of these set adds nothing.
                for (int i = 0; i < config.Filters.Length; i++)
                {
                    // Based on sorting, perform direct queries
                    if (config.Filters[i].FieldValueInt32 > 0)
                    {
                        query = query.WhereEqualTo(config.Filters[i].FieldName, config.Filters[i].FieldValueInt32);
                    }
                    else if (config.Filters[i].FieldValue != null)
                    {
                        query = query.WhereEqualTo(config.Filters[i].FieldName, config.Filters[i].FieldValue);
                    }
                    else if (config.Filters[i].FieldValuePartial != null)
                    {
                        // FieldValuePartial is sent as a regular expression with the "i" option,
                        // so the match ignores case and regex metacharacters in the value take
                        // effect.
                        query = query.WhereMatches(config.Filters[i].FieldName, config.Filters[i].FieldValuePartial, "i");   // Contains
                    }
                }
            }

            if (config.FilterCurrentMonth)
            {
                // Get current month
                DateTime currentDate = DateTime.Now;
                // The lower bound is 00:00:01 on the 1st of the current month, tested against
                // createdAt.
                DateTime newDate = new DateTime(currentDate.Year, currentDate.Month, 1, 0, 0, 1);
                query = query.WhereGreaterThanOrEqualTo("createdAt", newDate);
            }

            if (config.FilterToday)
            {
                DateTime currentDate = DateTime.Now;
                // The lower bound is 00:00:01 today, tested against createdAt.
                DateTime newDate = new DateTime(currentDate.Year, currentDate.Month, currentDate.Day, 0, 0, 1);
                query = query.WhereGreaterThanOrEqualTo("createdAt", newDate);
            }

            if (config.FilterDays > 0)
            {
                // Get current days
                DateTime currentDate = DateTime.Now;
                // The window keeps the current time of day. For example, FilterDays = 2 at 15:00
                // matches entries created from 15:00 two days earlier onward.
                DateTime newDate = currentDate.AddDays(-config.FilterDays);
                query = query.WhereGreaterThanOrEqualTo("createdAt", newDate);
            }

            if (config.FilterStartDate != null)
            {
                DateTime startDate = (DateTime)config.FilterStartDate;
                // Start and end dates test LogTimeStamp, not createdAt; the start is set to local
                // midnight.
                startDate = new DateTime(startDate.Year, startDate.Month, startDate.Day, 0, 0, 0, DateTimeKind.Local);
                query = query.WhereGreaterThanOrEqualTo("LogTimeStamp", startDate);
            }

            if (config.FilterEndDate != null)
            {
                DateTime endDate = (DateTime)config.FilterEndDate;
                // The end is set to 23:59:59.999 local time, so the whole end day is included.
                endDate = new DateTime(endDate.Year, endDate.Month, endDate.Day, 23, 59, 59, 999, DateTimeKind.Local);
                query = query.WhereLessThanOrEqualTo("LogTimeStamp", endDate);
            }

            return query;
        }

        public async Task<IEnumerable<EventLogObject>> GetAllEvents(ViewQuerySelectionObject config)
        {
            // No null check is needed because the build always returns a query. The LogTimeStamp
            // descending order is applied on top of the built query.
            return await this.InitQueryForSelection(config).OrderByDescending("LogTimeStamp").FindAsync();
        }
    }
}
