/*
 * Declares three asynchronous queries that each take a ViewQuerySelectionObject and return
 * DeviceDetailsObject records; only GetAllDevicesForBuUpdate also needs a BusinessUnitObject.
 */
using welleDex.Shared.DataService;
using welleDex.Shared.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace welleDex.Shared.Interfaces
{
    public interface IDeviceRecordsDataService
    {
        Task<IEnumerable<DeviceDetailsObject>> GetAllDevices(ViewQuerySelectionObject config);
        Task<IEnumerable<DeviceDetailsObject>> GetAllDevicesForDashboard(ViewQuerySelectionObject config);
        Task<IEnumerable<DeviceDetailsObject>> GetAllDevicesForBuUpdate(ViewQuerySelectionObject config,
                                                                        BusinessUnitObject businessUnit);

    }
}
