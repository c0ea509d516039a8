/*
 * Declares two asynchronous reads of ClientCompanyObject records; only the second takes a
 * ViewQuerySelectionObject, which defaults to null so callers may omit it.
 */
using welleDex.Shared.DataService;
using welleDex.Shared.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace welleDex.Shared.Interfaces
{
    public interface IClientCompanyDataService
    {
        Task<IEnumerable<ClientCompanyObject>> GetAllCompanies();
        Task<IEnumerable<ClientCompanyObject>> GetAllActiveCompanies(ViewQuerySelectionObject config = null);
    }
}
