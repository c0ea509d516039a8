// Stand-in for OneSignalSDK.Xamarin.Core.PushSubscriptionState (push subscription details):
// without a push service there is no subscription, so both values are null.
namespace OneSignalSDK.Xamarin.Core
{
    public sealed class PushSubscriptionState
    {
        public string userId => null;

        public string pushToken => null;
    }
}
