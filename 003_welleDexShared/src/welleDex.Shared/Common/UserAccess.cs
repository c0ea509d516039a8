/*
 * Holds the signed-in user's session for the app. It loads the user's details record through a
 * data service, decides whether the login is usable, and then answers permission questions from
 * the permission lists on that record. PerformLoginAsync authenticates the user. CheckUserValid
 * then loads the details through FetchPermissions and sets LoggedIn and AccountLocked. Every
 * permission check, module flag and collection property afterwards reads the single UserDetails
 * object loaded this way, using the impersonated company, or the user's own company as a fallback,
 * to pick which permissions apply. Logout clears the Parse session and drops UserDetails, after
 * which members that read UserDetails directly throw NullReferenceException.
 */
using Parse;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

#nullable disable
namespace welleDex.Shared.Common
{
  /// <summary>
  /// Single shared instance, so every caller sees the same user. A change made in one place, such
  /// as ImpersonatedCompany, is visible everywhere.
  /// </summary>
  public sealed class UserAccess : INotifyPropertyChanged
  {
    /// <summary>
    /// Lazy&lt;T&gt; with its default thread-safety mode runs the private constructor at most once,
    /// on the first read of Instance, even when several threads read it at the same time.
    /// </summary>
    private static readonly Lazy<UserAccess> lazy = new Lazy<UserAccess>(() => new UserAccess());
    /// <summary>
    /// Static and shared by all uses of the class. It is only assigned in the constructor, and only
    /// when it is not already set.
    /// </summary>
    private static Interfaces.IUserDetailsDataService dataService;

    public static UserAccess Instance => UserAccess.lazy.Value;

    /// <summary>
    /// Empty until CheckUserValid copies ProfileLogin into it after a successful fetch.
    /// SetDefaultPermissions does not reset it.
    /// </summary>
    public string UserName { get; private set; } = "";

    /// <summary>
    /// Private, so the only instance is the one handed out by Instance.
    /// </summary>
    private UserAccess()
    {
      if (UserAccess.dataService != null)
        return;
      UserAccess.dataService = new DataService.UserDetailsDataService();
    }

    /// <summary>
    /// Null before the first successful FetchPermissions, and null again after
    /// SetDefaultPermissions or Logout. Members that dereference it directly throw
    /// NullReferenceException in those states.
    /// </summary>
    public Model.UserDetailsObject UserDetails { get; private set; }

    /// <summary>
    /// The company the user belongs to, as opposed to the one currently being worked in.
    /// FetchPermissions uses it as the starting ImpersonatedCompany.
    /// </summary>
    public Model.ClientCompanyObject UserClientCompany
    {
      get => this.UserDetails.BaseClientCompany;
    }

    public Model.ClientCompanyObject ImpersonatedCompany
    {
      get => this.UserDetails.ImpersonatedCompany;
      // Writes straight through to the loaded details record. It neither recomputes
      // BusinessUnitCountAll nor raises PropertyChanged, so those follow only when
      // UpdateBusinessUnitCounts and OnPropertyChanged are called separately.
      set
      {
        // Leaves the record untouched when the new value equals the current one under ==.
        if (this.UserDetails.ImpersonatedCompany == value)
          return;
        this.UserDetails.ImpersonatedCompany = value;
      }
    }

    public bool ModuleStudents
    {
      get
      {
        // The company being worked in wins, and the user's own company is the fallback; with
        // neither set, the module counts as off. Example: impersonating a company whose
        // ModuleStudents is false returns false, even if the user's own company has it on.
        Model.ClientCompanyObject clientCompanyObject = this.ImpersonatedCompany ?? this.UserClientCompany;
        return clientCompanyObject != null && clientCompanyObject.ModuleStudents;
      }
    }

    public bool ModuleTimeAndAttendance
    {
      get
      {
        // Same company resolution as ModuleStudents, applied to the time-and-attendance flag.
        Model.ClientCompanyObject clientCompanyObject = this.ImpersonatedCompany ?? this.UserClientCompany;
        return clientCompanyObject != null && clientCompanyObject.ModuleTimeAndAttendance;
      }
    }

        public System.Collections.Generic.List<Model.ClientCompanyObject> AllowedCompanies
        {
          get
          {
            // Returns a new list on each call, or null when the record has no list, so callers
            // must check for null. Changing the returned list does not change UserDetails.
            return this.UserDetails.AllowedCompanies?.ToList<Model.ClientCompanyObject>();
          }
        }

        public ObservableCollection<Model.BusinessUnitObject> AllowedBusinessUnits
        {
          get
          {
            // An absent list yields an empty collection rather than null, so bindings always get
            // an object. Each read builds a new collection, so items added to it are not stored on
            // UserDetails.
            if (this.UserDetails.AllowedBusinessUnits == null)
              return new ObservableCollection<Model.BusinessUnitObject>();

            return new ObservableCollection<Model.BusinessUnitObject>(this.UserDetails.AllowedBusinessUnits);
          }
        }

        /// <summary>
        /// Marked obsolete. It returns the same contents as AllowedBusinessUnits, built the same
        /// way.
        /// </summary>
        [Obsolete("Depreciated from 1.8.0")]
        public ObservableCollection<Model.BusinessUnitObject> AllowedBusinessUnitsForCompanies
        {
          get
          {
            if (this.UserDetails.AllowedBusinessUnits == null)
              return new ObservableCollection<Model.BusinessUnitObject>();

            return new ObservableCollection<Model.BusinessUnitObject>(this.UserDetails.AllowedBusinessUnits);
          }
        }

        public System.Collections.Generic.List<Model.UserBusinessUnitPermissionsObject> AllowedBusinessUnitsPermissionsForCurrentCompany
        {
          get
          {
            // Null when the record has no such list. AllowedBusinessUnitCountForModule and
            // AllowedBusinessUnitNamesForModule run LINQ on this value directly, so a null here
            // makes them throw ArgumentNullException.
            return this.UserDetails.AllowedBusinessUnitsPermissionsForCurrentCompany?.ToList<Model.UserBusinessUnitPermissionsObject>();
          }
        }

    /// <summary>
    /// Set by UpdateBusinessUnitCounts from the impersonated company's business units. It is
    /// publicly settable, and it only reflects the company in use until either the value or the
    /// company changes.
    /// </summary>
    public int BusinessUnitCountAll { get; set; }

    /// <summary>
    /// Declared async void, so callers cannot await it, and control returns to them once the save
    /// is under way. Any error, including one raised while building the record, is only logged.
    /// </summary>
    public async void LoginAddHistory(string deviceName, string deviceType, string appVersion)
    {
      try
      {
        // LoginDateTime uses local time, unlike the UTC LastSeenDate stamps written in
        // PushAddClientDevice. ParseUser.CurrentUser must be non-null, or reading its ObjectId
        // throws and the catch below logs it.
        await new Model.UserLoginHistoryObject()
        {
          BaseClientCompany = this.UserClientCompany,
          LoginUser = ParseUser.CurrentUser,
          UserId = ParseUser.CurrentUser.ObjectId,
          LoginUserDetails = this.UserDetails,
          LoginDateTime = new DateTime?(DateTime.Now),
          DeviceName = deviceName,
          AppVersion = appVersion,
          DeviceType = deviceType
        }.SaveAsync();
      }
      catch (Exception ex)
      {
        AppLogger.Default.Log(LogLevelType.Error, "Login History Error: " + ex.Message + ", stack = " + ex.StackTrace);
      }
    }

        public ObservableCollection<Model.PushClientObject> PushClients
        {
          get
          {
            // Same copy behaviour as AllowedBusinessUnits: empty when the list is absent,
            // otherwise a fresh collection on each read.
            if (this.UserDetails.PushClients == null)
              return new ObservableCollection<Model.PushClientObject>();
            
            return new ObservableCollection<Model.PushClientObject>(this.UserDetails.PushClients);
          }
        }

        /// <summary>
        /// Registers this device under a fixed provider name. userId is passed through as the
        /// device identifier that PushAddClientDevice matches on.
        /// </summary>
        public void SaveOneSignalId(string userId, string pushToken)
        {
          PushAddClientDevice("OneSignal", userId, pushToken);
        }

    /// <summary>
    /// Keeps one push-client entry per provider and device pair. A matching entry gets a fresh
    /// token and timestamp and is saved on its own; otherwise a new entry is appended to the user's
    /// details and the details record is saved. Neither SaveAsync is awaited, so the method returns
    /// before the saves finish and does not see their errors.
    /// </summary>
    public void PushAddClientDevice(string pushProvider, string deviceIdentifier, string pushToken)
    {
      System.Collections.Generic.List<Model.PushClientObject> pushClients = this.UserDetails.PushClients != null ? this.UserDetails.PushClients.ToList<Model.PushClientObject>() : new System.Collections.Generic.List<Model.PushClientObject>();
      if (pushClients.Count > 0)
      {
        bool deviceFound = false;
        // The loop stops at the first entry where both DeviceId and Provider match, so later
        // duplicates are left alone. Example: with entries (P, d1) and (P, d2), a call for (P, d2)
        // updates only the second, while a call for (Q, d1) matches neither and adds a new entry.
        for (int index = 0; !deviceFound && index < pushClients.Count; ++index)
        {
          Model.PushClientObject pushClientObject = pushClients[index];
          deviceFound = pushClientObject.DeviceId == deviceIdentifier && pushClientObject.Provider == pushProvider;
          if (deviceFound)
          {
            // Stamped in UTC.
            pushClientObject.LastSeenDate = new DateTime?(DateTime.Now.ToUniversalTime());
            pushClientObject.PushToken = pushToken;
            pushClientObject.SaveAsync();
          }
        }
        // Reaching past this check means no entry matched, so a new one is built below.
        if (deviceFound)
          return;
        Model.PushClientObject newPushClient = new Model.PushClientObject()
        {
          Provider = pushProvider,
          DeviceId = deviceIdentifier,
          BaseClientCompany = this.UserClientCompany,
          UserDetails = this.UserDetails,
          UserId = this.UserDetails.ObjectId,
          PushToken = pushToken,
          LastSeenDate = new DateTime?(DateTime.Now.ToUniversalTime())
        };
        // Parse's AddToList appends the entry to the array stored under the "PushClients" key of
        // the details record, and the SaveAsync that follows sends the change.
        this.UserDetails.AddToList("PushClients", newPushClient);
        this.UserDetails.SaveAsync();
      }
      else
      {
        // Empty or missing list: the new entry is built exactly as in the no-match path above.
        Model.PushClientObject pushClientObject = new Model.PushClientObject()
        {
          Provider = pushProvider,
          DeviceId = deviceIdentifier,
          BaseClientCompany = this.UserClientCompany,
          UserDetails = this.UserDetails,
          UserId = this.UserDetails.ObjectId,
          PushToken = pushToken,
          LastSeenDate = new DateTime?(DateTime.Now.ToUniversalTime())
        };
        this.UserDetails.AddToList("PushClients", pushClientObject);
        this.UserDetails.SaveAsync();
      }
    }

    /// <summary>
    /// Copied from ProfileName in FetchPermissions.
    /// </summary>
    public string UserProfile { get; private set; }

    /// <summary>
    /// Changed only by CheckUserValid and SetDefaultPermissions. CanAccess refuses everything while
    /// it is false.
    /// </summary>
    public bool LoggedIn { get; private set; }

    /// <summary>
    /// True when the loaded profile is not enabled. CheckUserValid turns a locked account into a
    /// failed login.
    /// </summary>
    public bool AccountLocked { get; private set; }

    /// <summary>
    /// LoggedIn is tested first, so after logout this gives false without reading the null
    /// UserDetails.
    /// </summary>
    public bool IsSpecialUser => this.LoggedIn && this.UserDetails.IsSpecialUser;

    /// <summary>
    /// Turns a list of business units into a display string: their names sorted by BUName and
    /// joined with ", ". Example: units named Beta and Alpha give "Alpha, Beta". A single unit
    /// gives its own name, and an empty or null list gives "".
    /// </summary>
    private string BuListToNames(System.Collections.Generic.List<Model.BusinessUnitObject> allowedBuList)
    {
      if (allowedBuList != null)
      {
        if (allowedBuList.Count == 1)
          return allowedBuList[0].BUName;
        if (allowedBuList.Count > 1)
        {
          // OrderBy is a stable sort using the default string comparer, which is
          // culture-sensitive, so units with equal names keep their original order.
          System.Collections.Generic.List<Model.BusinessUnitObject> sortedBusinessUnits = allowedBuList.OrderBy<Model.BusinessUnitObject, string>(x => x.BUName).ToList<Model.BusinessUnitObject>();
          string names = "";
          for (int index = 0; index < sortedBusinessUnits.Count; ++index)
          {
            if (index == 0)
            {
              names = sortedBusinessUnits[index].BUName;
            }
            else
            {
              Model.BusinessUnitObject businessUnitObject = sortedBusinessUnits[index];
              names = names + ", " + businessUnitObject.BUName;
            }
          }
          return names;
        }
        return "";
      }
      return "";
    }

    public int AllowedBusinessUnitCountForModule(PermissionsModule module)
    {
      // A business unit counts when its access value for the module is any of these three levels.
      // Any other value, including null, does not count.
      string[] neededAccess = new string[3]{ "Read", "Update", "Delete" };
      switch (module)
      {
        // These ten modules are granted per company in CanAccess rather than per business unit, so
        // there are no business units to count.
        case PermissionsModule.CompanyMasters:
        case PermissionsModule.UserManagement:
        case PermissionsModule.RatesCodes:
        case PermissionsModule.WorkSchedules:
        case PermissionsModule.ActivitiesMasters:
        case PermissionsModule.JobTemplates:
        case PermissionsModule.StudentManagement:
        case PermissionsModule.StudentBiometrics:
        case PermissionsModule.StudentClocking:
        case PermissionsModule.DeviceManagement:
          return 0;
        case PermissionsModule.Alerts:
          // Example: with three entries whose AlertsAccess values are Read, null and Delete, the
          // count is 2.
          return this.AllowedBusinessUnitsPermissionsForCurrentCompany.Count<Model.UserBusinessUnitPermissionsObject>(x => neededAccess.Contains<string>(x.AlertsAccess));
        case PermissionsModule.DashboardAttendance:
          return this.AllowedBusinessUnitsPermissionsForCurrentCompany.Count<Model.UserBusinessUnitPermissionsObject>(x => neededAccess.Contains<string>(x.TimeSheetsAccess));
        case PermissionsModule.DashboardClocking:
          return this.AllowedBusinessUnitsPermissionsForCurrentCompany.Count<Model.UserBusinessUnitPermissionsObject>(x => neededAccess.Contains<string>(x.ClockingAccess));
        case PermissionsModule.DashboardDevices:
          return this.AllowedBusinessUnitsPermissionsForCurrentCompany.Count<Model.UserBusinessUnitPermissionsObject>(x => neededAccess.Contains<string>(x.TimeSheetsAccess));
        case PermissionsModule.EmployeeManagement:
          return this.AllowedBusinessUnitsPermissionsForCurrentCompany.Count<Model.UserBusinessUnitPermissionsObject>(x => neededAccess.Contains<string>(x.EmployeesAccess));
        case PermissionsModule.EmployeeBiometrics:
          return this.AllowedBusinessUnitsPermissionsForCurrentCompany.Count<Model.UserBusinessUnitPermissionsObject>(x => neededAccess.Contains<string>(x.BiometricsAccess));
        case PermissionsModule.EmployeeLeave:
          return this.AllowedBusinessUnitsPermissionsForCurrentCompany.Count<Model.UserBusinessUnitPermissionsObject>(x => neededAccess.Contains<string>(x.LeaveAccess));
        case PermissionsModule.TimeSheets:
          return this.AllowedBusinessUnitsPermissionsForCurrentCompany.Count<Model.UserBusinessUnitPermissionsObject>(x => neededAccess.Contains<string>(x.TimeSheetsAccess));
        case PermissionsModule.Clocking:
          return this.AllowedBusinessUnitsPermissionsForCurrentCompany.Count<Model.UserBusinessUnitPermissionsObject>(x => neededAccess.Contains<string>(x.ClockingAccess));
        case PermissionsModule.JobCards:
          return this.AllowedBusinessUnitsPermissionsForCurrentCompany.Count<Model.UserBusinessUnitPermissionsObject>(x => neededAccess.Contains<string>(x.JobCardsAccess));
        case PermissionsModule.EmployeeActivities:
          return this.AllowedBusinessUnitsPermissionsForCurrentCompany.Count<Model.UserBusinessUnitPermissionsObject>(x => neededAccess.Contains<string>(x.EmployeeActivitiesAccess));
        default:
          return 0;
      }
    }

    /// <summary>
    /// Applies the same filter as AllowedBusinessUnitCountForModule, then maps each matching entry
    /// to its BusinessUnit and formats the names with BuListToNames. Company-level modules and
    /// unlisted values give "".
    /// </summary>
    public string AllowedBusinessUnitNamesForModule(PermissionsModule module)
    {
      string[] neededAccess = new string[3]{ "Read", "Update", "Delete" };
      switch (module)
      {
        case PermissionsModule.CompanyMasters:
        case PermissionsModule.UserManagement:
        case PermissionsModule.RatesCodes:
        case PermissionsModule.WorkSchedules:
        case PermissionsModule.ActivitiesMasters:
        case PermissionsModule.JobTemplates:
        case PermissionsModule.StudentManagement:
        case PermissionsModule.StudentBiometrics:
        case PermissionsModule.StudentClocking:
        case PermissionsModule.DeviceManagement:
          return "";
        case PermissionsModule.Alerts:
          return this.BuListToNames(this.AllowedBusinessUnitsPermissionsForCurrentCompany.Where<Model.UserBusinessUnitPermissionsObject>(x => neededAccess.Contains<string>(x.AlertsAccess)).Select<Model.UserBusinessUnitPermissionsObject, Model.BusinessUnitObject>(b => b.BusinessUnit).ToList<Model.BusinessUnitObject>());
        case PermissionsModule.DashboardAttendance:
          return this.BuListToNames(this.AllowedBusinessUnitsPermissionsForCurrentCompany.Where<Model.UserBusinessUnitPermissionsObject>(x => neededAccess.Contains<string>(x.TimeSheetsAccess)).Select<Model.UserBusinessUnitPermissionsObject, Model.BusinessUnitObject>(b => b.BusinessUnit).ToList<Model.BusinessUnitObject>());
        case PermissionsModule.DashboardClocking:
          return this.BuListToNames(this.AllowedBusinessUnitsPermissionsForCurrentCompany.Where<Model.UserBusinessUnitPermissionsObject>(x => neededAccess.Contains<string>(x.ClockingAccess)).Select<Model.UserBusinessUnitPermissionsObject, Model.BusinessUnitObject>(b => b.BusinessUnit).ToList<Model.BusinessUnitObject>());
        case PermissionsModule.DashboardDevices:
          return this.BuListToNames(this.AllowedBusinessUnitsPermissionsForCurrentCompany.Where<Model.UserBusinessUnitPermissionsObject>(x => neededAccess.Contains<string>(x.TimeSheetsAccess)).Select<Model.UserBusinessUnitPermissionsObject, Model.BusinessUnitObject>(b => b.BusinessUnit).ToList<Model.BusinessUnitObject>());
        case PermissionsModule.EmployeeManagement:
          return this.BuListToNames(this.AllowedBusinessUnitsPermissionsForCurrentCompany.Where<Model.UserBusinessUnitPermissionsObject>(x => neededAccess.Contains<string>(x.EmployeesAccess)).Select<Model.UserBusinessUnitPermissionsObject, Model.BusinessUnitObject>(b => b.BusinessUnit).ToList<Model.BusinessUnitObject>());
        case PermissionsModule.EmployeeBiometrics:
          return this.BuListToNames(this.AllowedBusinessUnitsPermissionsForCurrentCompany.Where<Model.UserBusinessUnitPermissionsObject>(x => neededAccess.Contains<string>(x.BiometricsAccess)).Select<Model.UserBusinessUnitPermissionsObject, Model.BusinessUnitObject>(b => b.BusinessUnit).ToList<Model.BusinessUnitObject>());
        case PermissionsModule.EmployeeLeave:
          return this.BuListToNames(this.AllowedBusinessUnitsPermissionsForCurrentCompany.Where<Model.UserBusinessUnitPermissionsObject>(x => neededAccess.Contains<string>(x.LeaveAccess)).Select<Model.UserBusinessUnitPermissionsObject, Model.BusinessUnitObject>(b => b.BusinessUnit).ToList<Model.BusinessUnitObject>());
        case PermissionsModule.TimeSheets:
          return this.BuListToNames(this.AllowedBusinessUnitsPermissionsForCurrentCompany.Where<Model.UserBusinessUnitPermissionsObject>(x => neededAccess.Contains<string>(x.TimeSheetsAccess)).Select<Model.UserBusinessUnitPermissionsObject, Model.BusinessUnitObject>(b => b.BusinessUnit).ToList<Model.BusinessUnitObject>());
        case PermissionsModule.Clocking:
          return this.BuListToNames(this.AllowedBusinessUnitsPermissionsForCurrentCompany.Where<Model.UserBusinessUnitPermissionsObject>(x => neededAccess.Contains<string>(x.ClockingAccess)).Select<Model.UserBusinessUnitPermissionsObject, Model.BusinessUnitObject>(b => b.BusinessUnit).ToList<Model.BusinessUnitObject>());
        case PermissionsModule.JobCards:
          return this.BuListToNames(this.AllowedBusinessUnitsPermissionsForCurrentCompany.Where<Model.UserBusinessUnitPermissionsObject>(x => neededAccess.Contains<string>(x.JobCardsAccess)).Select<Model.UserBusinessUnitPermissionsObject, Model.BusinessUnitObject>(b => b.BusinessUnit).ToList<Model.BusinessUnitObject>());
        case PermissionsModule.EmployeeActivities:
          return this.BuListToNames(this.AllowedBusinessUnitsPermissionsForCurrentCompany.Where<Model.UserBusinessUnitPermissionsObject>(x => neededAccess.Contains<string>(x.EmployeeActivitiesAccess)).Select<Model.UserBusinessUnitPermissionsObject, Model.BusinessUnitObject>(b => b.BusinessUnit).ToList<Model.BusinessUnitObject>());
        default:
          return "";
      }
    }

    /// <summary>
    /// Decides whether a module may be opened at all, and any of the three access levels is enough.
    /// With no business unit given, CanAccess accepts a grant in any business unit of the
    /// impersonated company.
    /// </summary>
    public bool CanOpenView(PermissionsModule module)
    {
      return this.CanAccess(module, new string[3]
      {
        "Read",
        "Update",
        "Delete"
      });
    }

    /// <summary>
    /// Creating needs Update or Delete, so a Read-only grant gives false.
    /// </summary>
    public bool CanCreateRecord(PermissionsModule module)
    {
      return this.CanAccess(module, new string[2]{ "Update", "Delete" });
    }

    /// <summary>
    /// Company-level modules are checked against the company permission alone, and forBusinessUnit
    /// is ignored. For every other module, a null forBusinessUnit gives false before CanAccess
    /// runs. Example: CanReadRecord(TimeSheets, null) is false even for a special user.
    /// </summary>
    public bool CanReadRecord(PermissionsModule module, Model.BusinessUnitObject forBusinessUnit)
    {
      return new PermissionsModule[10]
      {
        PermissionsModule.CompanyMasters,
        PermissionsModule.UserManagement,
        PermissionsModule.RatesCodes,
        PermissionsModule.WorkSchedules,
        PermissionsModule.ActivitiesMasters,
        PermissionsModule.JobTemplates,
        PermissionsModule.StudentManagement,
        PermissionsModule.StudentBiometrics,
        PermissionsModule.StudentClocking,
        PermissionsModule.DeviceManagement
      }.Contains<PermissionsModule>(module) ? this.CanAccess(module, new string[3]
      {
        "Read",
        "Update",
        "Delete"
      }) : forBusinessUnit != null && this.CanAccess(module, new string[3]
      {
        "Read",
        "Update",
        "Delete"
      }, forBusinessUnit);
    }

    /// <summary>
    /// Same split as CanReadRecord, but requiring Update or Delete.
    /// </summary>
    public bool CanUpdateRecord(PermissionsModule module, Model.BusinessUnitObject forBusinessUnit)
    {
      return new PermissionsModule[10]
      {
        PermissionsModule.CompanyMasters,
        PermissionsModule.UserManagement,
        PermissionsModule.RatesCodes,
        PermissionsModule.WorkSchedules,
        PermissionsModule.ActivitiesMasters,
        PermissionsModule.JobTemplates,
        PermissionsModule.StudentManagement,
        PermissionsModule.StudentBiometrics,
        PermissionsModule.StudentClocking,
        PermissionsModule.DeviceManagement
      }.Contains<PermissionsModule>(module) ? this.CanAccess(module, new string[2]
      {
        "Update",
        "Delete"
      }) : forBusinessUnit != null && this.CanAccess(module, new string[2]
      {
        "Update",
        "Delete"
      }, forBusinessUnit);
    }

    /// <summary>
    /// Same split again, requiring Delete only. The levels nest: Delete passes all three checks,
    /// Update passes read and update, and Read passes only read.
    /// </summary>
    public bool CanDeleteRecord(PermissionsModule module, Model.BusinessUnitObject forBusinessUnit)
    {
      return new PermissionsModule[10]
      {
        PermissionsModule.CompanyMasters,
        PermissionsModule.UserManagement,
        PermissionsModule.RatesCodes,
        PermissionsModule.WorkSchedules,
        PermissionsModule.ActivitiesMasters,
        PermissionsModule.JobTemplates,
        PermissionsModule.StudentManagement,
        PermissionsModule.StudentBiometrics,
        PermissionsModule.StudentClocking,
        PermissionsModule.DeviceManagement
      }.Contains<PermissionsModule>(module) ? this.CanAccess(module, new string[1]{ "Delete" }) : forBusinessUnit != null && this.CanAccess(module, new string[1]
      {
        "Delete"
      }, forBusinessUnit);
    }

        /// <summary>
        /// Reads the flag from the user's company permission entry, matched by ObjectId. It ignores
        /// LoggedIn and IsSpecialUser, so a special user with no entry for this company gets false,
        /// and UserDetails must already be loaded.
        /// </summary>
        public bool CanManageNotifications(Model.ClientCompanyObject company)
        {
          if (company == null)
            return false;

          // CompanyPermissionsList must be non-null and each entry's Company must be set, or this
          // lookup throws.
          Model.UserCompanyPermissionsObject companyPermissionsObject = this.UserDetails.CompanyPermissionsList.FirstOrDefault<Model.UserCompanyPermissionsObject>(x => x.Company.ObjectId == company.ObjectId);
          if (companyPermissionsObject != null)
            return companyPermissionsObject.ManageNotificationsAccess;

          return false;
        }

        /// <summary>
        /// Looks up the user's permission entry for this unit by ObjectId. A missing entry and an
        /// unset AlertsAdministrator value both give false through GetValueOrDefault. Like
        /// CanManageNotifications, it ignores LoggedIn and IsSpecialUser.
        /// </summary>
        public bool IsAlertsAdminForBusinessUnit(Model.BusinessUnitObject businessUnit)
        {
          if (businessUnit == null)
            return false;

          return (UserDetails.BusinessUnitPermissionsList.FirstOrDefault(x => x.BusinessUnit.ObjectId == businessUnit.ObjectId)?.AlertsAdministrator).GetValueOrDefault();
        }

    /// <summary>
    /// Core permission check, run in this order. Not logged in, or no impersonated company, gives
    /// false. A special user gets true before any list is read. No company entry for the
    /// impersonated company gives false, and so does a named business unit with no permission
    /// entry. Only then does the module choose which access string is tested against neededAccess.
    /// </summary>
    private bool CanAccess(PermissionsModule module, string[] neededAccess, Model.BusinessUnitObject forBusinessUnit = null)
    {
      if (!this.LoggedIn || this.ImpersonatedCompany == null)
        return false;
      if (this.IsSpecialUser)
        return true;
      // Business-unit modules also need this company entry to exist before their own entries are
      // consulted.
      Model.UserCompanyPermissionsObject companyPermissionsObject = this.UserDetails.CompanyPermissionsList.FirstOrDefault<Model.UserCompanyPermissionsObject>(x => x.Company.ObjectId == this.ImpersonatedCompany.ObjectId);
      if (companyPermissionsObject == null)
        return false;
      Model.UserBusinessUnitPermissionsObject businessUnitPermissionsObject = null;
      // Matches the unit by ObjectId across the whole BusinessUnitPermissionsList, without
      // filtering by company.
      if (forBusinessUnit != null)
        businessUnitPermissionsObject = this.UserDetails.BusinessUnitPermissionsList.FirstOrDefault<Model.UserBusinessUnitPermissionsObject>(b => b.BusinessUnit.ObjectId == forBusinessUnit.ObjectId);
      if (businessUnitPermissionsObject == null && forBusinessUnit != null)
        return false;
      bool hasAccess;
      switch (module)
      {
        // Company-level modules read only the company entry. A business unit passed in matters for
        // them only through the entry-exists check above.
        case PermissionsModule.CompanyMasters:
          hasAccess = neededAccess.Contains<string>(companyPermissionsObject.CompanyMastersAccess);
          break;
        case PermissionsModule.UserManagement:
          hasAccess = neededAccess.Contains<string>(companyPermissionsObject.UsersAccess);
          break;
        case PermissionsModule.RatesCodes:
          hasAccess = neededAccess.Contains<string>(companyPermissionsObject.RateCodesAccess);
          break;
        case PermissionsModule.WorkSchedules:
          hasAccess = neededAccess.Contains<string>(companyPermissionsObject.WorkSchedulesAccess);
          break;
        case PermissionsModule.ActivitiesMasters:
          hasAccess = neededAccess.Contains<string>(companyPermissionsObject.ActivitiesMastersAccess);
          break;
        case PermissionsModule.JobTemplates:
          hasAccess = neededAccess.Contains<string>(companyPermissionsObject.JobTemplatesAccess);
          break;
        case PermissionsModule.StudentManagement:
          hasAccess = neededAccess.Contains<string>(companyPermissionsObject.StudentManagementAccess);
          break;
        case PermissionsModule.StudentBiometrics:
          hasAccess = neededAccess.Contains<string>(companyPermissionsObject.StudentBiometricsAccess);
          break;
        case PermissionsModule.StudentClocking:
          hasAccess = neededAccess.Contains<string>(companyPermissionsObject.StudentClockingAccess);
          break;
        case PermissionsModule.DeviceManagement:
          hasAccess = neededAccess.Contains<string>(companyPermissionsObject.DeviceManagementAccess);
          break;
        case PermissionsModule.Alerts:
          // With a named unit, only that unit's access value counts. Without one, access is
          // granted if any entry in BusinessUnitPermissions for the impersonated company has a
          // matching value. Example: Read on unit A and nothing on unit B passes
          // CanOpenView(Alerts) but fails CanReadRecord(Alerts, B).
          hasAccess = businessUnitPermissionsObject != null ? neededAccess.Contains<string>(businessUnitPermissionsObject.AlertsAccess) : this.UserDetails.BusinessUnitPermissions.Any<Model.UserBusinessUnitPermissionsObject>(x => x.Company.ObjectId == this.ImpersonatedCompany.ObjectId && neededAccess.Contains<string>(x.AlertsAccess));
          break;
        case PermissionsModule.DashboardAttendance:
          // Each business-unit module from here on repeats this pattern with its own access field.
          hasAccess = businessUnitPermissionsObject != null ? neededAccess.Contains<string>(businessUnitPermissionsObject.DashboardAttendanceAccess) : this.UserDetails.BusinessUnitPermissions.Any<Model.UserBusinessUnitPermissionsObject>(x => x.Company.ObjectId == this.ImpersonatedCompany.ObjectId && neededAccess.Contains<string>(x.DashboardAttendanceAccess));
          break;
        case PermissionsModule.DashboardClocking:
          hasAccess = businessUnitPermissionsObject != null ? neededAccess.Contains<string>(businessUnitPermissionsObject.DashboardClockingAccess) : this.UserDetails.BusinessUnitPermissions.Any<Model.UserBusinessUnitPermissionsObject>(x => x.Company.ObjectId == this.ImpersonatedCompany.ObjectId && neededAccess.Contains<string>(x.DashboardClockingAccess));
          break;
        case PermissionsModule.DashboardDevices:
          hasAccess = businessUnitPermissionsObject != null ? neededAccess.Contains<string>(businessUnitPermissionsObject.DashboardDevicesAccess) : this.UserDetails.BusinessUnitPermissions.Any<Model.UserBusinessUnitPermissionsObject>(x => x.Company.ObjectId == this.ImpersonatedCompany.ObjectId && neededAccess.Contains<string>(x.DashboardDevicesAccess));
          break;
        case PermissionsModule.EmployeeManagement:
          hasAccess = businessUnitPermissionsObject != null ? neededAccess.Contains<string>(businessUnitPermissionsObject.EmployeesAccess) : this.UserDetails.BusinessUnitPermissions.Any<Model.UserBusinessUnitPermissionsObject>(x => x.Company.ObjectId == this.ImpersonatedCompany.ObjectId && neededAccess.Contains<string>(x.EmployeesAccess));
          break;
        case PermissionsModule.EmployeeBiometrics:
          hasAccess = businessUnitPermissionsObject != null ? neededAccess.Contains<string>(businessUnitPermissionsObject.BiometricsAccess) : this.UserDetails.BusinessUnitPermissions.Any<Model.UserBusinessUnitPermissionsObject>(x => x.Company.ObjectId == this.ImpersonatedCompany.ObjectId && neededAccess.Contains<string>(x.BiometricsAccess));
          break;
        case PermissionsModule.EmployeeLeave:
          hasAccess = businessUnitPermissionsObject != null ? neededAccess.Contains<string>(businessUnitPermissionsObject.LeaveAccess) : this.UserDetails.BusinessUnitPermissions.Any<Model.UserBusinessUnitPermissionsObject>(x => x.Company.ObjectId == this.ImpersonatedCompany.ObjectId && neededAccess.Contains<string>(x.LeaveAccess));
          break;
        case PermissionsModule.TimeSheets:
          hasAccess = businessUnitPermissionsObject != null ? neededAccess.Contains<string>(businessUnitPermissionsObject.TimeSheetsAccess) : this.UserDetails.BusinessUnitPermissions.Any<Model.UserBusinessUnitPermissionsObject>(x => x.Company.ObjectId == this.ImpersonatedCompany.ObjectId && neededAccess.Contains<string>(x.TimeSheetsAccess));
          break;
        case PermissionsModule.Clocking:
          hasAccess = businessUnitPermissionsObject != null ? neededAccess.Contains<string>(businessUnitPermissionsObject.ClockingAccess) : this.UserDetails.BusinessUnitPermissions.Any<Model.UserBusinessUnitPermissionsObject>(x => x.Company.ObjectId == this.ImpersonatedCompany.ObjectId && neededAccess.Contains<string>(x.ClockingAccess));
          break;
        case PermissionsModule.JobCards:
          hasAccess = businessUnitPermissionsObject != null ? neededAccess.Contains<string>(businessUnitPermissionsObject.JobCardsAccess) : this.UserDetails.BusinessUnitPermissions.Any<Model.UserBusinessUnitPermissionsObject>(x => x.Company.ObjectId == this.ImpersonatedCompany.ObjectId && neededAccess.Contains<string>(x.JobCardsAccess));
          break;
        case PermissionsModule.EmployeeActivities:
          hasAccess = businessUnitPermissionsObject != null ? neededAccess.Contains<string>(businessUnitPermissionsObject.EmployeeActivitiesAccess) : this.UserDetails.BusinessUnitPermissions.Any<Model.UserBusinessUnitPermissionsObject>(x => x.Company.ObjectId == this.ImpersonatedCompany.ObjectId && neededAccess.Contains<string>(x.EmployeeActivitiesAccess));
          break;
        // Any module not listed is denied.
        default:
          hasAccess = false;
          break;
      }
      return hasAccess;
    }

    /// <summary>
    /// Only reports whether Parse holds a current user locally. It does not check that the session
    /// is still valid or that UserDetails is loaded.
    /// </summary>
    public bool UserTokenPresent => ParseUser.CurrentUser != null;

    /// <summary>
    /// Delegates authentication to the data service and turns any exception into false. It does not
    /// load UserDetails or set LoggedIn; only CheckUserValid does that.
    /// </summary>
    public async Task<bool> PerformLoginAsync(string username, string password)
    {
      bool success;
      try
      {
        success = await UserAccess.dataService.PerformUserLogin(username, password);
      }
      catch (Exception)
      {
        success = false;
      }
      return success;
    }

    /// <summary>
    /// Loads the user's details and decides whether the session is usable. A locked account returns
    /// false with LoggedIn false, and so does an enabled user who is neither special nor holds any
    /// company permission. A failed fetch also resets state through SetDefaultPermissions. An
    /// exception here returns false and leaves LoggedIn as it was at that point.
    /// </summary>
    public async Task<bool> CheckUserValid(string userId)
    {
      bool isValid;
      try
      {
                if (await this.FetchPermissions(userId))
                {
                    this.UserName = this.UserDetails.ProfileLogin;
                    isValid = true;

                    this.LoggedIn = true;
                    // A lock overrides success, but the permission test below still runs, so a
                    // locked special user reaches the return with isValid already false.
                    if (this.AccountLocked)
                    {
                        isValid = false;
                        this.LoggedIn = false;
                    }

                    // A special user passes without company permissions; anyone else needs at
                    // least one company permission entry.
                    if (this.UserDetails.IsSpecialUser || this.UserDetails.CompanyPermissions != null && this.UserDetails.CompanyPermissions.Count >= 1)
                    {
                        return isValid;
                    }
                    isValid = false;
                    this.LoggedIn = false;
                }
                else
                {
                    // AccountLocked is cleared here because no profile was loaded that could say
                    // otherwise.
                    isValid = false;
                    this.AccountLocked = false;
                    this.LoggedIn = false;
                    this.SetDefaultPermissions();
                }
            }
      catch (Exception)
      {
        isValid = false;
      }
      return isValid;
    }

    /// <summary>
    /// Snapshots the impersonated company's business units onto the details record and stores their
    /// count. It throws when ImpersonatedCompany or its BusinessUnits is null.
    /// </summary>
    public void UpdateBusinessUnitCounts()
    {
      this.UserDetails.AllAvailableBusinessUnits = this.UserDetails.ImpersonatedCompany.BusinessUnits.ToList<Model.BusinessUnitObject>();
      this.BusinessUnitCountAll = this.UserDetails.AllAvailableBusinessUnits.Count;
    }

    /// <summary>
    /// Loads the details record and derives the profile name, lock state and unit count from it. It
    /// returns false when no record is found or an exception is logged. Everything runs in one try,
    /// so a failure while saving or counting also returns false, even though UserDetails has
    /// already been replaced.
    /// </summary>
    private async Task<bool> FetchPermissions(string userId)
    {
            try
            {
                this.UserDetails = await UserAccess.dataService.GetUserDetailsForID(userId);
                if (this.UserDetails != null)
                {
                    this.UserProfile = this.UserDetails.ProfileName;
                    this.AccountLocked = !this.UserDetails.ProfileEnabled;
                    // On a load where no impersonated company is set, the user starts in their own
                    // company, and that choice is saved on the record.
                    if (this.ImpersonatedCompany == null)
                    {
                        this.ImpersonatedCompany = this.UserClientCompany;
                        await this.UserDetails.SaveAsync();
                    }
                    // Runs after the impersonated company is settled, so the count reflects the
                    // company in use.
                    this.UpdateBusinessUnitCounts();
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                AppLogger.Default.LogException(ex, "Error fetching user details, message: " + ex.Message);

                return false;
            }
        }

    /// <summary>
    /// Clears only LoggedIn and UserDetails. UserName, UserProfile, AccountLocked and
    /// BusinessUnitCountAll keep their last values.
    /// </summary>
    private void SetDefaultPermissions()
    {
      this.LoggedIn = false;
      this.UserDetails = null;
    }

    /// <summary>
    /// Ends the Parse session first, then drops the cached details, so permission checks through
    /// CanAccess return false.
    /// </summary>
    public void Logout()
    {
      ParseUser.LogOut();
      this.SetDefaultPermissions();
    }

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Copies the handler to a local so that a handler removed between the null check and the call
    /// cannot cause a NullReferenceException. No setter in this class calls this method, so
    /// listeners hear of a change only when a caller passes the property name here.
    /// </summary>
    public void OnPropertyChanged(string name)
    {
      PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
      if (propertyChanged == null)
        return;
      propertyChanged(this, new PropertyChangedEventArgs(name));
    }
  }
}
