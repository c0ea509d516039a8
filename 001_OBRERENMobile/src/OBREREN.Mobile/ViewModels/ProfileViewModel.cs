/*
 * Shows the signed-in user's profile, read from the UserAccess singleton, and handles logout. The
 * constructor creates the empty unit list and then calls RefreshDetails, which copies the user
 * fields and starts RefreshBusinessUnits. RefreshBusinessUnits fills the allowed-unit list once.
 * Logout removes two secure-storage entries, logs out the Parse user and replaces the main page
 * with the login page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using OBREREN.Mobile.Views;
using welleDex.Shared.Common;
using welleDex.Shared.DataService;
using welleDex.Shared.Interfaces;
using welleDex.Shared.Model;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Parse;
using Xamarin.Essentials;
using Xamarin.Forms;
using Acr.UserDialogs;
using Microsoft.AppCenter.Crashes;

namespace OBREREN.Mobile.ViewModels
{
    public class ProfileViewModel : ViewModelBase
    {
        private readonly IBusinessUnitsDataService _businessDataService;

        private string _loginName;
        public string LoginName
        {
            get { return _loginName; }
            set
            {
                if (_loginName != value)
                {
                    _loginName = value;
                    RaisePropertyChanged(() => LoginName);
                }
            }
        }

        private string _profileName;
        public string ProfileName
        {
            get { return _profileName; }
            set
            {
                if (_profileName != value)
                {
                    _profileName = value;
                    RaisePropertyChanged(() => ProfileName);
                }
            }
        }

        private string _roleName;
        public string RoleName
        {
            get { return _roleName; }
            set
            {
                if (_roleName != value)
                {
                    _roleName = value;
                    RaisePropertyChanged(() => RoleName);
                }
            }
        }

        private string _emailAddress;
        public string EmailAddress
        {
            get { return _emailAddress; }
            set
            {
                if (_emailAddress != value)
                {
                    _emailAddress = value;
                    RaisePropertyChanged(() => EmailAddress);
                }
            }
        }

        private bool _specialUser;
        public bool SpecialUser
        {
            get { return _specialUser; }
            set
            {
                if (_specialUser != value)
                {
                    _specialUser = value;
                    RaisePropertyChanged(() => SpecialUser);
                }
            }
        }

        private ObservableCollection<BusinessUnitObject> _allowedBuList;
        public ObservableCollection<BusinessUnitObject> AllowedBuList
        {
            get { return _allowedBuList; }
            set
            {
                if (_allowedBuList != value)
                {
                    _allowedBuList = value;
                    RaisePropertyChanged(() => AllowedBuList);
                }
            }
        }

        private string _companyName;
        public string CompanyName
        {
            get { return _companyName; }
            set
            {
                if (_companyName != value)
                {
                    _companyName = value;
                    RaisePropertyChanged(() => CompanyName);
                }
            }
        }

        /// <summary>
        /// Declared async void and started without awaiting. The list is loaded only while it is
        /// empty: special users get every unit from the service, and other users get a copy of
        /// AllowedBusinessUnits. Errors are reported and shown in an alert.
        /// </summary>
        private async void RefreshBusinessUnits()
        {
            try
            {
                if (AllowedBuList.Count == 0)
                {
                    if (UserAccess.Instance.IsSpecialUser)
                    {
                        AllowedBuList = new ObservableCollection<BusinessUnitObject>(
                           await _businessDataService.GetAllBusinessUnits(new ViewQuerySelectionObject()));
                    }
                    else
                    {
                        // With no allowed units, the list stays empty.
                        if (UserAccess.Instance.AllowedBusinessUnits.Count > 0)
                        {
                            AllowedBuList = new ObservableCollection<BusinessUnitObject>(UserAccess.Instance.AllowedBusinessUnits);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                var attributes = new Dictionary<string, string> { { "Function", "RefreshBusinessUnits" } };
                Crashes.TrackError(ex, attributes);

                UserDialogs.Instance.Alert("There was an error loading the business units!", "Load Error");
            }
        }

        /// <summary>
        /// Logged-in users have their details copied from UserAccess. Otherwise every text field
        /// shows "Error!" and the unit list is emptied.
        /// </summary>
        public void RefreshDetails()
        {
            if (UserAccess.Instance.LoggedIn)
            {
                LoginName = UserAccess.Instance.UserName;

                ProfileName = UserAccess.Instance.UserProfile;

                EmailAddress = UserAccess.Instance.UserDetails.ProfileEmail;

                SpecialUser = UserAccess.Instance.IsSpecialUser;

                // An impersonated company, when present, takes priority over the user's own client
                // company.
                CompanyName = UserAccess.Instance.ImpersonatedCompany == null ?
                    UserAccess.Instance.UserClientCompany.CompanyName :
                    UserAccess.Instance.ImpersonatedCompany.CompanyName;

                // Allowed Business Units Access
                RefreshBusinessUnits();
            }
            else
            {
                LoginName = "Error!";
                ProfileName = "Error!";
                // Cleared in place, so the list stays the same instance. A later
                // RefreshBusinessUnits then sees a count of 0 and reloads it.
                AllowedBuList.Clear();
                EmailAddress = "Error!";
                SpecialUser = false;
                CompanyName = "Error!";
            }
        }

        public RelayCommand LogoutCommand { get; }

        public ProfileViewModel()
        {
            _businessDataService = new BusinessUnitsDataService();

            // Must exist before RefreshDetails runs, because both of its branches use this list.
            AllowedBuList = new ObservableCollection<BusinessUnitObject>();

            LogoutCommand = new RelayCommand(ExecuteLogout, CanExecuteLogout);

            RefreshDetails();
        }

        private bool CanExecuteLogout()
        {
            return true;
        }

        /// <summary>
        /// Failures while removing the stored entries are ignored, so the Parse logout and the
        /// return to the login page still happen.
        /// </summary>
        private void ExecuteLogout()
        {
            try
            {
                SecureStorage.Remove("details_one");
                SecureStorage.Remove("details_two");
            }
            catch (Exception)
            {
            }

            ParseUser.LogOut();
            // A new NavigationPage root replaces the whole navigation stack.
            Application.Current.MainPage = new NavigationPage(new LoginPage());
        }
    }
}
