/*
 * Holds the settings that a screen or job passes to the data services to describe which records to
 * fetch, and raises PropertyChanged so bound views refresh. ViewQuerySelectionObject carries a
 * user and company override, sorting, a row cap, free-form equality filters, date and status
 * flags, and collections of business units, employees, devices and groups. Its Filtered...
 * properties turn those collections into sorted, comma-joined text for display.
 * UserDetailsDataService reads OverrideWithUser, CompanyToFilterWith, SortField, SortDescending,
 * FetchLimit and Filters. ViewQuerySelectionGroup gathers several selections under one title.
 */
using System.ComponentModel;
using welleDex.Shared.Model;
using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace welleDex.Shared.DataService
{
    /// <summary>
    /// Chooses whether archived records are left out, mixed in, or returned alone; a new selection
    /// starts at Exclude.
    /// </summary>
    public enum QueryArchivedLevel
    {
        Exclude,
        IncludeAll,
        OnlyArchived
    }

    /// <summary>
    /// Describes one extra equality condition; UserDetailsDataService matches FieldName against
    /// FieldValue and reads no other member.
    /// </summary>
    public class ViewQueryFilterFields
    {
        public string FieldName { get; set; }
        public string FieldValue { get; set; }
        public string FieldValuePartial { get; set; }
        public int FieldValueInt32 { get; set; }
        public object FieldValueObject { get; set; }
    }

    /// <summary>
    /// The setters fall into two groups: some raise PropertyChanged on every assignment, even when
    /// the value is unchanged, while the rest raise it only when the new value differs by the !=
    /// comparison.
    /// </summary>
    public class ViewQuerySelectionObject : INotifyPropertyChanged
    {
        bool overRideForJobServer;
        /// <summary>
        /// When set, the data service uses this user instead of the signed-in one to choose the
        /// company.
        /// </summary>
        UserDetailsObject overrideWithUser;

        string itemTitle, itemDescription, itemGroup;
        /// <summary>
        /// Starts as empty rather than null because the data service skips sorting only when this
        /// field equals the empty string.
        /// </summary>
        string sortField = string.Empty;

        int fetchLimit;
        bool sortDescending, _enableCustomQuery;

        ViewQueryFilterFields[] filters;

        /// <summary>
        /// Defaults to Exclude, so archived records stay out unless a caller opts in.
        /// </summary>
        QueryArchivedLevel filterArchived = QueryArchivedLevel.Exclude;

        bool filterCurrentMonth, filterCurrentWeek, filterToday;
        int filterDays;

        DateTime? _filterStartDate;
        DateTime? _filterEndDate;

        string queryScope;
        /// <summary>
        /// When set, takes priority over both the acting user's impersonated company and base
        /// company in the data service.
        /// </summary>
        ClientCompanyObject _companyToFilterWith;
        string _filterEmployeeId;
        EmployeeObject _filterEmployee;
        FinancialPeriodObject _filterFinancePeriod;

        bool _filterActiveOnly;
        /// <summary>
        /// Backs FilterInActiveOnly and is independent of _filterActiveOnly, so setting one flag
        /// does not clear the other.
        /// </summary>
        bool _filterNonActiveOnly;
        bool _overrideBusinessUnitDefaults;
        bool _overrideCompanyDefaults;

        ObservableCollection<BusinessUnitObject> _filterByBusinessUnits;
        ObservableCollection<EmployeeObject> _filterByEmployees;
        ObservableCollection<DeviceDetailsObject> _filterByDeviceNames;
        ObservableCollection<GroupsObject> _filterByGroups;
        ObservableCollection<GroupsObject> _filterByMustHaveGroups;


        /// <summary>
        /// Raises the event on every set, changed or not, like the other setters without an
        /// equality check.
        /// </summary>
        public bool OverRideForJobServer
        {
            get { return overRideForJobServer; }
            set
            {
                overRideForJobServer = value;
                OnPropertyChanged("OverRideForJobServer");
            }
        }

        public UserDetailsObject OverrideWithUser
        {
            get { return overrideWithUser; }
            set
            {
                // Notifies only when the stored reference differs from the new one.
                if (overrideWithUser != value)
                {
                    overrideWithUser = value;
                    OnPropertyChanged("OverrideWithUser");
                }
            }
        }

        public string ItemTitle
        {
            get { return itemTitle; }
            set
            {
                itemTitle = value;
                OnPropertyChanged("ItemTitle");
            }
        }

        public string ItemDescription
        {
            get { return itemDescription; }
            set
            {
                itemDescription = value;
                OnPropertyChanged("ItemDescription");
            }
        }

        public string ItemGroup
        {
            get { return itemGroup; }
            set
            {
                itemGroup = value;
                OnPropertyChanged("ItemGroup");
            }
        }

        /// <summary>
        /// When this is zero, the default, or below zero, UserDetailsDataService caps results at
        /// 10000 rows; a positive value is passed to the query as its limit.
        /// </summary>
        public int FetchLimit
        {
            get { return fetchLimit; }
            set
            {
                fetchLimit = value;
                OnPropertyChanged("FetchLimit");
            }
        }

        public bool SortDescending
        {
            get { return sortDescending; }
            set
            {
                sortDescending = value;
                OnPropertyChanged("SortDescending");
            }
        }

        public string SortField
        {
            get { return sortField; }
            set
            {
                sortField = value;
                OnPropertyChanged("SortField");
            }
        }

        public bool EnableCustomQuery
        {
            get { return _enableCustomQuery; }
            set
            {
                if (_enableCustomQuery != value)
                {
                    _enableCustomQuery = value;
                    OnPropertyChanged("EnableCustomQuery");
                }
            }
        }

        /// <summary>
        /// Replacing the array raises the event, but changing its elements in place does not.
        /// </summary>
        public ViewQueryFilterFields[] Filters
        {
            get { return filters; }
            set
            {
                filters = value;
                OnPropertyChanged("Filters");
            }
        }

        public QueryArchivedLevel FilterArchived
        {
            get { return filterArchived; }
            set
            {
                filterArchived = value;
                OnPropertyChanged("FilterArchived");
            }
        }

        public bool FilterCurrentMonth
        {
            get { return filterCurrentMonth; }
            set
            {
                filterCurrentMonth = value;
                OnPropertyChanged("FilterCurrentMonth");
            }
        }

        public bool FilterCurrentWeek
        {
            get { return filterCurrentWeek; }
            set
            {
                filterCurrentWeek = value;
                OnPropertyChanged("FilterCurrentWeek");
            }
        }

        public bool FilterToday
        {
            get { return filterToday; }
            set
            {
                filterToday = value;
                OnPropertyChanged("FilterToday");
            }
        }

        public int FilterDays
        {
            get { return filterDays; }
            set
            {
                filterDays = value;
                OnPropertyChanged("FilterDays");
            }
        }

        public DateTime? FilterStartDate
        {
            get { return _filterStartDate; }
            set
            {
                if (_filterStartDate != value)
                {
                    _filterStartDate = value;
                    OnPropertyChanged("FilterStartDate");
                }
            }
        }

        public DateTime? FilterEndDate
        {
            get { return _filterEndDate; }
            set
            {
                if (_filterEndDate != value)
                {
                    _filterEndDate = value;
                    OnPropertyChanged("FilterEndDate");
                }
            }
        }

        public string QueryScope
        {
            get { return queryScope; }
            set
            {
                queryScope = value;
                OnPropertyChanged("QueryScope");
            }
        }

        public ClientCompanyObject CompanyToFilterWith
        {
            get { return _companyToFilterWith; }
            set
            {
                if (_companyToFilterWith != value)
                {
                    _companyToFilterWith = value;
                    OnPropertyChanged("CompanyToFilterWith");
                }
            }
        }

        public string FilterEmployeeId
        {
            get { return _filterEmployeeId; }
            set
            {
                if (_filterEmployeeId != value)
                {
                    _filterEmployeeId = value;
                    OnPropertyChanged("FilterEmployeeId");
                }
            }
        }

        public EmployeeObject FilterEmployee
        {
            get { return _filterEmployee; }
            set
            {
                if (_filterEmployee != value)
                {
                    _filterEmployee = value;
                    OnPropertyChanged("FilterEmployee");
                }
            }
        }

        public FinancialPeriodObject FilterFinancePeriod
        {
            get { return _filterFinancePeriod; }
            set
            {
                if (_filterFinancePeriod != value)
                {
                    _filterFinancePeriod = value;
                    OnPropertyChanged("FilterFinancePeriod");
                }
            }
        }

        public bool FilterActiveOnly
        {
            get { return _filterActiveOnly; }
            set
            {
                if (_filterActiveOnly != value)
                {
                    _filterActiveOnly = value;
                    OnPropertyChanged("FilterActiveOnly");
                }
            }
        }

        /// <summary>
        /// The public name differs from the backing field, and the event carries the public name,
        /// so bindings must use FilterInActiveOnly.
        /// </summary>
        public bool FilterInActiveOnly
        {
            get { return _filterNonActiveOnly; }
            set
            {
                if (_filterNonActiveOnly != value)
                {
                    _filterNonActiveOnly = value;
                    OnPropertyChanged("FilterInActiveOnly");
                }
            }
        }

        /// <summary>
        /// Swapping the collection notifies only FilterByBusinessUnits. FilteredBusinessUnitNames
        /// raises no event of its own, and adding or removing items notifies nothing on this
        /// object, so a view that shows the names must refresh them itself.
        /// </summary>
        public ObservableCollection<BusinessUnitObject> FilterByBusinessUnits
        {
            get { return _filterByBusinessUnits; }
            set
            {
                if (_filterByBusinessUnits != value)
                {
                    _filterByBusinessUnits = value;
                    OnPropertyChanged("FilterByBusinessUnits");
                }
            }
        }

        /// <summary>
        /// Builds display text from the selected business units. It returns an empty string for
        /// null or no items, the single name unchanged for one item, and otherwise the names sorted
        /// and joined with ", ". Example: North and Alpha give "Alpha, North".
        /// </summary>
        public string FilteredBusinessUnitNames
        {
            get
            {
                if (FilterByBusinessUnits != null)
                {
                    if (FilterByBusinessUnits.Count == 1)
                        return FilterByBusinessUnits[0].BUName;
                    else if (FilterByBusinessUnits.Count > 1)
                    {
                        // Sorts a copy, so the order of the bound collection is left untouched.
                        var sortedItems = FilterByBusinessUnits.OrderBy(x => x.BUName).ToList();
                        string retval = "";
                        for (int i = 0; i < sortedItems.Count; i++)
                        {
                            if (i == 0)
                                retval = sortedItems[i].BUName;
                            else
                            {
                                BusinessUnitObject bu = sortedItems[i];
                                retval = retval + ", " + bu.BUName;
                            }
                        }

                        return retval;
                    }
                    else
                        return "";
                }
                else
                    return "";
            }
        }

        public ObservableCollection<EmployeeObject> FilterByEmployees
        {
            get { return _filterByEmployees; }
            set
            {
                if (_filterByEmployees != value)
                {
                    _filterByEmployees = value;
                    OnPropertyChanged("FilterByEmployees");
                }
            }
        }

        /// <summary>
        /// Follows the same pattern as FilteredBusinessUnitNames, keyed on
        /// EmployeeNumberWithFullName. The sort is by string, so "100 X" comes before "20 Y" even
        /// though 20 is smaller.
        /// </summary>
        public string FilteredByEmployeesNames
        {
            get
            {
                if (FilterByEmployees != null)
                {
                    if (FilterByEmployees.Count == 1)
                        return FilterByEmployees[0].EmployeeNumberWithFullName;
                    else if (FilterByEmployees.Count > 1)
                    {
                        var sortedItems = FilterByEmployees.OrderBy(x => x.EmployeeNumberWithFullName).ToList();
                        string retval = "";
                        for (int i = 0; i < sortedItems.Count; i++)
                        {
                            if (i == 0)
                                retval = sortedItems[i].EmployeeNumberWithFullName;
                            else
                            {
                                EmployeeObject e = sortedItems[i];
                                retval = retval + ", " + e.EmployeeNumberWithFullName;
                            }
                        }

                        return retval;
                    }
                    else
                        return "";
                }
                else
                    return "";
            }
        }

        public ObservableCollection<DeviceDetailsObject> FilterByDeviceNames
        {
            get { return _filterByDeviceNames; }
            set
            {
                if (_filterByDeviceNames != value)
                {
                    _filterByDeviceNames = value;
                    OnPropertyChanged("FilterByDeviceNames");
                }
            }
        }

        /// <summary>
        /// Raised by every setter with the property's public name.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Public so callers can raise the event for derived properties, such as the Filtered...
        /// texts, which have no setter. Copying the delegate to a local first means an unsubscribe
        /// on another thread between the check and the call cannot leave a null delegate to invoke.
        /// </summary>
        public void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        public bool OverrideBusinessUnitDefaults
        {
            get { return _overrideBusinessUnitDefaults; }
            set
            {
                if (_overrideBusinessUnitDefaults != value)
                {
                    _overrideBusinessUnitDefaults = value;
                    OnPropertyChanged("OverrideBusinessUnitDefaults");
                }
            }
        }

        public bool OverrideCompanyDefaults
        {
            get { return _overrideCompanyDefaults; }
            set
            {
                if (_overrideCompanyDefaults != value)
                {
                    _overrideCompanyDefaults = value;
                    OnPropertyChanged("OverrideCompanyDefaults");
                }
            }
        }

        public ObservableCollection<GroupsObject> FilterByGroups
        {
            get { return _filterByGroups; }
            set
            {
                if (_filterByGroups != value)
                {
                    _filterByGroups = value;
                    OnPropertyChanged("FilterByGroups");
                }
            }
        }

        public ObservableCollection<GroupsObject> FilterByMustHaveGroups
        {
            get { return _filterByMustHaveGroups; }
            set
            {
                if (_filterByMustHaveGroups != value)
                {
                    _filterByMustHaveGroups = value;
                    OnPropertyChanged("FilterByMustHaveGroups");
                }
            }
        }

        /// <summary>
        /// Follows the same pattern as FilteredBusinessUnitNames for required groups, with no
        /// prefix; for example, D and C give "C, D".
        /// </summary>
        public string FilteredByMustHaveGroupNames
        {
            get
            {
                if (FilterByMustHaveGroups != null)
                {
                    if (FilterByMustHaveGroups.Count == 1)
                        return FilterByMustHaveGroups[0].Name;
                    else if (FilterByMustHaveGroups.Count > 1)
                    {
                        var sortedItems = FilterByMustHaveGroups.OrderBy(x => x.Name).ToList();
                        string retval = "";
                        for (int i = 0; i < sortedItems.Count; i++)
                        {
                            if (i == 0)
                                retval = sortedItems[i].Name;
                            else
                            {
                                GroupsObject group = sortedItems[i];
                                retval = retval + ", " + group.Name;
                            }
                        }

                        return retval;
                    }
                    else
                        return "";
                }
                else
                    return "";
            }
        }

        /// <summary>
        /// Combines both group lists into one sentence, listing the "any" groups first and then the
        /// "must have" groups after ", AND". Examples: any {B, A} with must {C} gives "In ANY of:
        /// A, B, AND In C"; any {A} with must {D, C} gives "A, AND In ALL of: C, D"; must {C} alone
        /// gives "C".
        /// </summary>
        public string FilteredGroupNames
        {
            get
            {
                string retval = "";

                if (FilterByGroups != null)
                {
                    if (FilterByGroups.Count == 1)
                        retval = FilterByGroups[0].Name;
                    else if (FilterByGroups.Count > 1)
                    {
                        var sortedItems = FilterByGroups.OrderBy(x => x.Name).ToList();
                        // The prefix is added only for two or more groups; a single group yields
                        // its bare name.
                        retval = "In ANY of: ";
                        for (int i = 0; i < sortedItems.Count; i++)
                        {
                            if (i == 0)
                            {
                                GroupsObject group = sortedItems[i];
                                retval += group.Name;
                            }
                            else
                            {
                                GroupsObject group = sortedItems[i];
                                retval = retval + ", " + group.Name;
                            }
                        }
                    }
                }

                if (FilterByMustHaveGroups != null)
                {
                    if (FilterByMustHaveGroups.Count == 1)
                    {
                        // Tests the text built so far rather than FilterByGroups, so a null or
                        // empty any-list produces no leading ", AND".
                        if (!string.IsNullOrEmpty(retval))
                            retval = retval + ", AND In " + FilterByMustHaveGroups[0].Name;
                        else
                            retval = FilterByMustHaveGroups[0].Name;
                    }
                    else if (FilterByMustHaveGroups.Count > 1)
                    {
                        var sortedItems = FilterByMustHaveGroups.OrderBy(x => x.Name).ToList();
                        if (!string.IsNullOrEmpty(retval))
                            retval = retval + ", AND In ALL of: ";
                        else
                            retval = "In ALL of: ";
                        
                        // The first name is appended with no separator because the prefix already
                        // ends in a space; each later name is joined with ", ".
                        for (int i = 0; i < sortedItems.Count; i++)
                        {
                            if (i == 0)
                            {
                                GroupsObject group = sortedItems[i];
                                retval += group.Name;
                            }
                            else
                            {
                                GroupsObject group = sortedItems[i];
                                retval = retval + ", " + group.Name;
                            }
                        }
                    }
                }

                return retval;
            }
        }
    }

    /// <summary>
    /// Groups several selections under one title, such as the header of a grouped list.
    /// </summary>
    public class ViewQuerySelectionGroup 
    {
        public string ItemTitle { get; set; }
        public ObservableCollection<ViewQuerySelectionObject> QueryItems { get; set; }

        public ViewQuerySelectionGroup(string name, IEnumerable<ViewQuerySelectionObject> queryItems)
        {
            this.ItemTitle = name;
            // Copies the given items into a new collection, so later changes to the source
            // sequence do not show up here; passing null throws from the collection constructor.
            this.QueryItems = new ObservableCollection<ViewQuerySelectionObject>(queryItems);
        }

        public override string ToString()
        {
            // Returns the title, so a control that shows the object as text displays it.
            return this.ItemTitle;
        }
    }
}
