// Stand-in replacement for Acr.UserDialogs: UserDialogs.Instance shows loading texts and alerts on the text screen
// (Xamarin.Forms stand-in's dialog log) instead of native dialogs.
using System;
using Xamarin.Forms.Internals;

namespace Acr.UserDialogs
{
    public interface IProgressDialog : IDisposable { }

    public interface IUserDialogs
    {
        void ShowLoading(string title = null);
        void HideLoading();
        IProgressDialog Loading(string title = null);
        IDisposable Alert(string message, string title = null);
    }

    public static class UserDialogs
    {
        public static IUserDialogs Instance { get; set; } = new ScreenDialogs();
    }

    sealed class ScreenDialogs : IUserDialogs
    {
        sealed class Closer : IProgressDialog
        {
            readonly Action close;
            public Closer(Action close) { this.close = close; }
            public void Dispose() => close?.Invoke();
        }

        public void ShowLoading(string title = null) => ScreenLog.ShowLoading(title);
        public void HideLoading() => ScreenLog.HideLoading();

        public IProgressDialog Loading(string title = null)
        {
            ScreenLog.ShowLoading(title);
            return new Closer(ScreenLog.HideLoading);
        }

        public IDisposable Alert(string message, string title = null)
        {
            ScreenLog.Alert(title, message);
            // Disposing does nothing in this stub, whereas in Acr.UserDialogs disposing what Alert
            // returns dismisses the alert.
            return new Closer(null);
        }
    }
}
