/*
 * Declares the asynchronous contract for business unit data: queries take a
 * ViewQuerySelectionObject, one ClientCompanyObject or a list of them and return
 * BusinessUnitObject results, alongside a save that returns bool and a count that returns int.
 */
using welleDex.Shared.DataService;
using welleDex.Shared.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace welleDex.Shared.Interfaces
{
    public interface IBusinessUnitsDataService 
    {
        Task<IEnumerable<BusinessUnitObject>> GetAllBusinessUnits(ViewQuerySelectionObject config);
        Task<IEnumerable<BusinessUnitObject>> GetAllBusinessUnitsForCompany(ClientCompanyObject company);
        Task<bool> SaveBusinessUnit(BusinessUnitObject businessUnit);
        /// <summary>
        /// filterActiveOnly defaults to false and OverrideWithUser to null, so a caller may pass
        /// only the company list.
        /// </summary>
        Task<IEnumerable<BusinessUnitObject>> GetBusinessUnitsForCompanies(List<ClientCompanyObject> companies,
                                                                            bool filterActiveOnly = false,
                                                                            UserDetailsObject OverrideWithUser = null);
        Task<int> GetBusinessUnitsCount(ViewQuerySelectionObject config);
        Task<IEnumerable<BusinessUnitObject>> GetAllBusinessUnitsIgnoringPermissions(ViewQuerySelectionObject config);
    }
}
