/*
 * Loads job templates from the Parse backend for one client company, along with each template's
 * activities and their rates code, job type and job category. InitQueryForSelection builds a
 * ParseQuery from a ViewQuerySelectionObject with a company constraint, an optional sort, a row
 * limit (FetchLimit, or 10000 when that is zero or below) and per-field filters. It returns null
 * when the user or company cannot be resolved, and GetAllJobTemplates turns that null into an
 * empty list.
 */
using welleDex.Shared.Common;
using welleDex.Shared.Interfaces;
using welleDex.Shared.Model;
using Parse;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace welleDex.Shared.DataService
{
    public class JobTemplatesDataService : IJobTemplatesDataService
    {
        private ParseQuery<JobTemplateObject> InitQueryForSelection(ViewQuerySelectionObject config)
        {
            UserDetailsObject user;
            try
            {
                // A null config also falls into the catch, because reading OverrideWithUser on it
                // throws.
                user = config.OverrideWithUser ?? UserAccess.Instance.UserDetails;
            }
            catch (Exception)
            {
                return null;
            }

            // The nested Include paths return each template's activities filled in down to their
            // job type and category, so callers need no further fetches.
            var query = new ParseQuery<JobTemplateObject>();
            query = query.Include("BaseClientCompany");
            query = query.Include("JobType");
            query = query.Include("JobCategory");
            query = query.Include("Activities");
            query = query.Include("Activities.Activity");
            query = query.Include("Activities.Activity.RatesCode");
            query = query.Include("Activities.Activity.JobType");
            query = query.Include("Activities.Activity.JobCategory");

            if (config.CompanyToFilterWith == null)
            {
                // An explicit CompanyToFilterWith wins. Otherwise an impersonated company is
                // preferred, then the user's own, and with neither there is no query.
                if (user.ImpersonatedCompany != null)
                    query = query.WhereEqualTo("BaseClientCompany", user.ImpersonatedCompany);
                else if (user.BaseClientCompany != null)
                    query = query.WhereEqualTo("BaseClientCompany", user.BaseClientCompany);
                else
                    return null;
            }
            else
            {
                query = query.WhereEqualTo("BaseClientCompany", config.CompanyToFilterWith);
            }

            // Sort
            if (config.SortField != "")
            {
                // This applies only when SortField is not empty.
                query = config.SortDescending ? query.OrderByDescending(config.SortField) : query.OrderBy(config.SortField);
            }

            // Limits
            if (config.FetchLimit > 0)
                query = query.Limit(config.FetchLimit);
            else
                query = query.Limit(10000);

            if (config.Filters != null)
            {
                for (var i = 0; i < config.Filters.Length; i++)
                {
                    // Each filter adds at most one constraint: FieldValueInt32 above zero, else
                    // FieldValue, else FieldValueObject, else FieldValuePartial as a
                    // case-insensitive regular-expression match.
                    if (config.Filters[i].FieldValueInt32 > 0)
                        query = query.WhereEqualTo(config.Filters[i].FieldName, config.Filters[i].FieldValueInt32);
                    else if (config.Filters[i].FieldValue != null)
                        query = query.WhereEqualTo(config.Filters[i].FieldName, config.Filters[i].FieldValue);
                    else if (config.Filters[i].FieldValueObject != null)
                        query = query.WhereEqualTo(config.Filters[i].FieldName, config.Filters[i].FieldValueObject);
                    else if (config.Filters[i].FieldValuePartial != null)
                        query = query.WhereMatches(config.Filters[i].FieldName, config.Filters[i].FieldValuePartial, "i");
                }
            }

            return query;
        }

        public async Task<IEnumerable<JobTemplateObject>> GetAllJobTemplates(ViewQuerySelectionObject config)
        {
            var query = InitQueryForSelection(config);
            // Null means no user or company could be resolved, so the server is not called.
            if (query == null)
                return new List<JobTemplateObject>();
            return await query.FindAsync();
        }
    }
}
