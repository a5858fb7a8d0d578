/*
 * Registers and unregisters a broadcast receiver through the application context rather than a
 * caller's own context; RegisterReceiver returns the sticky intent Android hands back, or null.
 */
using Android.Content;

namespace NorneVia.Droid.Extensions
{
    public static class BroadcastReceiverExtensions
    {
        public static Intent RegisterReceiver(this BroadcastReceiver receiver, IntentFilter intentFilter)
        {
			return global::Android.App.Application.Context.RegisterReceiver(receiver, intentFilter);
        }

        public static void UnregisterReceiver(this BroadcastReceiver receiver)
        {
            global::Android.App.Application.Context.UnregisterReceiver(receiver);
        }
    }
}
