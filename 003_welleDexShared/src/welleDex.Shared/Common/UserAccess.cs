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
  public sealed class UserAccess : INotifyPropertyChanged
  {
    private static readonly Lazy<UserAccess> lazy = new Lazy<UserAccess>((Func<UserAccess>) (() => new UserAccess()));
    private static Interfaces.IUserDetailsDataService dataService;

    public static UserAccess Instance => UserAccess.lazy.Value;

    public string UserName { get; private set; } = "";

    private UserAccess()
    {
      if (UserAccess.dataService != null)
        return;
      UserAccess.dataService = new DataService.UserDetailsDataService();
    }

    public Model.UserDetailsObject UserDetails { get; private set; }

    public Model.ClientCompanyObject UserClientCompany
    {
      get => this.UserDetails.BaseClientCompany;
    }

    public Model.ClientCompanyObject ImpersonatedCompany
    {
      get => this.UserDetails.ImpersonatedCompany;
      set
      {
        if (this.UserDetails.ImpersonatedCompany == value)
          return;
        this.UserDetails.ImpersonatedCompany = value;
      }
    }

    public bool ModuleStudents
    {
      get
      {
        Model.ClientCompanyObject clientCompanyObject = this.ImpersonatedCompany ?? this.UserClientCompany;
        return clientCompanyObject != null && clientCompanyObject.ModuleStudents;
      }
    }

    public bool ModuleTimeAndAttendance
    {
      get
      {
        Model.ClientCompanyObject clientCompanyObject = this.ImpersonatedCompany ?? this.UserClientCompany;
        return clientCompanyObject != null && clientCompanyObject.ModuleTimeAndAttendance;
      }
    }

        public System.Collections.Generic.List<Model.ClientCompanyObject> AllowedCompanies
        {
          get
          {
            return this.UserDetails.AllowedCompanies?.ToList<Model.ClientCompanyObject>();
          }
        }

        public ObservableCollection<Model.BusinessUnitObject> AllowedBusinessUnits
        {
          get
          {
            if (this.UserDetails.AllowedBusinessUnits == null)
              return new ObservableCollection<Model.BusinessUnitObject>();

            return new ObservableCollection<Model.BusinessUnitObject>(this.UserDetails.AllowedBusinessUnits);
          }
        }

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
            return this.UserDetails.AllowedBusinessUnitsPermissionsForCurrentCompany?.ToList<Model.UserBusinessUnitPermissionsObject>();
          }
        }

    public int BusinessUnitCountAll { get; set; }

    public async void LoginAddHistory(string deviceName, string deviceType, string appVersion)
    {
      try
      {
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
            if (this.UserDetails.PushClients == null)
              return new ObservableCollection<Model.PushClientObject>();
            
            return new ObservableCollection<Model.PushClientObject>(this.UserDetails.PushClients);
          }
        }

        public void SaveOneSignalId(string userId, string pushToken)
        {
          PushAddClientDevice("OneSignal", userId, pushToken);
        }

    public void PushAddClientDevice(string pushProvider, string deviceIdentifier, string pushToken)
    {
      System.Collections.Generic.List<Model.PushClientObject> list = this.UserDetails.PushClients != null ? this.UserDetails.PushClients.ToList<Model.PushClientObject>() : new System.Collections.Generic.List<Model.PushClientObject>();
      if (list.Count > 0)
      {
        bool flag = false;
        for (int index = 0; !flag && index < list.Count; ++index)
        {
          Model.PushClientObject pushClientObject = list[index];
          flag = pushClientObject.DeviceId == deviceIdentifier && pushClientObject.Provider == pushProvider;
          if (flag)
          {
            pushClientObject.LastSeenDate = new DateTime?(DateTime.Now.ToUniversalTime());
            pushClientObject.PushToken = pushToken;
            pushClientObject.SaveAsync();
          }
        }
        if (flag)
          return;
        Model.PushClientObject pushClientObject1 = new Model.PushClientObject()
        {
          Provider = pushProvider,
          DeviceId = deviceIdentifier,
          BaseClientCompany = this.UserClientCompany,
          UserDetails = this.UserDetails,
          UserId = this.UserDetails.ObjectId,
          PushToken = pushToken,
          LastSeenDate = new DateTime?(DateTime.Now.ToUniversalTime())
        };
        this.UserDetails.AddToList("PushClients", (object) pushClientObject1);
        this.UserDetails.SaveAsync();
      }
      else
      {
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
        this.UserDetails.AddToList("PushClients", (object) pushClientObject);
        this.UserDetails.SaveAsync();
      }
    }

    public string UserProfile { get; private set; }

    public bool LoggedIn { get; private set; }

    public bool AccountLocked { get; private set; }

    public bool IsSpecialUser => this.LoggedIn && this.UserDetails.IsSpecialUser;

    private string BuListToNames(System.Collections.Generic.List<Model.BusinessUnitObject> allowedBuList)
    {
      if (allowedBuList != null)
      {
        if (allowedBuList.Count == 1)
          return allowedBuList[0].BUName;
        if (allowedBuList.Count > 1)
        {
          System.Collections.Generic.List<Model.BusinessUnitObject> list = allowedBuList.OrderBy<Model.BusinessUnitObject, string>((Func<Model.BusinessUnitObject, string>) (x => x.BUName)).ToList<Model.BusinessUnitObject>();
          string str = "";
          for (int index = 0; index < list.Count; ++index)
          {
            if (index == 0)
            {
              str = list[index].BUName;
            }
            else
            {
              Model.BusinessUnitObject businessUnitObject = list[index];
              str = str + ", " + businessUnitObject.BUName;
            }
          }
          return str;
        }
        return "";
      }
      return "";
    }

    public int AllowedBusinessUnitCountForModule(PermissionsModule module)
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
          return 0;
        case PermissionsModule.Alerts:
          return this.AllowedBusinessUnitsPermissionsForCurrentCompany.Count<Model.UserBusinessUnitPermissionsObject>((Func<Model.UserBusinessUnitPermissionsObject, bool>) (x => ((IEnumerable<string>) neededAccess).Contains<string>(x.AlertsAccess)));
        case PermissionsModule.DashboardAttendance:
          return this.AllowedBusinessUnitsPermissionsForCurrentCompany.Count<Model.UserBusinessUnitPermissionsObject>((Func<Model.UserBusinessUnitPermissionsObject, bool>) (x => ((IEnumerable<string>) neededAccess).Contains<string>(x.TimeSheetsAccess)));
        case PermissionsModule.DashboardClocking:
          return this.AllowedBusinessUnitsPermissionsForCurrentCompany.Count<Model.UserBusinessUnitPermissionsObject>((Func<Model.UserBusinessUnitPermissionsObject, bool>) (x => ((IEnumerable<string>) neededAccess).Contains<string>(x.ClockingAccess)));
        case PermissionsModule.DashboardDevices:
          return this.AllowedBusinessUnitsPermissionsForCurrentCompany.Count<Model.UserBusinessUnitPermissionsObject>((Func<Model.UserBusinessUnitPermissionsObject, bool>) (x => ((IEnumerable<string>) neededAccess).Contains<string>(x.TimeSheetsAccess)));
        case PermissionsModule.EmployeeManagement:
          return this.AllowedBusinessUnitsPermissionsForCurrentCompany.Count<Model.UserBusinessUnitPermissionsObject>((Func<Model.UserBusinessUnitPermissionsObject, bool>) (x => ((IEnumerable<string>) neededAccess).Contains<string>(x.EmployeesAccess)));
        case PermissionsModule.EmployeeBiometrics:
          return this.AllowedBusinessUnitsPermissionsForCurrentCompany.Count<Model.UserBusinessUnitPermissionsObject>((Func<Model.UserBusinessUnitPermissionsObject, bool>) (x => ((IEnumerable<string>) neededAccess).Contains<string>(x.BiometricsAccess)));
        case PermissionsModule.EmployeeLeave:
          return this.AllowedBusinessUnitsPermissionsForCurrentCompany.Count<Model.UserBusinessUnitPermissionsObject>((Func<Model.UserBusinessUnitPermissionsObject, bool>) (x => ((IEnumerable<string>) neededAccess).Contains<string>(x.LeaveAccess)));
        case PermissionsModule.TimeSheets:
          return this.AllowedBusinessUnitsPermissionsForCurrentCompany.Count<Model.UserBusinessUnitPermissionsObject>((Func<Model.UserBusinessUnitPermissionsObject, bool>) (x => ((IEnumerable<string>) neededAccess).Contains<string>(x.TimeSheetsAccess)));
        case PermissionsModule.Clocking:
          return this.AllowedBusinessUnitsPermissionsForCurrentCompany.Count<Model.UserBusinessUnitPermissionsObject>((Func<Model.UserBusinessUnitPermissionsObject, bool>) (x => ((IEnumerable<string>) neededAccess).Contains<string>(x.ClockingAccess)));
        case PermissionsModule.JobCards:
          return this.AllowedBusinessUnitsPermissionsForCurrentCompany.Count<Model.UserBusinessUnitPermissionsObject>((Func<Model.UserBusinessUnitPermissionsObject, bool>) (x => ((IEnumerable<string>) neededAccess).Contains<string>(x.JobCardsAccess)));
        case PermissionsModule.EmployeeActivities:
          return this.AllowedBusinessUnitsPermissionsForCurrentCompany.Count<Model.UserBusinessUnitPermissionsObject>((Func<Model.UserBusinessUnitPermissionsObject, bool>) (x => ((IEnumerable<string>) neededAccess).Contains<string>(x.EmployeeActivitiesAccess)));
        default:
          return 0;
      }
    }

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
          System.Collections.Generic.List<Model.BusinessUnitObject> list1 = this.AllowedBusinessUnitsPermissionsForCurrentCompany.Where<Model.UserBusinessUnitPermissionsObject>((Func<Model.UserBusinessUnitPermissionsObject, bool>) (x => ((IEnumerable<string>) neededAccess).Contains<string>(x.AlertsAccess))).Select<Model.UserBusinessUnitPermissionsObject, Model.BusinessUnitObject>((Func<Model.UserBusinessUnitPermissionsObject, Model.BusinessUnitObject>) (b => b.BusinessUnit)).ToList<Model.BusinessUnitObject>();
          return this.BuListToNames(list1);
        case PermissionsModule.DashboardAttendance:
          System.Collections.Generic.List<Model.BusinessUnitObject> list2 = this.AllowedBusinessUnitsPermissionsForCurrentCompany.Where<Model.UserBusinessUnitPermissionsObject>((Func<Model.UserBusinessUnitPermissionsObject, bool>) (x => ((IEnumerable<string>) neededAccess).Contains<string>(x.TimeSheetsAccess))).Select<Model.UserBusinessUnitPermissionsObject, Model.BusinessUnitObject>((Func<Model.UserBusinessUnitPermissionsObject, Model.BusinessUnitObject>) (b => b.BusinessUnit)).ToList<Model.BusinessUnitObject>();
          return this.BuListToNames(list2);
        case PermissionsModule.DashboardClocking:
          System.Collections.Generic.List<Model.BusinessUnitObject> list3 = this.AllowedBusinessUnitsPermissionsForCurrentCompany.Where<Model.UserBusinessUnitPermissionsObject>((Func<Model.UserBusinessUnitPermissionsObject, bool>) (x => ((IEnumerable<string>) neededAccess).Contains<string>(x.ClockingAccess))).Select<Model.UserBusinessUnitPermissionsObject, Model.BusinessUnitObject>((Func<Model.UserBusinessUnitPermissionsObject, Model.BusinessUnitObject>) (b => b.BusinessUnit)).ToList<Model.BusinessUnitObject>();
          return this.BuListToNames(list3);
        case PermissionsModule.DashboardDevices:
          System.Collections.Generic.List<Model.BusinessUnitObject> list4 = this.AllowedBusinessUnitsPermissionsForCurrentCompany.Where<Model.UserBusinessUnitPermissionsObject>((Func<Model.UserBusinessUnitPermissionsObject, bool>) (x => ((IEnumerable<string>) neededAccess).Contains<string>(x.TimeSheetsAccess))).Select<Model.UserBusinessUnitPermissionsObject, Model.BusinessUnitObject>((Func<Model.UserBusinessUnitPermissionsObject, Model.BusinessUnitObject>) (b => b.BusinessUnit)).ToList<Model.BusinessUnitObject>();
          return this.BuListToNames(list4);
        case PermissionsModule.EmployeeManagement:
          System.Collections.Generic.List<Model.BusinessUnitObject> list5 = this.AllowedBusinessUnitsPermissionsForCurrentCompany.Where<Model.UserBusinessUnitPermissionsObject>((Func<Model.UserBusinessUnitPermissionsObject, bool>) (x => ((IEnumerable<string>) neededAccess).Contains<string>(x.EmployeesAccess))).Select<Model.UserBusinessUnitPermissionsObject, Model.BusinessUnitObject>((Func<Model.UserBusinessUnitPermissionsObject, Model.BusinessUnitObject>) (b => b.BusinessUnit)).ToList<Model.BusinessUnitObject>();
          return this.BuListToNames(list5);
        case PermissionsModule.EmployeeBiometrics:
          System.Collections.Generic.List<Model.BusinessUnitObject> list6 = this.AllowedBusinessUnitsPermissionsForCurrentCompany.Where<Model.UserBusinessUnitPermissionsObject>((Func<Model.UserBusinessUnitPermissionsObject, bool>) (x => ((IEnumerable<string>) neededAccess).Contains<string>(x.BiometricsAccess))).Select<Model.UserBusinessUnitPermissionsObject, Model.BusinessUnitObject>((Func<Model.UserBusinessUnitPermissionsObject, Model.BusinessUnitObject>) (b => b.BusinessUnit)).ToList<Model.BusinessUnitObject>();
          return this.BuListToNames(list6);
        case PermissionsModule.EmployeeLeave:
          System.Collections.Generic.List<Model.BusinessUnitObject> list7 = this.AllowedBusinessUnitsPermissionsForCurrentCompany.Where<Model.UserBusinessUnitPermissionsObject>((Func<Model.UserBusinessUnitPermissionsObject, bool>) (x => ((IEnumerable<string>) neededAccess).Contains<string>(x.LeaveAccess))).Select<Model.UserBusinessUnitPermissionsObject, Model.BusinessUnitObject>((Func<Model.UserBusinessUnitPermissionsObject, Model.BusinessUnitObject>) (b => b.BusinessUnit)).ToList<Model.BusinessUnitObject>();
          return this.BuListToNames(list7);
        case PermissionsModule.TimeSheets:
          System.Collections.Generic.List<Model.BusinessUnitObject> list8 = this.AllowedBusinessUnitsPermissionsForCurrentCompany.Where<Model.UserBusinessUnitPermissionsObject>((Func<Model.UserBusinessUnitPermissionsObject, bool>) (x => ((IEnumerable<string>) neededAccess).Contains<string>(x.TimeSheetsAccess))).Select<Model.UserBusinessUnitPermissionsObject, Model.BusinessUnitObject>((Func<Model.UserBusinessUnitPermissionsObject, Model.BusinessUnitObject>) (b => b.BusinessUnit)).ToList<Model.BusinessUnitObject>();
          return this.BuListToNames(list8);
        case PermissionsModule.Clocking:
          System.Collections.Generic.List<Model.BusinessUnitObject> list9 = this.AllowedBusinessUnitsPermissionsForCurrentCompany.Where<Model.UserBusinessUnitPermissionsObject>((Func<Model.UserBusinessUnitPermissionsObject, bool>) (x => ((IEnumerable<string>) neededAccess).Contains<string>(x.ClockingAccess))).Select<Model.UserBusinessUnitPermissionsObject, Model.BusinessUnitObject>((Func<Model.UserBusinessUnitPermissionsObject, Model.BusinessUnitObject>) (b => b.BusinessUnit)).ToList<Model.BusinessUnitObject>();
          return this.BuListToNames(list9);
        case PermissionsModule.JobCards:
          System.Collections.Generic.List<Model.BusinessUnitObject> list10 = this.AllowedBusinessUnitsPermissionsForCurrentCompany.Where<Model.UserBusinessUnitPermissionsObject>((Func<Model.UserBusinessUnitPermissionsObject, bool>) (x => ((IEnumerable<string>) neededAccess).Contains<string>(x.JobCardsAccess))).Select<Model.UserBusinessUnitPermissionsObject, Model.BusinessUnitObject>((Func<Model.UserBusinessUnitPermissionsObject, Model.BusinessUnitObject>) (b => b.BusinessUnit)).ToList<Model.BusinessUnitObject>();
          return this.BuListToNames(list10);
        case PermissionsModule.EmployeeActivities:
          System.Collections.Generic.List<Model.BusinessUnitObject> list11 = this.AllowedBusinessUnitsPermissionsForCurrentCompany.Where<Model.UserBusinessUnitPermissionsObject>((Func<Model.UserBusinessUnitPermissionsObject, bool>) (x => ((IEnumerable<string>) neededAccess).Contains<string>(x.EmployeeActivitiesAccess))).Select<Model.UserBusinessUnitPermissionsObject, Model.BusinessUnitObject>((Func<Model.UserBusinessUnitPermissionsObject, Model.BusinessUnitObject>) (b => b.BusinessUnit)).ToList<Model.BusinessUnitObject>();
          return this.BuListToNames(list11);
        default:
          return "";
      }
    }

    public bool CanOpenView(PermissionsModule module)
    {
      return this.CanAccess(module, new string[3]
      {
        "Read",
        "Update",
        "Delete"
      });
    }

    public bool CanCreateRecord(PermissionsModule module)
    {
      return this.CanAccess(module, new string[2]{ "Update", "Delete" });
    }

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

        public bool CanManageNotifications(Model.ClientCompanyObject company)
        {
          if (company == null)
            return false;

          Model.UserCompanyPermissionsObject companyPermissionsObject = this.UserDetails.CompanyPermissionsList.FirstOrDefault<Model.UserCompanyPermissionsObject>((Func<Model.UserCompanyPermissionsObject, bool>) (x => x.Company.ObjectId == company.ObjectId));
          if (companyPermissionsObject != null)
            return companyPermissionsObject.ManageNotificationsAccess;

          return false;
        }

        public bool IsAlertsAdminForBusinessUnit(Model.BusinessUnitObject businessUnit)
        {
          if (businessUnit == null)
            return false;

          return (UserDetails.BusinessUnitPermissionsList.FirstOrDefault(x => x.BusinessUnit.ObjectId == businessUnit.ObjectId)?.AlertsAdministrator).GetValueOrDefault();
        }

    private bool CanAccess(PermissionsModule module, string[] neededAccess, Model.BusinessUnitObject forBusinessUnit = null)
    {
      if (!this.LoggedIn || this.ImpersonatedCompany == null)
        return false;
      if (this.IsSpecialUser)
        return true;
      Model.UserCompanyPermissionsObject companyPermissionsObject = this.UserDetails.CompanyPermissionsList.FirstOrDefault<Model.UserCompanyPermissionsObject>((Func<Model.UserCompanyPermissionsObject, bool>) (x => x.Company.ObjectId == this.ImpersonatedCompany.ObjectId));
      if (companyPermissionsObject == null)
        return false;
      Model.UserBusinessUnitPermissionsObject businessUnitPermissionsObject = (Model.UserBusinessUnitPermissionsObject) null;
      if (forBusinessUnit != null)
        businessUnitPermissionsObject = this.UserDetails.BusinessUnitPermissionsList.FirstOrDefault<Model.UserBusinessUnitPermissionsObject>((Func<Model.UserBusinessUnitPermissionsObject, bool>) (b => b.BusinessUnit.ObjectId == forBusinessUnit.ObjectId));
      if (businessUnitPermissionsObject == null && forBusinessUnit != null)
        return false;
      bool flag;
      switch (module)
      {
        case PermissionsModule.CompanyMasters:
          flag = ((IEnumerable<string>) neededAccess).Contains<string>(companyPermissionsObject.CompanyMastersAccess);
          break;
        case PermissionsModule.UserManagement:
          flag = ((IEnumerable<string>) neededAccess).Contains<string>(companyPermissionsObject.UsersAccess);
          break;
        case PermissionsModule.RatesCodes:
          flag = ((IEnumerable<string>) neededAccess).Contains<string>(companyPermissionsObject.RateCodesAccess);
          break;
        case PermissionsModule.WorkSchedules:
          flag = ((IEnumerable<string>) neededAccess).Contains<string>(companyPermissionsObject.WorkSchedulesAccess);
          break;
        case PermissionsModule.ActivitiesMasters:
          flag = ((IEnumerable<string>) neededAccess).Contains<string>(companyPermissionsObject.ActivitiesMastersAccess);
          break;
        case PermissionsModule.JobTemplates:
          flag = ((IEnumerable<string>) neededAccess).Contains<string>(companyPermissionsObject.JobTemplatesAccess);
          break;
        case PermissionsModule.StudentManagement:
          flag = ((IEnumerable<string>) neededAccess).Contains<string>(companyPermissionsObject.StudentManagementAccess);
          break;
        case PermissionsModule.StudentBiometrics:
          flag = ((IEnumerable<string>) neededAccess).Contains<string>(companyPermissionsObject.StudentBiometricsAccess);
          break;
        case PermissionsModule.StudentClocking:
          flag = ((IEnumerable<string>) neededAccess).Contains<string>(companyPermissionsObject.StudentClockingAccess);
          break;
        case PermissionsModule.DeviceManagement:
          flag = ((IEnumerable<string>) neededAccess).Contains<string>(companyPermissionsObject.DeviceManagementAccess);
          break;
        case PermissionsModule.Alerts:
          flag = businessUnitPermissionsObject != null ? ((IEnumerable<string>) neededAccess).Contains<string>(businessUnitPermissionsObject.AlertsAccess) : this.UserDetails.BusinessUnitPermissions.Any<Model.UserBusinessUnitPermissionsObject>((Func<Model.UserBusinessUnitPermissionsObject, bool>) (x => x.Company.ObjectId == this.ImpersonatedCompany.ObjectId && ((IEnumerable<string>) neededAccess).Contains<string>(x.AlertsAccess)));
          break;
        case PermissionsModule.DashboardAttendance:
          flag = businessUnitPermissionsObject != null ? ((IEnumerable<string>) neededAccess).Contains<string>(businessUnitPermissionsObject.DashboardAttendanceAccess) : this.UserDetails.BusinessUnitPermissions.Any<Model.UserBusinessUnitPermissionsObject>((Func<Model.UserBusinessUnitPermissionsObject, bool>) (x => x.Company.ObjectId == this.ImpersonatedCompany.ObjectId && ((IEnumerable<string>) neededAccess).Contains<string>(x.DashboardAttendanceAccess)));
          break;
        case PermissionsModule.DashboardClocking:
          flag = businessUnitPermissionsObject != null ? ((IEnumerable<string>) neededAccess).Contains<string>(businessUnitPermissionsObject.DashboardClockingAccess) : this.UserDetails.BusinessUnitPermissions.Any<Model.UserBusinessUnitPermissionsObject>((Func<Model.UserBusinessUnitPermissionsObject, bool>) (x => x.Company.ObjectId == this.ImpersonatedCompany.ObjectId && ((IEnumerable<string>) neededAccess).Contains<string>(x.DashboardClockingAccess)));
          break;
        case PermissionsModule.DashboardDevices:
          flag = businessUnitPermissionsObject != null ? ((IEnumerable<string>) neededAccess).Contains<string>(businessUnitPermissionsObject.DashboardDevicesAccess) : this.UserDetails.BusinessUnitPermissions.Any<Model.UserBusinessUnitPermissionsObject>((Func<Model.UserBusinessUnitPermissionsObject, bool>) (x => x.Company.ObjectId == this.ImpersonatedCompany.ObjectId && ((IEnumerable<string>) neededAccess).Contains<string>(x.DashboardDevicesAccess)));
          break;
        case PermissionsModule.EmployeeManagement:
          flag = businessUnitPermissionsObject != null ? ((IEnumerable<string>) neededAccess).Contains<string>(businessUnitPermissionsObject.EmployeesAccess) : this.UserDetails.BusinessUnitPermissions.Any<Model.UserBusinessUnitPermissionsObject>((Func<Model.UserBusinessUnitPermissionsObject, bool>) (x => x.Company.ObjectId == this.ImpersonatedCompany.ObjectId && ((IEnumerable<string>) neededAccess).Contains<string>(x.EmployeesAccess)));
          break;
        case PermissionsModule.EmployeeBiometrics:
          flag = businessUnitPermissionsObject != null ? ((IEnumerable<string>) neededAccess).Contains<string>(businessUnitPermissionsObject.BiometricsAccess) : this.UserDetails.BusinessUnitPermissions.Any<Model.UserBusinessUnitPermissionsObject>((Func<Model.UserBusinessUnitPermissionsObject, bool>) (x => x.Company.ObjectId == this.ImpersonatedCompany.ObjectId && ((IEnumerable<string>) neededAccess).Contains<string>(x.BiometricsAccess)));
          break;
        case PermissionsModule.EmployeeLeave:
          flag = businessUnitPermissionsObject != null ? ((IEnumerable<string>) neededAccess).Contains<string>(businessUnitPermissionsObject.LeaveAccess) : this.UserDetails.BusinessUnitPermissions.Any<Model.UserBusinessUnitPermissionsObject>((Func<Model.UserBusinessUnitPermissionsObject, bool>) (x => x.Company.ObjectId == this.ImpersonatedCompany.ObjectId && ((IEnumerable<string>) neededAccess).Contains<string>(x.LeaveAccess)));
          break;
        case PermissionsModule.TimeSheets:
          flag = businessUnitPermissionsObject != null ? ((IEnumerable<string>) neededAccess).Contains<string>(businessUnitPermissionsObject.TimeSheetsAccess) : this.UserDetails.BusinessUnitPermissions.Any<Model.UserBusinessUnitPermissionsObject>((Func<Model.UserBusinessUnitPermissionsObject, bool>) (x => x.Company.ObjectId == this.ImpersonatedCompany.ObjectId && ((IEnumerable<string>) neededAccess).Contains<string>(x.TimeSheetsAccess)));
          break;
        case PermissionsModule.Clocking:
          flag = businessUnitPermissionsObject != null ? ((IEnumerable<string>) neededAccess).Contains<string>(businessUnitPermissionsObject.ClockingAccess) : this.UserDetails.BusinessUnitPermissions.Any<Model.UserBusinessUnitPermissionsObject>((Func<Model.UserBusinessUnitPermissionsObject, bool>) (x => x.Company.ObjectId == this.ImpersonatedCompany.ObjectId && ((IEnumerable<string>) neededAccess).Contains<string>(x.ClockingAccess)));
          break;
        case PermissionsModule.JobCards:
          flag = businessUnitPermissionsObject != null ? ((IEnumerable<string>) neededAccess).Contains<string>(businessUnitPermissionsObject.JobCardsAccess) : this.UserDetails.BusinessUnitPermissions.Any<Model.UserBusinessUnitPermissionsObject>((Func<Model.UserBusinessUnitPermissionsObject, bool>) (x => x.Company.ObjectId == this.ImpersonatedCompany.ObjectId && ((IEnumerable<string>) neededAccess).Contains<string>(x.JobCardsAccess)));
          break;
        case PermissionsModule.EmployeeActivities:
          flag = businessUnitPermissionsObject != null ? ((IEnumerable<string>) neededAccess).Contains<string>(businessUnitPermissionsObject.EmployeeActivitiesAccess) : this.UserDetails.BusinessUnitPermissions.Any<Model.UserBusinessUnitPermissionsObject>((Func<Model.UserBusinessUnitPermissionsObject, bool>) (x => x.Company.ObjectId == this.ImpersonatedCompany.ObjectId && ((IEnumerable<string>) neededAccess).Contains<string>(x.EmployeeActivitiesAccess)));
          break;
        default:
          flag = false;
          break;
      }
      return flag;
    }

    public bool UserTokenPresent => ParseUser.CurrentUser != null;

    public async Task<bool> PerformLoginAsync(string username, string password)
    {
      bool flag;
      try
      {
        flag = await UserAccess.dataService.PerformUserLogin(username, password);
      }
      catch (Exception)
      {
        flag = false;
      }
      return flag;
    }

    public async Task<bool> CheckUserValid(string userId)
    {
      bool flag;
      try
      {
                if (await this.FetchPermissions(userId))
                {
                    this.UserName = this.UserDetails.ProfileLogin;
                    flag = true;

                    this.LoggedIn = true;
                    if (this.AccountLocked)
                    {
                        flag = false;
                        this.LoggedIn = false;
                    }

                    if (this.UserDetails.IsSpecialUser || this.UserDetails.CompanyPermissions != null && this.UserDetails.CompanyPermissions.Count >= 1)
                    {
                        return flag;
                    }
                    flag = false;
                    this.LoggedIn = false;
                }
                else
                {
                    flag = false;
                    this.AccountLocked = false;
                    this.LoggedIn = false;
                    this.SetDefaultPermissions();
                }
            }
      catch (Exception)
      {
        flag = false;
      }
      return flag;
    }

    public void UpdateBusinessUnitCounts()
    {
      this.UserDetails.AllAvailableBusinessUnits = this.UserDetails.ImpersonatedCompany.BusinessUnits.ToList<Model.BusinessUnitObject>();
      this.BusinessUnitCountAll = this.UserDetails.AllAvailableBusinessUnits.Count;
    }

    private async Task<bool> FetchPermissions(string userId)
    {
            try
            {
                this.UserDetails = await UserAccess.dataService.GetUserDetailsForID(userId);
                if (this.UserDetails != null)
                {
                    this.UserProfile = this.UserDetails.ProfileName;
                    this.AccountLocked = !this.UserDetails.ProfileEnabled;
                    if (this.ImpersonatedCompany == null)
                    {
                        this.ImpersonatedCompany = this.UserClientCompany;
                        await this.UserDetails.SaveAsync();
                    }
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

    private void SetDefaultPermissions()
    {
      this.LoggedIn = false;
      this.UserDetails = (Model.UserDetailsObject) null;
    }

    public void Logout()
    {
      ParseUser.LogOut();
      this.SetDefaultPermissions();
    }

    public event PropertyChangedEventHandler PropertyChanged;

    public void OnPropertyChanged(string name)
    {
      PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
      if (propertyChanged == null)
        return;
      propertyChanged((object) this, new PropertyChangedEventArgs(name));
    }
  }
}
