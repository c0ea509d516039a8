// Stand-in for Xamarin.Essentials.Connectivity (network state events): the app only
// subscribes; this stand-in watches nothing, so the event never fires.
using System;

namespace Xamarin.Essentials
{
    public static class Connectivity
    {
        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged
        {
            add { }
            remove { }
        }
    }

    /// <summary>
    /// Carries no NetworkAccess or ConnectionProfiles, unlike the Xamarin.Essentials class.
    /// </summary>
    public class ConnectivityChangedEventArgs : EventArgs
    {
    }
}
