/*
 * Declares one asynchronous query returning EmployeeJobTitleObject records for a
 * ViewQuerySelectionObject.
 */
using welleDex.Shared.DataService;
using welleDex.Shared.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace welleDex.Shared.Interfaces
{
    public interface IEmployeeJobTitlesDataService
    {
        Task<IEnumerable<EmployeeJobTitleObject>> GetAllJobTitles(ViewQuerySelectionObject config);
    }
}
