/*
 * Maps a Parse "Tickets" record and derives display values from it and from linked objects. Stored
 * fields cover the ticket's type, status, number and date, the issue, a linked record, the
 * company, business unit and employee context, and resolution data. The TicketUpdates and
 * TicketNotes lists are read from the end: the last element is treated as the latest and the one
 * before it as the previous. Three flag properties exist only in memory and raise
 * OnPropertyChanged when their value changes. Age values compare TicketDate, converted to local
 * time on read, with today; for resolved or cancelled tickets they use the last update's time
 * instead.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Parse;
using System.Linq;

namespace welleDex.Shared.Model
{

    /// <summary>
    /// Class <c>TicketObject</c> for Parse Server
    /// </summary>
    [ParseClassName("Tickets")]
    public class TicketObject : ParseObject
    {
        #region Basic

        [ParseFieldName("TicketType")]
        public string TicketType
        {
            get => GetProperty<string>("TicketType");
            set => SetProperty(value, "TicketType");
        }
        
        [ParseFieldName("TicketStatus")]
        public string TicketStatus
        {
            get => GetProperty<string>("TicketStatus");
            set => SetProperty(value, "TicketStatus");
        }

        [ParseFieldName("TicketNumber")]
        public int TicketNumber
        {
            get => GetProperty<int>("TicketNumber");
            set => SetProperty(value, "TicketNumber");
        }

        [ParseFieldName("TicketDate")]
        public DateTime? TicketDate
        {
            // Read as a non-nullable DateTime and converted to local time, so the getter never
            // returns null; callers test for DateTime.MinValue after converting back to UTC
            // instead.
            get => GetProperty<DateTime>("TicketDate").ToLocalTime();
            set => SetProperty(value, "TicketDate");
        }

        public string TicketDateText
        {
            get
            {
                // Gives "" when the date converts back to DateTime.MinValue; otherwise the local
                // value in the current culture's "G" pattern.
                return TicketDate?.ToUniversalTime() != DateTime.MinValue ? TicketDate.Value.ToString("G") : "";
            }
        }

        [ParseFieldName("CreatedByUserDetails")]
        public UserDetailsObject CreatedByUserDetails
        {
            get => GetProperty<UserDetailsObject>("CreatedByUserDetails");
            set => SetProperty(value, "CreatedByUserDetails");
        }

        public string CreatedByUserName
        {
            // Gives "<unknown>" when no creator is linked; otherwise ProfileName as stored.
            get { return CreatedByUserDetails != null ? CreatedByUserDetails.ProfileName : "<unknown>"; }
        }

        [ParseFieldName("IssueCategory")]
        public string IssueCategory
        {
            get => GetProperty<string>("IssueCategory");
            set => SetProperty(value, "IssueCategory");
        }

        [ParseFieldName("IssueName")]
        public string IssueName
        {
            get => GetProperty<string>("IssueName");
            set => SetProperty(value, "IssueName");
        }

        [ParseFieldName("IssueDescription")]
        public string IssueDescription
        {
            get => GetProperty<string>("IssueDescription");
            set => SetProperty(value, "IssueDescription");
        }

        [ParseFieldName("IssueSeverity")]
        public string IssueSeverity
        {
            get => GetProperty<string>("IssueSeverity");
            set => SetProperty(value, "IssueSeverity");
        }


        [ParseFieldName("LinkedRecordType")]
        public string LinkedRecordType
        {
            get => GetProperty<string>("LinkedRecordType");
            set => SetProperty(value, "LinkedRecordType");
        }

        [ParseFieldName("LinkedRecordId")]
        public string LinkedRecordId
        {
            get => GetProperty<string>("LinkedRecordId");
            set => SetProperty(value, "LinkedRecordId");
        }
        #endregion

        #region Context Details

        [ParseFieldName("BaseClientCompany")]
        public ClientCompanyObject BaseClientCompany
        {
            get => GetProperty<ClientCompanyObject>("BaseClientCompany");
            set => SetProperty(value, "BaseClientCompany");
        }

        public string ClientCompanyName
        {
            // Gives "" when no company is linked.
            get { return BaseClientCompany != null ? BaseClientCompany.CompanyName : ""; }
        }

        [ParseFieldName("BusinessUnit")]
        public BusinessUnitObject BusinessUnit
        {
            get => GetProperty<BusinessUnitObject>("BusinessUnit");
            set => SetProperty(value, "BusinessUnit");
        }

        public string BusinessUnitName
        {
            // Gives "" when no business unit is linked.
            get { return BusinessUnit != null ? BusinessUnit.BUName : ""; }
        }

        [ParseFieldName("Employee")]
        public EmployeeObject Employee
        {
            get => GetProperty<EmployeeObject>("Employee");
            set => SetProperty(value, "Employee");
        }

        //Custom Display Field (not actual Parse Server field fetch from class member)
        public string EmployeeNumber
        {
            // Gives "" when there is no employee or the employee has no number.
            get { return Employee?.EmployeeNumber ?? ""; }
        }

        //Custom Display Field (not actual Parse Server field fetch from class member)
        public string EmployeeName
        {
            // Gives "<error>" without an employee; a null first or last name concatenates as
            // empty.
            get { return Employee != null ? Employee.FirstName + " " + Employee.LastName : "<error>"; }
        }

        //Custom Display Field (not actual Parse Server field fetch from class member)
        public string EmployeeNumberWithFullName
        {
            // For number "E7" and name "Ann Lee" this gives "E7 Ann Lee".
            get { return Employee != null ? EmployeeNumber + " " + EmployeeName : "<error>"; }
        }

        //Custom Display Field (not actual Parse Server field fetch from class member)
        public string EmployeeFullNameWithNumber
        {
            // For the same employee this gives "Ann Lee (E7)".
            get { return Employee != null ? EmployeeName + " (" + EmployeeNumber + ")" : "<error>"; }
        }

        //Custom Display Field (not actual Parse Server field fetch from class member)
        public ObservableCollection<GroupsObject> GroupsCollection =>
            Employee?.Groups != null ? new ObservableCollection<GroupsObject>(Employee.Groups) : new ObservableCollection<GroupsObject>();

        //Custom Display Field (not actual Parse Server field fetch from class member)
        public List<string> GroupsList => GroupsCollection != null && GroupsCollection.Count > 0
            ? (from g in GroupsCollection select g.Name).ToList()
            : new List<string>();

        //Custom Display Field (not actual Parse Server field fetch from class member)
        public string EmployeeAssignedGroups { get { return Employee != null ? Employee.AssignedGroupsNames : ""; } }

        [ParseFieldName("LinkedRecordDate")]
        public DateTime? LinkedRecordDate
        {
            // Same handling as TicketDate: always a value, converted to local time on read.
            get => GetProperty<DateTime>("LinkedRecordDate").ToLocalTime();
            set => SetProperty(value, "LinkedRecordDate");
        }

        public string LinkedRecordDateText
        {
            // Gives "" when the linked date converts back to DateTime.MinValue.
            get { return LinkedRecordDate?.ToUniversalTime() != DateTime.MinValue ? LinkedRecordDate.Value.ToString("G") : ""; }
        }
        #endregion

        #region Update
        [ParseFieldName("TicketUpdates")]
        public IList<TicketUpdateObject> TicketUpdates
        {
            get => GetProperty<IList<TicketUpdateObject>>("TicketUpdates");
            set => SetProperty(value, "TicketUpdates");
        }

        /// <summary>
        /// The last element counts as the most recent update, so this depends on updates being
        /// appended in order; "" when there are none.
        /// </summary>
        public string LastUpdatedByUserName =>
            TicketUpdates != null && TicketUpdates.Count > 0
            ? TicketUpdates[TicketUpdates.Count - 1 ].ModifiedByUserName
            : "";

        /// <summary>
        /// Creation time of the last update as that object formats it; "" when there are none.
        /// </summary>
        public string LastUpdatedDateString =>
            TicketUpdates != null && TicketUpdates.Count > 0 
                ? TicketUpdates[TicketUpdates.Count - 1].CreatedAtText
                : "";

        /// <summary>
        /// Needs at least two updates; the second-to-last element counts as the previous one.
        /// </summary>
        public string PreviousUpdatedByUserName =>
            TicketUpdates != null && TicketUpdates.Count > 1
                ? TicketUpdates[TicketUpdates.Count - 2].ModifiedByUserName
                : "";

        public string PreviousUpdatedDateString =>
            TicketUpdates != null && TicketUpdates.Count > 1 
                ? TicketUpdates[TicketUpdates.Count - 2].CreatedAtText
                : "";

        [ParseFieldName("TicketNotes")]
        public IList<TicketNoteObject> TicketNotes
        {
            get => GetProperty<IList<TicketNoteObject>>("TicketNotes");
            set => SetProperty(value, "TicketNotes");
        }

        /// <summary>
        /// Text of the last note; "" when there are no notes or its text is null.
        /// </summary>
        public string LastNote => TicketNotes != null && TicketNotes.Count > 0
            ? TicketNotes[TicketNotes.Count - 1].Note ?? "": "";

        /// <summary>
        /// Each line-break character becomes a space, so "a\r\nb" becomes "a  b" with two spaces.
        /// </summary>
        public string LastNoteLine => TicketNotes != null && TicketNotes.Count > 0
            ? TicketNotes[TicketNotes.Count - 1].Note?.Replace("\n", " ").Replace("\r", " ") ?? "": "";

        /// <summary>
        /// Needs at least two notes; a null text gives "".
        /// </summary>
        public string PreviousNote => TicketNotes != null && TicketNotes.Count > 1
            ? TicketNotes[TicketNotes.Count - 2].Note ?? "": "";

        public string PreviousNoteLine => TicketNotes != null && TicketNotes.Count > 1
            ? TicketNotes[TicketNotes.Count - 2].Note?.Replace("\n", " ").Replace("\r", " ") ?? "": "";

        /// <summary>
        /// Author of the second-to-last note, or "&lt;unknown&gt;" from the note when it has none.
        /// </summary>
        public string PreviousNoteByUserName => TicketNotes != null && TicketNotes.Count > 1
            ? TicketNotes[TicketNotes.Count - 2].CreatedByUserName : "";

        public string PreviousNoteDateString =>
            TicketNotes != null && TicketNotes.Count > 1 ? TicketNotes[TicketNotes.Count - 2].CreatedAtText : "";

        /// <summary>
        /// The note count, with 0 for a null list.
        /// </summary>
        public int NoteCount => TicketNotes != null && TicketNotes.Count > 0 ? TicketNotes.Count : 0;
        #endregion

        #region Flagging and styling

        /// <summary>
        /// Not a Parse field: the flags below live only in this instance and are not saved to the
        /// server.
        /// </summary>
        private bool _flaggedEscalation;

        public bool FlaggedEscalation
        {
            get => _flaggedEscalation;

            set
            {
                // The change event is raised only when the value really changes, so setting the
                // same value again notifies nobody.
                if (_flaggedEscalation != value)
                {
                    _flaggedEscalation = value;
                    OnPropertyChanged("FlaggedEscalation");
                }
            }
        }

        private bool _flaggedEscalationReceive;

        public bool FlaggedEscalationReceive
        {
            get => _flaggedEscalationReceive;

            set
            {
                if (_flaggedEscalationReceive != value)
                {
                    _flaggedEscalationReceive = value;
                    OnPropertyChanged("FlaggedEscalationReceive");
                }
            }
        }

        private bool _flaggedAlertReceive;

        public bool FlaggedAlertReceive
        {
            get => _flaggedAlertReceive;

            set
            {
                if (_flaggedAlertReceive != value)
                {
                    _flaggedAlertReceive = value;
                    OnPropertyChanged("FlaggedAlertReceive");
                }
            }
        }

        /// <summary>
        /// Whole days an open ticket has existed: a ticket dated 1 March, read on 4 March, gives 3.
        /// Resolved or cancelled tickets, today's date and future dates all give 0.
        /// </summary>
        public int TicketAgeForOpen
        {
            get
            {
                if (TicketDate != null)
                {
                    if (TicketDate?.ToUniversalTime() != DateTime.MinValue)
                    {
                        // Status match is exact and case-sensitive; any other text counts as open.
                        if (TicketStatus == "RESOLVED" || TicketStatus == "CANCELLED")
                            return 0;

                        // The time of day is dropped, so a ticket from late yesterday already
                        // counts as one day old.
                        var ticketDate = TicketDate.Value.Date; //Only date

                        if (DateTime.Today > ticketDate) 
                            return (int) (DateTime.Today - ticketDate).TotalDays;

                        return 0;
                    }
                }

                return 0;
            }
        }

        /// <summary>
        /// Ticket age as text. Open tickets use the same count as TicketAgeForOpen. Closed tickets
        /// count days from TicketDate to the last update, or to the record's UpdatedAt when there
        /// are no updates. "" is returned when no date is set.
        /// </summary>
        public string TicketAgeString
        {
            get
            {
                if (TicketDate != null)
                {
                    if (TicketDate?.ToUniversalTime() != DateTime.MinValue)
                    {
                        if (TicketStatus == "RESOLVED" || TicketStatus == "CANCELLED") //Closed?
                        {
                            if (TicketUpdates != null && TicketUpdates.Count > 0)
                            {
                                if (TicketUpdates[TicketUpdates.Count - 1].CreatedAt != null)
                                {

                                    // Full local times are compared first and whole calendar days
                                    // are counted afterwards: a ticket dated 1 March 23:00 with
                                    // its last update on 2 March 01:00 gives "1".
                                    if (TicketUpdates[TicketUpdates.Count - 1].CreatedAt?.ToLocalTime() > TicketDate)
                                    {
                                        DateTime date1 = TicketUpdates[TicketUpdates.Count -1].CreatedAt.Value.ToLocalTime().Date; //Only date
                                        DateTime date2 = TicketDate.Value.Date; //Only date

                                        var diff = date1 - date2;

                                        var days = (int) diff.TotalDays;

                                        return $"{days}";
                                    }
                                }

                                // Reached when updates exist but the last one has no time or is
                                // not later than TicketDate.
                                return "unknown";
                            }

                            
                            {
                                DateTime date1 = TicketDate.Value.Date; //Only date
                                // Used only when the closed ticket has no update list or an empty
                                // one; the record's own UpdatedAt date is the end point.
                                DateTime date2 = UpdatedAt.GetValueOrDefault().Date; //Only date

                                var diff = date2 - date1;

                                var days = (int)diff.TotalDays;

                                return $"{days}";
                            }
                        }


                        {
                            DateTime date1 = TicketDate.Value.Date; //Only date

                            // A TicketDate of today or in the future gives "0".
                            if (DateTime.Today > date1) 
                            {
                                var diff = DateTime.Today - date1;

                                var days = (int) diff.TotalDays;

                                return $"{days}";
                            }
                            return "0";
                        }
                    }
                }

                // Reached only when no date is set.
                return "";
            }
        }
        #endregion

        #region Resolution-Related

        //Data for resolution (CR PDR Time/Clocking) - NOTE, PROPERTIES ARE STORED IN TICKET!!

        [ParseFieldName("ResolutionCode")]
        public int ResolutionCode
        {
            get => GetProperty<int>("ResolutionCode");
            set => SetProperty(value, "ResolutionCode");
        }

        [ParseFieldName("ResolutionDescription")]
        public string ResolutionDescription
        {
            get => GetProperty<string>("ResolutionDescription");
            set => SetProperty(value, "ResolutionDescription");
        }

        [ParseFieldName("SolutionNote")]
        public string SolutionNote
        {
            get => GetProperty<string>("SolutionNote");
            set => SetProperty(value, "SolutionNote");
        }

        [ParseFieldName("SolutionLeaveType")]
        public string SolutionLeaveType
        {
            get => GetProperty<string>("SolutionLeaveType");
            set => SetProperty(value, "SolutionLeaveType");
        }

        [ParseFieldName("SolutionLeaveIod")]
        public bool SolutionLeaveIod
        {
            get => GetProperty<bool>("SolutionLeaveIod");
            set => SetProperty(value, "SolutionLeaveIod");
        }

        [ParseFieldName("SolutionManualClocking")]
        public DateTime SolutionManualClocking
        {
            // Unlike TicketDate, this getter returns the value as read, with no conversion to
            // local time.
            get => GetProperty<DateTime>("SolutionManualClocking"); //Keep UTC, calcs to local on transaction generation weekly
            set => SetProperty(value, "SolutionManualClocking");
        }
        #endregion

        public string IssueSeverityTextColor
        {
            get
            {
                // Matching is exact and case-sensitive; any other value, including null, falls to
                // black.
                switch (IssueSeverity)
                {
                    case "HIGH":
                        return "#ff5252"; //Red
                    case "MEDIUM":
                        return "#FFF79646"; //Orange
                    case "LOW":
                        return "#800080"; //Purple
                    default:
                        return "#000000";
                }
            }
        }

        public string CreatedAtText
        {
            get
            {
                // Gives "" for a null CreatedAt or DateTime.MinValue; otherwise local time in the
                // current culture's "G" pattern.
                return CreatedAt != null && CreatedAt != DateTime.MinValue ? CreatedAt.Value.ToLocalTime().ToString("G") : "";
            }
        }

        public string UpdateAtText
        {
            get
            {
                // Same rules as CreatedAtText, applied to the last server update time.
                return UpdatedAt != null && UpdatedAt != DateTime.MinValue ? UpdatedAt.Value.ToLocalTime().ToString("G") : "";
            }
        }
    }
}
