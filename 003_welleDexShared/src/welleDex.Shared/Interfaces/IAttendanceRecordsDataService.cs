/*
 * Declares the asynchronous queries for AttendanceRecordObject: lists chosen by a
 * ViewQuerySelectionObject, one record by id, the records tied to a clocking id and those with no
 * start time. Only GetRecordWithId yields a single record rather than a sequence.
 */
using welleDex.Shared.DataService;
using welleDex.Shared.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace welleDex.Shared.Interfaces
{
    public interface IAttendanceRecordsDataService
    {
        Task<IEnumerable<AttendanceRecordObject>> GetAllRecords(ViewQuerySelectionObject config, bool includeExternalClockedIn = false);
        Task<IEnumerable<AttendanceRecordObject>> GetAllRecordsForGroups(ViewQuerySelectionObject config);
        Task<IEnumerable<AttendanceRecordObject>> GetAllLeaveRecords(ViewQuerySelectionObject config);
        Task<IEnumerable<AttendanceRecordObject>> GetAllRecordsForAttendanceDashboard(ViewQuerySelectionObject config, bool includeExternalClockedIn = false);
        Task<AttendanceRecordObject> GetRecordWithId(string recordId);
        /// <summary>
        /// Takes a clocking id, not a record id, and can yield several records for it.
        /// </summary>
        Task<IEnumerable<AttendanceRecordObject>> GetAttendanceRecordsForClocking(string clockingId);
        Task<IEnumerable<AttendanceRecordObject>> GetAttendanceRecordsWithNoStartTime();
    }
}
