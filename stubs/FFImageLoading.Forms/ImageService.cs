// Stand-in for FFImageLoading.ImageService (FFImageLoading package, not served here): the memory
// cache of loaded images, keyed by their address.
using System.Collections.Concurrent;
using System.Threading.Tasks;
using FFImageLoading.Cache;

namespace FFImageLoading
{
    public class ImageService
    {
        public static ImageService Instance { get; } = new ImageService();

        /// <summary>
        /// Images held in memory by key; a renderer adds them as it loads them.
        /// </summary>
        public ConcurrentDictionary<string, byte[]> MemoryCache { get; } = new ConcurrentDictionary<string, byte[]>();

        public Task InvalidateCacheEntryAsync(string key, CacheType cacheType)
        {
            MemoryCache.TryRemove(key, out _);
            return Task.CompletedTask;
        }
    }
}

namespace FFImageLoading.Cache
{
    public enum CacheType
    {
        Memory,
        Disk,
        All
    }
}
