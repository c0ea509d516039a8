/*
 * Declares asynchronous student queries: two lists driven by a ViewQuerySelectionObject, one named
 * for active records without biometrics, plus a single StudentObject lookup by string id.
 */
using welleDex.Shared.DataService;
using welleDex.Shared.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace welleDex.Shared.Interfaces
{
    public interface IStudentDataService
    {
        Task<IEnumerable<StudentObject>> GetAllStudents(ViewQuerySelectionObject config);
        Task<StudentObject> GetStudentDetailsForId(string objId);
        Task<IEnumerable<StudentObject>> GetAllActiveRecordsWithoutBiometrics(ViewQuerySelectionObject config);
    }
}
