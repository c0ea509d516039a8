/*
 * Builds and runs a query for public holiday records, with no company scope. The config supplies
 * the sort order, a row cap and equality filters, and it can also set an inclusive date range on
 * HolidayDate that covers whole days at both ends.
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
    public class PublicHolidaysDataService : IPublicHolidaysDataService
    {
        /// <summary>
        /// This builder never returns null, and it never adds a company filter.
        /// </summary>
        private ParseQuery<PublicHolidayObject> InitQueryForSelection(ViewQuerySelectionObject config)
        {
            ParseQuery<PublicHolidayObject> query = new ParseQuery<PublicHolidayObject>();

            if (config.SortField != "")
            {
                query = config.SortDescending ? query.OrderByDescending(config.SortField) : query.OrderBy(config.SortField);
            }
            else
            {
                // When no sort field is given, results are ordered by PeriodName.
                query = query.OrderBy("PeriodName");
            }

            if (config.FetchLimit > 0)
            {
                query = query.Limit(config.FetchLimit);
            }
            else
            {
                // A FetchLimit of zero or less falls back to a cap of 10000 rows.
                query = query.Limit(10000);
            }

            if (config.Filters != null)
            {
                foreach (ViewQueryFilterFields c in config.Filters)
                {
                    // "true" and "false", in any letter case, become booleans, and other values
                    // are matched as strings.
                    if (c.FieldValue.ToLower() == "false")
                    {
                        query = query.WhereEqualTo(c.FieldName, false);
                    }
                    else if (c.FieldValue.ToLower() == "true")
                    {
                        query = query.WhereEqualTo(c.FieldName, true);
                    }
                    else
                    {
                        query = query.WhereEqualTo(c.FieldName, c.FieldValue);
                    }
                }
            }

            if (config.FilterStartDate.HasValue)
            {
                DateTime sd = config.FilterStartDate.Value;
                // The start date is moved back to midnight, so 14:30 on a given day becomes
                // 00:00:00 on that day.
                DateTime sde = new DateTime(sd.Year, sd.Month, sd.Day, 0, 0, 0);
                query = query.WhereGreaterThanOrEqualTo("HolidayDate", sde);
            }

            if (config.FilterEndDate.HasValue)
            {
                DateTime sd = config.FilterEndDate.Value;
                // The end date is moved forward to 23:59:59 so the whole end day is included, but
                // a time such as 23:59:59.5 is still later than this bound.
                DateTime sde = new DateTime(sd.Year, sd.Month, sd.Day, 23, 59, 59);
                query = query.WhereLessThanOrEqualTo("HolidayDate", sde);
            }

            return query;
        }

        public async Task<IEnumerable<PublicHolidayObject>> GetAllPublicHolidays(ViewQuerySelectionObject config)
        {
            // There is no null check here because the builder always returns a query.
            return await InitQueryForSelection(config).FindAsync();
        }
    }
}
