/*
 * Declares asynchronous reads of StudentBiometricObject records, either through a
 * ViewQuerySelectionObject or by a studentRef string; both return lists rather than a single
 * record.
 */
using welleDex.Shared.DataService;
using welleDex.Shared.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace welleDex.Shared.Interfaces
{
    public interface IStudentBiometricsDataService
    {
        Task<IEnumerable<StudentBiometricObject>> GetAllStudentsBiometrics(ViewQuerySelectionObject config);
        Task<IEnumerable<StudentBiometricObject>> GetBiometricsForStudentId(string studentRef);
    }
}
