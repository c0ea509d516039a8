// Stand-in for OneSignalSDK.Xamarin.OneSignal (push notification service): there is no push
// service here, so the client never has a subscription (userId and pushToken stay null),
// the permission prompt answers "not granted", and the external user id is dropped.
using System.Threading.Tasks;
using OneSignalSDK.Xamarin.Core;

namespace OneSignalSDK.Xamarin
{
    public sealed class OneSignal
    {
        public static OneSignal Default { get; } = new OneSignal();

        OneSignal()
        {
        }

        public PushSubscriptionState PushSubscriptionState { get; } = new PushSubscriptionState();

        /// <summary>
        /// This does nothing, while the OneSignal SDK starts up with appId here.
        /// </summary>
        public void Initialize(string appId)
        {
        }

        public Task<bool> PromptForPushNotificationsWithUserResponse() => Task.FromResult(false);

        public Task SetExternalUserId(string externalId) => Task.CompletedTask;
    }
}
