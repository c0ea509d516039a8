/*
 * Declares an asynchronous list query over EmployeeActivityObject records, with an
 * includeExternalClockedIn flag that defaults to false, and a single-record lookup by string id.
 */
using welleDex.Shared.DataService;
using welleDex.Shared.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace welleDex.Shared.Interfaces
{
    public interface IEmployeeActivitiesDataService
    {
        Task<IEnumerable<EmployeeActivityObject>> GetAllEmployeeActivities(ViewQuerySelectionObject config, bool includeExternalClockedIn = false);
        Task<EmployeeActivityObject> GetEmployeeActivityForId(string objectId);
    }
}
