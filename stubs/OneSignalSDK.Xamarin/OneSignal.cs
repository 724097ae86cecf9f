// Stand-in for the OneSignal push service SDK (OneSignalSDK.Xamarin), which no registry here
// serves. A push service is not rebuilt: it keeps what the app tells it.
using System.Threading.Tasks;

namespace OneSignalSDK.Xamarin
{
    public class OneSignal
    {
        public static OneSignal Default { get; } = new OneSignal();

        public string AppId { get; private set; }
        public string ExternalUserId { get; private set; }
        public bool PushEnabled { get; set; }

        public void Initialize(string appId)
        {
            AppId = appId;
        }

        /// <summary>The phone asks the person; this device's answer is the head's setting.</summary>
        public Task<bool> PromptForPushNotificationsWithUserResponse()
        {
            return Task.FromResult(PushEnabled);
        }

        public Task<bool> SetExternalUserId(string externalId)
        {
            ExternalUserId = externalId;
            return Task.FromResult(true);
        }
    }
}
