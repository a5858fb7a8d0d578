/*
 * Registers with the Xamarin.Forms DependencyService an Android memory-info service, which passes
 * the current activity from the CurrentActivity plugin to MemoryHelper and returns the MemoryInfo
 * it builds.
 */
using NorneVia.DeviceManagers;
using NorneVia.Helpers;
using Plugin.CurrentActivity;
using Xamarin.Forms;

[assembly: Dependency(typeof(NorneVia.Droid.DeviceManagers.AndroidMemoryService))]

namespace NorneVia.Droid.DeviceManagers
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Interoperability", "CA1416:Provjera kompatibilnosti platforme", Justification = "<Nedovršeno>")]
    public class AndroidMemoryService : IMemoryService
    {
        public AndroidMemoryService()
        {
        }

        public MemoryInfo GetInfo()
        {
            return MemoryHelper.GetMemoryInfo(CrossCurrentActivity.Current.Activity);
        }
    }
}
