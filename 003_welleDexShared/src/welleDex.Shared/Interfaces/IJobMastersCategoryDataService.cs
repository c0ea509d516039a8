/*
 * Declares two asynchronous reads of JobMastersCategoryObject records: GetAllOnStartUp takes no
 * arguments, while GetAllCategories takes a ViewQuerySelectionObject.
 */
using welleDex.Shared.DataService;
using welleDex.Shared.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace welleDex.Shared.Interfaces
{
    public interface IJobMastersCategoryDataService
    {
        Task<IEnumerable<JobMastersCategoryObject>> GetAllOnStartUp();
        Task<IEnumerable<JobMastersCategoryObject>> GetAllCategories(ViewQuerySelectionObject config);
    }
}
