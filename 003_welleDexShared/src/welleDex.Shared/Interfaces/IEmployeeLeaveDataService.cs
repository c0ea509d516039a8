/*
 * Declares two asynchronous queries over EmployeeLeaveObject records, both driven by a
 * ViewQuerySelectionObject; the second is named for processed records.
 */
using welleDex.Shared.DataService;
using welleDex.Shared.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace welleDex.Shared.Interfaces
{
    public interface IEmployeeLeaveDataService
    {
        Task<IEnumerable<EmployeeLeaveObject>> GetAllRecords(ViewQuerySelectionObject config);
        Task<IEnumerable<EmployeeLeaveObject>> GetAllProcessedRecords(ViewQuerySelectionObject config);
    }
}
