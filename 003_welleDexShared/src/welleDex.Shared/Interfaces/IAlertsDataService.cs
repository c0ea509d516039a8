/*
 * Declares the alert queries, each returning TicketObject items: broad lists chosen by a
 * ViewQuerySelectionObject, by status and issue lists or by an age, lookups by record id, and
 * variants that apply permissions and hand back ObservableCollections. Every member but one is
 * asynchronous.
 */
using welleDex.Shared.DataService;
using welleDex.Shared.Model;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace welleDex.Shared.Interfaces
{
    public interface IAlertsDataService
    {
        Task<IEnumerable<TicketObject>> GetAllActiveAlerts(ViewQuerySelectionObject config, bool includeSupport = false);
        Task<IEnumerable<TicketObject>> GetAlertsForSelection(ViewQuerySelectionObject config, List<string> statusList, List<string> issueList);
        Task<IEnumerable<TicketObject>> GetAllActiveEscalations(ViewQuerySelectionObject config, int age, bool includeDataAdmin = false, bool includeSupport = false);
        /// <summary>
        /// Yields a single TicketObject for the three strings, while GetAlertsForRecordId yields a
        /// sequence for the record id alone.
        /// </summary>
        Task<TicketObject> FindAlertForRecord(string issueCategory, string issueName, string recordId);
        Task<IEnumerable<TicketObject>> GetAlertsForRecordId(string recordId);
        /// <summary>
        /// The synchronous member: it takes an already loaded list and a user, and runs no query.
        /// </summary>
        ObservableCollection<TicketObject> FilteredRecordsForPermissions(List<TicketObject> records, UserDetailsObject currentUser);
        Task<ObservableCollection<TicketObject>> GetActiveAlertsForPermissions(ViewQuerySelectionObject config, bool includeSupport = false);
        Task<ObservableCollection<TicketObject>> GetAlertsForSelectionForPermissions(ViewQuerySelectionObject config, List<string> statusList, List<string> issueList);
    }
}
