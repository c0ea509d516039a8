/*
 * Declares two asynchronous reads of JobMastersTypeObject records: GetAllOnStartUp takes no
 * arguments, while GetAllTypes takes a ViewQuerySelectionObject.
 */
using welleDex.Shared.DataService;
using welleDex.Shared.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace welleDex.Shared.Interfaces
{
    public interface IJobMastersTypeDataService
    {
        Task<IEnumerable<JobMastersTypeObject>> GetAllOnStartUp();
        Task<IEnumerable<JobMastersTypeObject>> GetAllTypes(ViewQuerySelectionObject config);
    }
}
