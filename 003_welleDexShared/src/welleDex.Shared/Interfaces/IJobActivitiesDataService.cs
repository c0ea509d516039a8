/*
 * Declares two asynchronous reads of JobActivitiesObject records: GetAllOnStartUp takes no
 * arguments, while GetAllActivities takes a ViewQuerySelectionObject.
 */
using welleDex.Shared.DataService;
using welleDex.Shared.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace welleDex.Shared.Interfaces
{
    public interface IJobActivitiesDataService
    {
        Task<IEnumerable<JobActivitiesObject>> GetAllOnStartUp();
        Task<IEnumerable<JobActivitiesObject>> GetAllActivities(ViewQuerySelectionObject config);
    }
}
