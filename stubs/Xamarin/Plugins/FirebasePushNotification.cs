// Stands in for Plugin.FirebasePushNotification (a token string, no service).
using System;
using Plugin.FirebasePushNotification.Abstractions;

namespace Plugin.FirebasePushNotification.Abstractions
{
    public interface IFirebasePushNotification
    {
        string Token { get; }
    }
}

namespace Plugin.FirebasePushNotification
{
    public class FirebasePushNotificationTokenEventArgs : EventArgs
    {
        public FirebasePushNotificationTokenEventArgs(string token)
        {
            Token = token;
        }

        public string Token { get; }
    }

    public static class CrossFirebasePushNotification
    {
        public static IFirebasePushNotification Current { get; } = new DeviceToken();

        private class DeviceToken : IFirebasePushNotification
        {
            /// <summary>
            /// A random GUID per run; the plugin's token is issued by Firebase Cloud Messaging.
            /// </summary>
            public string Token { get; } = Guid.NewGuid().ToString("N");
        }
    }
}
