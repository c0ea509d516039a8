/*
 * Maps a Parse "TicketsNotes" record: a note's text, the ticket it belongs to and the author's
 * user details. It also builds display strings for the author and the creation time.
 */
using System;
using Parse;

namespace welleDex.Shared.Model
{
    [ParseClassName("TicketsNotes")]
    public class TicketNoteObject : ParseObject
    {
        [ParseFieldName("Ticket")]
        public TicketObject Ticket
        {
            get => GetProperty<TicketObject>("Ticket");
            set => SetProperty(value, "Ticket");
        }

        [ParseFieldName("Note")]
        public string Note
        {
            get => GetProperty<string>("Note");
            set => SetProperty(value, "Note");
        }

        [ParseFieldName("CreatedByUserDetails")]
        public UserDetailsObject CreatedByUserDetails
        {
            get => GetProperty<UserDetailsObject>("CreatedByUserDetails");
            set => SetProperty(value, "CreatedByUserDetails");
        }

        public string CreatedByUserName
        {
            // Gives "<unknown>" when no author is linked; otherwise the author's ProfileName as
            // stored, which can itself be null.
            get { return CreatedByUserDetails != null ? CreatedByUserDetails.ProfileName : "<unknown>"; }
        }

        public string CreatedAtText
        {
            get
            {
                // A null CreatedAt or DateTime.MinValue gives ""; otherwise local time in the
                // current culture's "G" pattern (short date plus long time).
                return CreatedAt != null && CreatedAt != DateTime.MinValue
                    ? CreatedAt.Value.ToLocalTime().ToString("G")
                    : "";
            }
        }
    }
}
