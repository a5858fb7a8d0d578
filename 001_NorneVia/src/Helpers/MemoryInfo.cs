/*
 * Derives used memory and two usage ratios from the free, total and maximum memory values.
 */
namespace NorneVia.Helpers
{
    public class MemoryInfo
    {
        public long FreeMemory { get; set; }
        public long MaxMemory { get; set; }
        public long TotalMemory { get; set; }
        public long UsedMemory => TotalMemory - FreeMemory;

        /// <summary>
        /// A zero TotalMemory (or MaxMemory) gives NaN or infinity rather than throwing.
        /// </summary>
        public double HeapUsage()
        {
            return (double)UsedMemory / TotalMemory;
        }

        public double Usage()
        {
            return (double)UsedMemory / MaxMemory;
        }
    }
}
