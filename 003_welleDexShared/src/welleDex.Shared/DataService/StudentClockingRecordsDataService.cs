/*
 * Builds and runs a query for student clocking scans that belong to one company. The query pulls
 * in the student, the scanning user and employee, and the device with its business unit. The
 * builder applies the company scope, sort, row cap and string filters, then adds date bounds on
 * ScannedDateTime: start of the current month, today, the last N days, an explicit start date and
 * an explicit end date. Each enabled option adds its own bound. When no company can be found,
 * GetAllRecords returns an empty list.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;

using Parse;
using RestSharp;
using Newtonsoft.Json;

using welleDex.Shared.Common;
using welleDex.Shared.Model;
using welleDex.Shared.Interfaces;

namespace welleDex.Shared.DataService
{
    public class StudentClockingRecordsDataService : IStudentClockingRecordsDataService
    {
        /// <summary>
        /// Returns null when neither the config nor the session gives a company.
        /// </summary>
        private ParseQuery<StudentClockingObject> InitQueryForSelection(ViewQuerySelectionObject config)
        {
            ParseQuery<StudentClockingObject> query = new ParseQuery<StudentClockingObject>();
            query = query.Include("BaseClientCompany");
            query = query.Include("Student");
            query = query.Include("ScannedByUser");
            query = query.Include("ScannedByUserDetails");
            query = query.Include("ScannedByEmployee");
            query = query.Include("DeviceUsed");
            // The dotted path also fetches the BusinessUnit inside the included device.
            query = query.Include("DeviceUsed.BusinessUnit");

            // The scope is chosen in this order: the company passed in the config, then the
            // session's impersonated company, then the user's own company.
            if (config.CompanyToFilterWith == null)
            {
                if (UserAccess.Instance.ImpersonatedCompany != null)
                {
                    query = query.WhereEqualTo("BaseClientCompany", UserAccess.Instance.ImpersonatedCompany);
                }
                else if (UserAccess.Instance.UserClientCompany != null)
                {
                    query = query.WhereEqualTo("BaseClientCompany", UserAccess.Instance.UserClientCompany);
                }
                else
                {
                    return null;
                }
            }
            else
            {
                query = query.WhereEqualTo("BaseClientCompany", config.CompanyToFilterWith);
            }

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

            // A FetchLimit of zero or less falls back to 10000 rows.
            query = query.Limit(config.FetchLimit > 0 ? config.FetchLimit : 10000);

            if (config.Filters != null)
            {
                foreach (ViewQueryFilterFields c in config.Filters)
                {
                    // Filter values are compared as plain strings, with no boolean conversion.
                    query = query.WhereEqualTo(c.FieldName, c.FieldValue);
                }
            }

            if (config.FilterCurrentMonth)
            {
                DateTime sd = DateTime.Now;
                // The lower bound is midnight on the first day of the current month by the local
                // clock, so any day in March gives 1 March at 00:00.
                DateTime sde = new DateTime(sd.Year, sd.Month, 1, 0, 0, 0);
                query = query.WhereGreaterThanOrEqualTo("ScannedDateTime", sde);
            }

            if (config.FilterToday)
            {
                DateTime sd = DateTime.Now;
                // The lower bound is midnight today by the local clock.
                DateTime sde = new DateTime(sd.Year, sd.Month, sd.Day, 0, 0, 0);
                query = query.WhereGreaterThanOrEqualTo("ScannedDateTime", sde);
            }

            if (config.FilterDays > 0)
            {
                DateTime sd = DateTime.Now;
                // Today counts as one of the days, so FilterDays 1 gives today at midnight and
                // FilterDays 7 gives midnight six days ago.
                DateTime sde = sd.Date.AddDays(-(config.FilterDays - 1));
                query = query.WhereGreaterThanOrEqualTo("ScannedDateTime", sde);
            }

            if (config.FilterStartDate.HasValue)
            {
                DateTime sd = config.FilterStartDate.Value;
                // The start date is moved back to midnight of its day.
                DateTime sde = new DateTime(sd.Year, sd.Month, sd.Day, 0, 0, 0);
                query = query.WhereGreaterThanOrEqualTo("ScannedDateTime", sde);
            }

            if (config.FilterEndDate.HasValue)
            {
                DateTime sd = config.FilterEndDate.Value;
                // The end date is moved forward to 23:59:59 so the whole end day is included.
                DateTime sde = new DateTime(sd.Year, sd.Month, sd.Day, 23, 59, 59);
                query = query.WhereLessThanOrEqualTo("ScannedDateTime", sde);
            }

            return query;
        }

        public async Task<IEnumerable<StudentClockingObject>> GetAllRecords(ViewQuerySelectionObject config)
        {
            var query = InitQueryForSelection(config);
            // A null query means no company scope, so the method returns an empty list.
            if (query == null)
                return new List<StudentClockingObject>();
            return await query.FindAsync();
        }
    }
}
