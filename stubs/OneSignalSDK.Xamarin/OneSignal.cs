// Stand-in for the OneSignal push service (OneSignalSDK.Xamarin). It is not rebuilt: this phone
// has one device id that stays the same in its data folder, push is on or off as the app sets it,
// and the phone (stubs/Phone) raises NotificationOpened when the user opens a push; a new phone
// starts with a fresh instance (Reset).
using System;
using System.IO;
using System.Runtime.CompilerServices;
using OneSignalSDK.Xamarin.Core;

[assembly: InternalsVisibleTo("Phone")]

namespace OneSignalSDK.Xamarin.Core
{
    public class Notification
    {
        public string title { get; set; }
        public string body { get; set; }
    }

    public class NotificationOpenedResult
    {
        public Notification notification { get; set; }
    }

    public class PushSubscriptionState
    {
        public string userId { get; set; }
    }

    public delegate void NotificationOpenedDelegate(NotificationOpenedResult result);
}

namespace OneSignalSDK.Xamarin
{
    public class OneSignal
    {
        public static OneSignal Default { get; private set; } = new OneSignal();

        internal static void Reset() => Default = new OneSignal();

        public bool PushEnabled { get; set; }

        public event NotificationOpenedDelegate NotificationOpened;

        public void Initialize(string appId) { }

        public void PromptForPushNotificationsWithUserResponse() { }

        /// <summary>This phone's device id, made once and kept in the phone's data folder.</summary>
        public PushSubscriptionState PushSubscriptionState
        {
            get
            {
                var file = Path.Combine(global::Xamarin.Essentials.FileSystem.AppDataDirectory, "onesignal_device_id.txt");
                if (!File.Exists(file))
                    File.WriteAllText(file, Guid.NewGuid().ToString());
                return new PushSubscriptionState { userId = File.ReadAllText(file).Trim() };
            }
        }

        /// <summary>The user opens a push notification on the phone.</summary>
        public void Open(string title, string body) =>
            NotificationOpened?.Invoke(new NotificationOpenedResult { notification = new Notification { title = title, body = body } });
    }
}
