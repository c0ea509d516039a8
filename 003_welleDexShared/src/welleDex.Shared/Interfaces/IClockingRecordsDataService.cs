/*
 * Declares asynchronous reads of clocking records, their history and their attendance records; the
 * two list queries share a ViewQuerySelectionObject and an includeExternalClockedIn flag, while
 * the other two look up by a string id.
 */
using welleDex.Shared.DataService;
using welleDex.Shared.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace welleDex.Shared.Interfaces
{
    public interface IClockingRecordsDataService
    {
        /// <summary>
        /// includeExternalClockedIn defaults to false in both list queries when a caller passes
        /// only config.
        /// </summary>
        Task<IEnumerable<ClockingRecordsObject>> GetAllRecords(ViewQuerySelectionObject config, bool includeExternalClockedIn = false);
        Task<IEnumerable<ClockingRecordsObject>> GetAllRecordsForCurrentManager(ViewQuerySelectionObject config, bool includeExternalClockedIn = false);
        Task<IEnumerable<ClockingRecordsHistoryObject>> GetRecordHistoryForId(string recordId);
        Task<IEnumerable<AttendanceRecordObject>> GetAttendanceRecordsForClocking(string clockingId);
    }
}
