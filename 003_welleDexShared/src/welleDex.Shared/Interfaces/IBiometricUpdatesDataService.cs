/*
 * Declares a single parameterless asynchronous query returning device biometric updates as
 * DeviceBioUpdateObject items.
 */
using welleDex.Shared.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace welleDex.Shared.Interfaces
{
    public interface IBiometricUpdatesDataService
    {
        Task<IEnumerable<DeviceBioUpdateObject>> GetBiometricsDeviceUpdates();
    }
}
