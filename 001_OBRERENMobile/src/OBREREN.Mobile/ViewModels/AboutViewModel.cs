/*
 * Holds a bindable text with the app's version and build number, filled once when the view model
 * is created.
 */
using GalaSoft.MvvmLight;
using Xamarin.Essentials;

namespace OBREREN.Mobile.ViewModels
{
    public class AboutViewModel : ViewModelBase
    {
        private string _versionText;
        public string VersionText
        {
            get { return _versionText; }
            set { if (_versionText != value) { _versionText = value; RaisePropertyChanged(() => VersionText); } }
        }

        public AboutViewModel()
        {
            // Built as the version, a space, then the build in parentheses; set through the
            // property so bound views are notified.
            VersionText = AppInfo.VersionString + " (" + AppInfo.BuildString + ")";
        }
    }
}
