/*
 * Platform contract with a single call that reports memory information as a MemoryInfo.
 */
using NorneVia.Helpers;

namespace NorneVia.DeviceManagers
{
    public interface IMemoryService
    {
        MemoryInfo GetInfo();
    }
}
