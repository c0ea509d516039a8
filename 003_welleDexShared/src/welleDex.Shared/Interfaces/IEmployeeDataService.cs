/*
 * Declares the asynchronous employee query contract: most methods take a ViewQuerySelectionObject
 * and return EmployeeObject lists, one returns an int count, and one looks up a single employee by
 * string id. GetAllEmployees also requires a PermissionsModule from welleDex.Shared.Common.
 */
using welleDex.Shared.Common;
using welleDex.Shared.DataService;
using welleDex.Shared.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace welleDex.Shared.Interfaces
{
    public interface IEmployeeDataService
    {
        /// <summary>
        /// forCreatePermissions defaults to false; GetAllActiveRecordsWithoutBiometrics carries the
        /// same optional flag with the same default.
        /// </summary>
        Task<IEnumerable<EmployeeObject>> GetAllEmployees(ViewQuerySelectionObject config,
                                                          PermissionsModule module,
                                                          bool forCreatePermissions = false);
        Task<IEnumerable<EmployeeObject>> GetAllManagers(ViewQuerySelectionObject config);
        Task<IEnumerable<EmployeeObject>> GetAllRecordsForCurrentManager(ViewQuerySelectionObject config);
        Task<IEnumerable<EmployeeObject>> GetAllRecordsWithBiometricsForCurrentManager(ViewQuerySelectionObject config);
        Task<IEnumerable<EmployeeObject>> GetAllRecordsWithBiometrics(ViewQuerySelectionObject config);
        Task<IEnumerable<EmployeeObject>> GetAllActiveRecordsWithoutBiometrics(ViewQuerySelectionObject config, bool forCreatePermissions = false);
        

        Task<IEnumerable<EmployeeObject>> GetAllRecordsForClockingDashboard(ViewQuerySelectionObject config);
        Task<IEnumerable<EmployeeObject>> GetAllRecordsForAttendanceDashboard(ViewQuerySelectionObject config);
        /// <summary>
        /// Returns an int rather than a list, taking the same config type as
        /// GetAllRecordsForAttendanceDashboard.
        /// </summary>
        Task<int> GetRecordsCountForAttendanceDashboard(ViewQuerySelectionObject config);

        Task<EmployeeObject> GetEmployeeDetailsForId(string objId);
        Task<IEnumerable<EmployeeObject>> GetAllEmployeesForJobCard(ViewQuerySelectionObject config);
    }
}
