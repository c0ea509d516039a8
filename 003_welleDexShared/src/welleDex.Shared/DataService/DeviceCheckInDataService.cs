/*
 * Builds and runs Parse queries over device check-in events. InitQueryForSelection applies the row
 * limit, the sort, the per-field filters and the date bounds on CheckInTimeStamp. GetAllEvents
 * runs that query for a caller's selection and sorts newest first by createdAt when no sort field
 * is given. GetEventsForDeviceId builds its own selection, covering today or the last N days, for
 * a single device.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using welleDex.Shared.Interfaces;
using welleDex.Shared.Model;
using Parse;

namespace welleDex.Shared.DataService
{
    public class DeviceCheckInDataService : IDeviceCheckInDataService
    {
        private ParseQuery<DeviceCheckInObject> InitQueryForSelection(ViewQuerySelectionObject config)
        {
            var query = new ParseQuery<DeviceCheckInObject>();

			// This limit is replaced by the FetchLimit branch below, which always sets a limit of
			// its own.
			query = query.Limit(3000);
            query = query.Include("Device");

            if (config.SortField != "")
            {
                if (config.SortDescending)
                {
                    query = query.OrderByDescending(config.SortField);
                }
                else
                {
                    query = query.OrderBy(config.SortField);
                }
            }

            if (config.FetchLimit > 0)
            {
                query = query.Limit(config.FetchLimit);
            }
			else
			{
				query = query.Limit(3000);
			}

			// Each filter uses the first value kind that is set, in this order: FieldValueInt32
			// when above zero, FieldValue, FieldValueObject, then FieldValuePartial. The last one
			// is a case-insensitive regex match, given by the "i" option. Because of this order,
			// an integer filter of 0 falls through to the other kinds.
			if (config.Filters != null)
            {

                for (int i = 0; i < config.Filters.Length; i++)
                {
                    if (config.Filters[i].FieldValueInt32 > 0)
                    {
                        query = query.WhereEqualTo(config.Filters[i].FieldName, config.Filters[i].FieldValueInt32);
                    }
                    else if (config.Filters[i].FieldValue != null)
                    {
                        query = query.WhereEqualTo(config.Filters[i].FieldName, config.Filters[i].FieldValue);
                    }
                    else if (config.Filters[i].FieldValueObject != null)
                    {
                        query = query.WhereEqualTo(config.Filters[i].FieldName, config.Filters[i].FieldValueObject);
                    }
                    else if (config.Filters[i].FieldValuePartial != null)
                    {
                        query = query.WhereMatches(config.Filters[i].FieldName, config.Filters[i].FieldValuePartial, "i");
                    }
                }
                
            }

            // The current-month and today filters set only a start bound of 00:00:01, with no end
            // bound.
            if (config.FilterCurrentMonth)
            {
                DateTime currentDay = DateTime.Now;
                DateTime firstDayOfMonth = new DateTime(currentDay.Year, currentDay.Month, 1, 0, 0, 1);

                query = query.WhereGreaterThanOrEqualTo("CheckInTimeStamp", firstDayOfMonth);
            }

            if (config.FilterToday)
            {
                DateTime currentDay = DateTime.Now;
                DateTime firstDayOfToday = new DateTime(currentDay.Year, currentDay.Month, currentDay.Day, 0, 0, 1);

                query = query.WhereGreaterThanOrEqualTo("CheckInTimeStamp", firstDayOfToday);
            }

            if (config.FilterDays > 0)
            {
                DateTime currentDay = DateTime.Now;
                // The window goes back exactly FilterDays × 24 hours from now, not to midnight.
                // For example, FilterDays = 3 at 14:00 on the 10th starts at 14:00 on the 7th.
                DateTime firstDayOfToday = currentDay.AddDays(-config.FilterDays);

                query = query.WhereGreaterThanOrEqualTo("CheckInTimeStamp", firstDayOfToday);
            }

            if (config.FilterStartDate != null)
            {
                DateTime firstDay = config.FilterStartDate.Value;
                DateTime firstDayOfToday = new DateTime(firstDay.Year, firstDay.Month, firstDay.Day, 0, 0, 0, DateTimeKind.Local);

                query = query.WhereGreaterThanOrEqualTo("CheckInTimeStamp", firstDayOfToday);
            }

            if (config.FilterEndDate != null)
            {
                DateTime finalDay = config.FilterEndDate.Value;
                // The end date is moved forward to the last millisecond of its day, 23:59:59.999.
                DateTime lastDayOfToday = new DateTime(finalDay.Year, finalDay.Month, finalDay.Day, 23, 59, 59, 999, DateTimeKind.Local);

                query = query.WhereLessThanOrEqualTo("CheckInTimeStamp", lastDayOfToday);
            }

            return query;
        }

        public async Task<IEnumerable<DeviceCheckInObject>> GetAllEvents(ViewQuerySelectionObject config)
        {
            var query = InitQueryForSelection(config);
            // When no sort field is set, the newest events by createdAt come first.
            return await (config.SortField != "" ? query : query.OrderByDescending("createdAt")).FindAsync();
        }

        public async Task<IEnumerable<DeviceCheckInObject>> GetEventsForDeviceId(string deviceId, int days = 0)
        {
            var viewParams = new ViewQuerySelectionObject();

            // A positive days value selects events from that many 24-hour periods back. Any other
            // value selects events from 00:00:01 today. The query is then limited to the one
            // DeviceDetails pointer and ordered newest first by CheckInTimeStamp.
            if (days > 0)
            {
                viewParams.FilterDays = days;
            }
            else
            {
                viewParams.FilterToday = true;
            }

            return await InitQueryForSelection(viewParams)
                .WhereEqualTo("Device", ParseObject.CreateWithoutData("DeviceDetails", deviceId))
                .OrderByDescending("CheckInTimeStamp").FindAsync();
        }
    }
}
