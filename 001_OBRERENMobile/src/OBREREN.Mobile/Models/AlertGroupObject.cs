/*
 * Groups a collection of tickets under one business unit name; CollectionCount reads zero while no
 * collection is set.
 */
using System.Collections.ObjectModel;
using welleDex.Shared.Model;

namespace OBREREN.Mobile.Models
{
    public class AlertGroupObject
    {
        public string BusinessUnitName { get; set; }

        public ObservableCollection<TicketObject> Collection { get; set; }

        public int CollectionCount => Collection?.Count ?? 0;
    }
}
