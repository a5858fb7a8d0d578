using NorneVia.Helpers;

namespace NorneVia.Droid.DeviceManagers
{
    public static class MemoryHelper
    {
        /// <summary>
        /// The app's memory figures as the Java runtime reports them, in bytes.
        /// </summary>
        public static MemoryInfo GetMemoryInfo(global::Android.App.Activity activity)
        {
            var runtime = Java.Lang.Runtime.GetRuntime();
            return new MemoryInfo
            {
                FreeMemory = runtime.FreeMemory(),
                MaxMemory = runtime.MaxMemory(),
                TotalMemory = runtime.TotalMemory()
            };
        }
    }
}
