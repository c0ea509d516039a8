/*
 * Maps one row of the TicketsUpdates Parse class, which records a ticket's change from
 * OldTicketStatus to NewTicketStatus and the user who made it. Two read-only display strings are
 * derived from the stored user pointer and the object's creation time.
 */
using System;
using Parse;

namespace welleDex.Shared.Model
{
    [ParseClassName("TicketsUpdates")]
    public class TicketUpdateObject : ParseObject
    {
        [ParseFieldName("Ticket")]
        public TicketObject Ticket
        {
            get { return GetProperty<TicketObject>(nameof(Ticket)); }
            set { SetProperty(value, nameof(Ticket)); }
        }

        [ParseFieldName("OldTicketStatus")]
        public string OldTicketStatus
        {
            get { return GetProperty<string>(nameof(OldTicketStatus)); }
            set { SetProperty(value, nameof(OldTicketStatus)); }
        }

        [ParseFieldName("NewTicketStatus")]
        public string NewTicketStatus
        {
            get { return GetProperty<string>(nameof(NewTicketStatus)); }
            set { SetProperty(value, nameof(NewTicketStatus)); }
        }

        [ParseFieldName("ModifiedByUserDetails")]
        public UserDetailsObject ModifiedByUserDetails
        {
            get { return GetProperty<UserDetailsObject>(nameof(ModifiedByUserDetails)); }
            set { SetProperty(value, nameof(ModifiedByUserDetails)); }
        }

        /// <summary>
        /// Falls back to the literal "&lt;unknown&gt;" only when no user pointer is set. A linked
        /// user whose ProfileName is null still yields null.
        /// </summary>
        public string ModifiedByUserName => ModifiedByUserDetails != null ? ModifiedByUserDetails.ProfileName : "<unknown>";

        public string CreatedAtText
        {
            get
            {
                // The null check covers objects that have no creation time yet, such as unsaved
                // ones. Both that case and DateTime.MinValue show an empty string. Otherwise the
                // time is converted to local time and formatted with "G", the current culture's
                // short date plus long time.
                return CreatedAt != null && CreatedAt != DateTime.MinValue ? CreatedAt.Value.ToLocalTime().ToString("G") : "";
            }
        }
    }
}
