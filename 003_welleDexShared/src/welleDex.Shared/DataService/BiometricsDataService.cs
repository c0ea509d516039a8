/*
 * Loads employee biometric detail records from Parse and downloads their eye template files.
 * GetAllEmployeesBiometrics builds a company-scoped query. When any employee-level filter applies,
 * it limits that query to employees matched by a second query built from business unit
 * permissions, active state, employee ids and clock-in groups. GetBiometricsForEmployeeID fetches
 * by employee reference alone. DownloadTemplatesForBiometricDetailsObject fills each record's
 * template byte properties through DownloadFileAsync, which uses one shared HttpClient with a 15
 * second timeout and turns failures into null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Parse;
using welleDex.Shared.Common;
using welleDex.Shared.DataService;
using welleDex.Shared.Interfaces;
using welleDex.Shared.Model;

namespace welleDex.Shared.DataService
{
    public class BiometricsDataService : IBiometricsDataService
    {
        /// <summary>
        /// One client per service instance is reused for every download, and the timeout applies to
        /// each request. The constant can be read here although it is declared below, because it is
        /// a compile-time constant.
        /// </summary>
        private readonly HttpClient _httpClient = new HttpClient
        {
            // 15 seconds timeout
            Timeout = TimeSpan.FromSeconds(_downloadImageTimeoutInSeconds)
        };
        private const int _downloadImageTimeoutInSeconds = 15;



        /// <summary>
        /// Only a 200 response returns bytes. Any other status, including other success codes, and
        /// any exception such as a timeout are logged and give null, so failures reach callers as
        /// null rather than as exceptions.
        /// </summary>
        async Task<byte[]> DownloadFileAsync(string fileUrl)
        {

            try
            {
                using (var httpResponse = await _httpClient.GetAsync(fileUrl))
                {
                    if (httpResponse.StatusCode == HttpStatusCode.OK)
                    {
                        return await httpResponse.Content.ReadAsByteArrayAsync();
                    }
                    else
                    {
                        AppLogger.Default.Log(LogLevelType.Error, "Error downloading file for Biometric Details, uri is not valid: " + fileUrl);
                        return null;
                    }
                }
            }
            catch (Exception e)
            {
                AppLogger.Default.Log(LogLevelType.Error, "Error downloading file for Biometric Details, message: " + e.Message);
                return null;
            }
        }


        public async Task<bool> DownloadTemplatesForBiometricDetailsObject(BiometricDetailsObject obj)
        {
            try
            {
                // Each template is downloaded only when its file reference is set, and a missing
                // template leaves its data property unchanged.
                if (obj.RightEyeTemplate != null)
                {
                    string uriStr = obj.RightEyeTemplate.Url.ToString();
                    //TO FORCE HTTPS WE HACK IT IN - WORKS
                    //https://developer.xamarin.com/recipes/ios/network/speak_nsapptransportsecurity/data_access_over_nsapptransportsecurity/
                    if (uriStr.Contains("http:"))
                    {
                        uriStr = uriStr.Replace("http:", "https:");
                    }

                    // A failed download stores null here without throwing, so the method still
                    // returns true. True only means that no exception escaped.
                    obj.RightEyeTemplateData = await DownloadFileAsync(uriStr);
                }

                if (obj.LeftEyeTemplate != null)
                {
                    string uriStr = obj.LeftEyeTemplate.Url.ToString();
                    //TO FORCE HTTPS WE HACK IT IN - WORKS
                    //https://developer.xamarin.com/recipes/ios/network/speak_nsapptransportsecurity/data_access_over_nsapptransportsecurity/
                    if (uriStr.Contains("http:"))
                    {
                        uriStr = uriStr.Replace("http:", "https:");
                    }

                    obj.LeftEyeTemplateData = await DownloadFileAsync(uriStr);

                }
                return true;
            }
            catch (Exception)
            {
                // Exceptions raised while building a URL, such as a template whose Url is null,
                // end here as false.
                return false;
            }

        }



        /// <summary>
        /// Matches on the EmployeeRef field only, with no company filter and no explicit limit, so
        /// the Parse server's default limit applies.
        /// </summary>
        public async Task<IEnumerable<BiometricDetailsObject>> GetBiometricsForEmployeeID(string EmployeeRef)
        {

            var query = new ParseQuery<BiometricDetailsObject>()
                            .Include("BaseClientCompany")
                            .Include("Employee")
                            .Include("Employee.BusinessUnit")
                            .Include("Employee.RatesCode")
                            .Include("Employee.BiometricRecords")
                            .Include("Employee.Groups")
                            .WhereEqualTo("EmployeeRef", EmployeeRef);
            return await query.FindAsync();
        }



        /// <summary>
        /// Returns null rather than an empty list when the user details can't be read, no company
        /// resolves, or business unit permissions leave nothing to search.
        /// </summary>
        public async Task<IEnumerable<BiometricDetailsObject>> GetAllEmployeesBiometrics(ViewQuerySelectionObject config)
        {
            UserDetailsObject selUserDetails;

            try
            {
                // An explicit override user takes precedence over the signed-in user. The catch
                // turns a failure while reading UserAccess into a null result.
                selUserDetails = config.OverrideWithUser ?? UserAccess.Instance.UserDetails;

            }
            catch (Exception)
            {
                return null;
            }

            var query = new ParseQuery<BiometricDetailsObject>();

            query = query.Limit(5000);
            query = query.Include("BaseClientCompany");
            query = query.Include("Employee");
            query = query.Include("Employee.BusinessUnit");
            query = query.Include("Employee.RatesCode");
            query = query.Include("Employee.BiometricRecords");
            query = query.Include("Employee.Groups");

            //Company Filters

            if (config.CompanyToFilterWith == null)
            {
                // Without an explicit company, impersonation takes precedence over the user's own
                // company, and a user with neither gets null.
                if (selUserDetails.ImpersonatedCompany != null)
                {
                    query = query.WhereEqualTo("BaseClientCompany", selUserDetails.ImpersonatedCompany);
                }
                else if (selUserDetails.BaseClientCompany != null)
                {
                    query = query.WhereEqualTo("BaseClientCompany", selUserDetails.BaseClientCompany);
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


            // Set only when an employee-level constraint is added below. Otherwise the biometric
            // query is not tied to an employee query and returns records for every employee of the
            // company.
            var applyEmployeeSubQueryFilters = false;


            // Employees are matched by this separate query, which later constrains the Employee
            // pointer of each biometric record.
            var employeeQuery = new ParseQuery<EmployeeObject>()
                .Include("BusinessUnit")
                .Limit(10000); //"infinite"


            //Business Unit Filters - Permission Filtering - UserBusinessUnitPermissionsObject -> BusinessUnitObject
            if (!selUserDetails.IsSpecialUser)
            {
                applyEmployeeSubQueryFilters = true;
                // Any of these three BiometricsAccess values makes a business unit visible; any
                // other value leaves it out.
                string[] needed = { "Read", "Update", "Delete" };
                var allowedBuList =
                    selUserDetails.BusinessUnitPermissionsList.Where(r => needed.Contains(r.BiometricsAccess)).Select(bu => bu.BusinessUnit).ToList();

                //if we have an additional filter list, intersect it with all the ones they are allowed to use
                if (config.FilterByBusinessUnits != null)
                {
                    // Requested units are kept only when the user is allowed them, matched by
                    // ObjectId. For example, with allowed {A, B}, a request for {B, C} searches B
                    // only, and a request for {C} alone returns null.
                    var commonList = config.FilterByBusinessUnits.Where(t2 => allowedBuList.Any(t1 => t2.ObjectId == t1.ObjectId)).ToList();

                    if (commonList.Count > 0)
                    {
                        var selBusinessUnitIdsList = commonList.Select(item => item.ObjectId).ToList();

                        employeeQuery = employeeQuery.WhereContainedIn("BusinessUnit", selBusinessUnitIdsList);
                    }
                    else
                    {
                        // We havent selected any BU's we dont have permission for SO RETURN NULL!
                        return null;
                       
                    }
                }
                else //otherwise filter by the ones they are allowd for
                {
                    if (allowedBuList.Count > 0)
                    {
                        var selBusinessUnitIdsList =
                            allowedBuList.Select(item => item.ObjectId).ToList();

                        employeeQuery = employeeQuery.WhereContainedIn("BusinessUnit", selBusinessUnitIdsList);
                    }
                    else //if no BU allowed
                    {
                        // A restricted user with no permitted business unit gets null instead of
                        // an unfiltered result.
                        return null;
                    
                    }
                }
            }
            else
            {
                // Special users skip the permission check: requested units are used as given, and
                // with no request every business unit is searched.
                if (config.FilterByBusinessUnits != null)
                {
                    applyEmployeeSubQueryFilters = true;
                    var selBusinessUnitIdsList = config.FilterByBusinessUnits.Select(item => item.ObjectId).ToList();

                    employeeQuery = employeeQuery.WhereContainedIn("BusinessUnit", selBusinessUnitIdsList);
                }
            }

            if (config.FilterActiveOnly)
            {
                applyEmployeeSubQueryFilters = true;
                // The active and inactive flags each add their own ActiveEmployee constraint and
                // each switch on the employee subquery.
                employeeQuery = employeeQuery.WhereEqualTo("ActiveEmployee", true);
            }

            if (config.FilterInActiveOnly)
            {
                applyEmployeeSubQueryFilters = true;
                employeeQuery = employeeQuery.WhereEqualTo("ActiveEmployee", false);
            }


            if (!string.IsNullOrEmpty(config.FilterEmployeeId))
            {
                applyEmployeeSubQueryFilters = true;
                // Both the single employee id and the employee list constrain objectId on the
                // employee query.
                employeeQuery = employeeQuery.WhereEqualTo("objectId", config.FilterEmployeeId);
            }

            if (config.FilterByEmployees != null)
            {
                applyEmployeeSubQueryFilters = true;
                var emplIdsList = config.FilterByEmployees.Select(item => item.ObjectId).ToList();
                employeeQuery = employeeQuery.WhereContainedIn("objectId", emplIdsList);
            }

            //Groups Filter Clock In Groups
            if (config.FilterByGroups != null && config.FilterByGroups.Count > 0)
            {
                // WhereContainedIn on the Groups array matches employees in any of the listed
                // groups, while WhereContainsAll needs every must-have group. For example, with
                // groups {G1, G2} and must-have {G3}, an employee in G1 and G3 passes, but one in
                // only G1 or only G3 does not.
                applyEmployeeSubQueryFilters = true;
                var filteredGroupsQuery = new ParseQuery<EmployeeObject>();
                filteredGroupsQuery = filteredGroupsQuery.Include("Groups");
                filteredGroupsQuery = filteredGroupsQuery.WhereContainedIn("Groups", config.FilterByGroups);

                //the must have one
                if (config.FilterByMustHaveGroups != null && config.FilterByMustHaveGroups.Count > 0)
                {
                    var filteredMustHaveGroupsQuery = new ParseQuery<EmployeeObject>();
                    filteredMustHaveGroupsQuery = filteredMustHaveGroupsQuery.Include("Groups");
                    filteredMustHaveGroupsQuery = filteredMustHaveGroupsQuery.WhereContainsAll("Groups", config.FilterByMustHaveGroups);

                    //NOTE: Using the "ObjectId" here in a sub-query seems to be unsupported, but fails silently by giving wrong results.  we need to use the
                    //  string literal for now
                    filteredGroupsQuery = filteredGroupsQuery.WhereMatchesKeyInQuery("objectId", "objectId", filteredMustHaveGroupsQuery);
                    // The any-group query is first narrowed by the must-have query, and employees
                    // are then matched to it by objectId, so both conditions hold together.
                    employeeQuery = employeeQuery.WhereMatchesKeyInQuery("objectId", "objectId", filteredGroupsQuery);

                }
                else
                {
                    employeeQuery = employeeQuery.WhereMatchesKeyInQuery("objectId", "objectId", filteredGroupsQuery);

                }
            }
            else if (config.FilterByMustHaveGroups != null && config.FilterByMustHaveGroups.Count > 0)
            {
                // Must-have groups can also apply on their own, without an any-group list.
                applyEmployeeSubQueryFilters = true;
                //No regular ones but a mustHave one
                var filteredMustHaveGroupsQuery = new ParseQuery<EmployeeObject>();
                filteredMustHaveGroupsQuery = filteredMustHaveGroupsQuery.Include("Groups");
                filteredMustHaveGroupsQuery = filteredMustHaveGroupsQuery.WhereContainsAll("Groups", config.FilterByMustHaveGroups);
                employeeQuery = employeeQuery.WhereMatchesKeyInQuery("objectId", "objectId", filteredMustHaveGroupsQuery);
            }


            if (applyEmployeeSubQueryFilters)
            {
                // Keeps only biometric records whose Employee pointer is among the employees
                // matched by employeeQuery.
                query = query.WhereMatchesQuery("Employee", employeeQuery);

            }


            if (config.SortField != "")
            { // if they gave us a sort oder key - then use it
                if (config.SortDescending)
                    query = query.OrderByDescending(config.SortField);
                else
                {
                    query = query.OrderBy(config.SortField);
                }
            }

            // A FetchLimit of 0 or below means 10000 records; a positive value is used as given.
            query = query.Limit(config.FetchLimit > 0 ? config.FetchLimit : 10000); //10000 means "infinite"

            //copy each of the parameters from the filters into our query
            if (config.Filters != null)
            {
                foreach (ViewQueryFilterFields item in config.Filters)
                {
                    // Each field filter adds one more equality constraint that every returned
                    // record must meet.
                    query = query.WhereEqualTo(item.FieldName, item.FieldValue);
                }
            }


            return await query.FindAsync();
        }
    }
}
