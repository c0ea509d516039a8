/*
 * Declares asynchronous reads of DeviceCheckInObject records, either selected through a
 * ViewQuerySelectionObject or looked up by a string device id.
 */
using welleDex.Shared.DataService;
using welleDex.Shared.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace welleDex.Shared.Interfaces
{
    public interface IDeviceCheckInDataService
    {
        Task<IEnumerable<DeviceCheckInObject>> GetAllEvents(ViewQuerySelectionObject config);
        /// <summary>
        /// days defaults to 0 when the caller omits it.
        /// </summary>
        Task<IEnumerable<DeviceCheckInObject>> GetEventsForDeviceId(string deviceId,
                                                                    int days = 0);
    }
}
