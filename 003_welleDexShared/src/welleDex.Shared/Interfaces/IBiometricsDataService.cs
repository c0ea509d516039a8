/*
 * Declares biometric queries for one employee or a selection, plus a template download for a given
 * record that reports success.
 */
using welleDex.Shared.DataService;
using welleDex.Shared.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace welleDex.Shared.Interfaces
{
    public interface IBiometricsDataService
    {
        Task<bool> DownloadTemplatesForBiometricDetailsObject(BiometricDetailsObject obj);
        Task<IEnumerable<BiometricDetailsObject>> GetBiometricsForEmployeeID(string EmployeeRef);
        Task<IEnumerable<BiometricDetailsObject>> GetAllEmployeesBiometrics(ViewQuerySelectionObject config);
    }
}
