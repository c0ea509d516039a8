/*
 * Declares two asynchronous reads of LocationsObject records: GetAllOnStartUp takes no arguments,
 * while GetAllLocations takes a ViewQuerySelectionObject.
 */
using welleDex.Shared.DataService;
using welleDex.Shared.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace welleDex.Shared.Interfaces
{
    public interface ILocationsDataService
    {
        Task<IEnumerable<LocationsObject>> GetAllOnStartUp();
        Task<IEnumerable<LocationsObject>> GetAllLocations(ViewQuerySelectionObject config);
    }
}
