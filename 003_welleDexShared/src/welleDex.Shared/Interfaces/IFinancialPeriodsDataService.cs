/*
 * Declares two asynchronous queries over FinancialPeriodObject records with the same
 * ViewQuerySelectionObject input; the second is named for periods that have data.
 */
using welleDex.Shared.DataService;
using welleDex.Shared.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace welleDex.Shared.Interfaces
{
    public interface IFinancialPeriodsDataService
    {
        Task<IEnumerable<FinancialPeriodObject>> GetAllFinancialPeriods(ViewQuerySelectionObject config);
        Task<IEnumerable<FinancialPeriodObject>> GetAllFinancialPeriodsWithData(ViewQuerySelectionObject config);
    }
}
