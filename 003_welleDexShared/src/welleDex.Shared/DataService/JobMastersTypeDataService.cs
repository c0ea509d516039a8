/*
 * Loads job type records from the Parse backend for one client company. InitQueryForSelection
 * builds a ParseQuery from a ViewQuerySelectionObject with a company constraint, an optional sort,
 * a row limit (FetchLimit, or 10000 when that is zero or below) and per-field filters. It returns
 * null if the user or company is missing, and GetAllTypes answers that null with an empty list.
 * GetAllOnStartUp reads the company from UserAccess instead of a config.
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
    public class JobMastersTypeDataService : IJobMastersTypeDataService
    {
        private ParseQuery<JobMastersTypeObject> InitQueryForSelection(ViewQuerySelectionObject config)
        {
            UserDetailsObject user;
            try
            {
                // Reading OverrideWithUser on a null config throws, which also lands in the catch.
                user = config.OverrideWithUser ?? UserAccess.Instance.UserDetails;
            }
            catch (Exception)
            {
                return null;
            }

            var query = new ParseQuery<JobMastersTypeObject>();
            query = query.Include("BaseClientCompany");

            // Filter by company
            if (config.CompanyToFilterWith == null)
            {
                // This applies only when the config names no company: an impersonated company
                // takes precedence over the user's own, and a user with neither gets no query.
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
                // An empty SortField never reaches this point and leaves the ordering to the
                // server.
                if (config.SortDescending)
                    query = query.OrderByDescending(config.SortField);
                else
                    query = query.OrderBy(config.SortField);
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
                    // Only the first set value of each filter is used: FieldValueInt32 when above
                    // zero, then FieldValue, then FieldValueObject, then FieldValuePartial as a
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

        public async Task<IEnumerable<JobMastersTypeObject>> GetAllOnStartUp()
        {
            // There is no sort or limit here, and the override user in a config has no effect.
            if (UserAccess.Instance.ImpersonatedCompany != null)
            {
                return await new ParseQuery<JobMastersTypeObject>()
                    .Include("BaseClientCompany")
                    .WhereEqualTo("BaseClientCompany", UserAccess.Instance.ImpersonatedCompany).FindAsync();
            }
            if (UserAccess.Instance.UserClientCompany != null)
            {
                return await new ParseQuery<JobMastersTypeObject>()
                    .Include("BaseClientCompany")
                    .WhereEqualTo("BaseClientCompany", UserAccess.Instance.UserClientCompany).FindAsync();
            }
            // With no company this returns null, not an empty list.
            return null;
        }

        public async Task<IEnumerable<JobMastersTypeObject>> GetAllTypes(ViewQuerySelectionObject config)
        {
            var query = InitQueryForSelection(config);
            // A null query is answered with an empty list, so the server is not called.
            if (query == null)
                return new List<JobMastersTypeObject>();
            return await query.FindAsync();
        }
    }
}
