/*
 * Maps the UserDetails Parse class, which holds a user's profile, base and impersonated company,
 * and allowed companies. It also holds allowed and escalation business units, push clients, and
 * company and business-unit permissions. The two list helpers never return null, and
 * AllowedBusinessUnitsPermissionsForCurrentCompany builds on one of them to filter permissions by
 * the current company. The current company is the impersonated one when set, otherwise the base
 * company.
 */
using System.Collections.Generic;
using System.Linq;
using Parse;

namespace welleDex.Shared.Model
{
    [ParseClassName("UserDetails")]
    public class UserDetailsObject : ParseObject
    {
        // non-parse variables
        public List<BusinessUnitObject> AllAvailableBusinessUnits { get; set; }

        [ParseFieldName("BaseClientCompany")]
        public ClientCompanyObject BaseClientCompany
        {
            get { return GetProperty<ClientCompanyObject>(nameof(BaseClientCompany)); }
            set { SetProperty(value, nameof(BaseClientCompany)); }
        }

        [ParseFieldName("ImpersonatedCompany")]
        public ClientCompanyObject ImpersonatedCompany
        {
            get { return GetProperty<ClientCompanyObject>(nameof(ImpersonatedCompany)); }
            set { SetProperty(value, nameof(ImpersonatedCompany)); }
        }

        /// <summary>
        /// The property name differs from the stored field AllowedClientCompanies. The accessors
        /// pass the property name, and Parse finds the field through the ParseFieldName attribute.
        /// </summary>
        [ParseFieldName("AllowedClientCompanies")]
        public IList<ClientCompanyObject> AllowedCompanies
        {
            get { return GetProperty<IList<ClientCompanyObject>>(nameof(AllowedCompanies)); }
            set { SetProperty(value, nameof(AllowedCompanies)); }
        }

        [ParseFieldName("LinkedEmployee")]
        public EmployeeObject LinkedEmployee
        {
            get { return GetProperty<EmployeeObject>(nameof(LinkedEmployee)); }
            set { SetProperty(value, nameof(LinkedEmployee)); }
        }

        [ParseFieldName("ProfileName")]
        public string ProfileName
        {
            get { return GetProperty<string>(nameof(ProfileName)); }
            set { SetProperty(value, nameof(ProfileName)); }
        }

        [ParseFieldName("ProfileLogin")]
        public string ProfileLogin
        {
            get { return GetProperty<string>(nameof(ProfileLogin)); }
            set { SetProperty(value, nameof(ProfileLogin)); }
        }

        [ParseFieldName("ProfileEmail")]
        public string ProfileEmail
        {
            get { return GetProperty<string>(nameof(ProfileEmail)); }
            set { SetProperty(value, nameof(ProfileEmail)); }
        }

        [ParseFieldName("ProfileEnabled")]
        public bool ProfileEnabled
        {
            // This and the next two flags read a missing or null field as false.
            get { return GetProperty<bool?>(nameof(ProfileEnabled)) ?? false; }
            set { SetProperty(value, nameof(ProfileEnabled)); }
        }

        [ParseFieldName("IsSpecialUser")]
        public bool IsSpecialUser
        {
            get { return GetProperty<bool?>(nameof(IsSpecialUser)) ?? false; }
            set { SetProperty(value, nameof(IsSpecialUser)); }
        }

        [ParseFieldName("DashboardWorkforceFilterEnabled")]
        public bool DashboardWorkforceFilterEnabled
        {
            get { return GetProperty<bool?>(nameof(DashboardWorkforceFilterEnabled)) ?? false; }
            set { SetProperty(value, nameof(DashboardWorkforceFilterEnabled)); }
        }

        [ParseFieldName("AllowedBusinessUnits")]
        public IList<BusinessUnitObject> AllowedBusinessUnits
        {
            get { return GetProperty<IList<BusinessUnitObject>>(nameof(AllowedBusinessUnits)); }
            set { SetProperty(value, nameof(AllowedBusinessUnits)); }
        }

        [ParseFieldName("EscalationsBusinessUnits")]
        public IList<BusinessUnitObject> EscalationsBusinessUnits
        {
            get { return GetProperty<IList<BusinessUnitObject>>(nameof(EscalationsBusinessUnits)); }
            set { SetProperty(value, nameof(EscalationsBusinessUnits)); }
        }

        [ParseFieldName("PushClients")]
        public IList<PushClientObject> PushClients
        {
            get { return GetProperty<IList<PushClientObject>>(nameof(PushClients)); }
            set { SetProperty(value, nameof(PushClients)); }
        }

        [ParseFieldName("CompanyPermissions")]
        public IList<UserCompanyPermissionsObject> CompanyPermissions
        {
            get { return GetProperty<IList<UserCompanyPermissionsObject>>(nameof(CompanyPermissions)); }
            set { SetProperty(value, nameof(CompanyPermissions)); }
        }

        [ParseFieldName("BusinessUnitPermissions")]
        public IList<UserBusinessUnitPermissionsObject> BusinessUnitPermissions
        {
            get { return GetProperty<IList<UserBusinessUnitPermissionsObject>>(nameof(BusinessUnitPermissions)); }
            set { SetProperty(value, nameof(BusinessUnitPermissions)); }
        }

        /// <summary>
        /// ToList copies the stored items, so changes to the returned list do not reach the field.
        /// A missing field gives a new empty list on each read.
        /// </summary>
        public List<UserCompanyPermissionsObject> CompanyPermissionsList => CompanyPermissions?.ToList() ?? new List<UserCompanyPermissionsObject>();

        public List<UserBusinessUnitPermissionsObject> BusinessUnitPermissionsList => BusinessUnitPermissions?.ToList() ?? new List<UserBusinessUnitPermissionsObject>();

        public IEnumerable<UserBusinessUnitPermissionsObject> AllowedBusinessUnitsPermissionsForCurrentCompany
        {
            get
            {
                // With base company A and impersonated company B, only permissions whose Company
                // is B are kept; without an impersonated company, A is used.
                var company = ImpersonatedCompany ?? BaseClientCompany;
                // Matches by ObjectId rather than by reference, so separately fetched copies of
                // the same company match. When neither the current company nor a permission's
                // Company is set, both sides are null and the permission is kept. The query is
                // lazy and rereads the properties on each enumeration.
                return BusinessUnitPermissionsList.Where(x => x.Company?.ObjectId == company?.ObjectId);
            }
        }
    }
}
