// Stand-in for Microsoft.AppCenter and Microsoft.AppCenter.Push (not served here): records that
// AppCenter is configured; the phone stand-in delivers pushes through Push.Deliver.
using System;
using System.Collections.Generic;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static bool Configured { get; private set; }

        public static void Start(string appSecret, params Type[] services)
        {
            Configured = true;
        }
    }
}

namespace Microsoft.AppCenter.Push
{
    public static class Push
    {
        public static event EventHandler<PushNotificationReceivedEventArgs> PushNotificationReceived;

        /// <summary>
        /// The phone stand-in's side: a push arriving on the device.
        /// </summary>
        public static void Deliver(string title, string message, IDictionary<string, string> customData)
        {
            PushNotificationReceived?.Invoke(null, new PushNotificationReceivedEventArgs { Title = title, Message = message, CustomData = customData });
        }
    }

    public class PushNotificationReceivedEventArgs : EventArgs
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public IDictionary<string, string> CustomData { get; set; }
    }
}
