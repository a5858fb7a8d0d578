/*
 * Turns image ids into download URLs. The URLs come from stored Image rows, or are built from
 * WelrorelApiSettings.ImageDownloadUrl followed by the id. GetImageUrls resolves many ids with one
 * query. GetImageUrl resolves a single id through the base GetItem and falls back per image.
 */
using NorneVia.Data.Abstractions;
using NorneVia.Data.Abstractions.RepositoryInterfaces;
using NorneVia.DeviceManagers;
using NorneVia.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using NorneVia.Services;

namespace NorneVia.Data.SqLiteRepositories
{
    public class ImageSQLiteRepository : SQLiteDataRepositoryBase<Image>, IImageRepository
    {
        public ImageSQLiteRepository(ISQLite sqLite) : base(sqLite) { }

        public async Task<IEnumerable<string>> GetImageUrls(IEnumerable<int> images)
        {
            await EnsureInitialized().ConfigureAwait(false);
            var itemUrls = await Database.Table<Image>().Where(x => images.Contains(x.ImageId)).ToListAsync().ConfigureAwait(false);
            // A non-null list, even an empty one, yields only the URLs of images that are stored,
            // and ids without a row are dropped. Built URLs are used only for a null result.
            return itemUrls != null
                ? itemUrls.Select(x => x.ImageUrl)
                : images.Select(x => $"{WelrorelApiSettings.ImageDownloadUrl}/{x}");
        }

        public async Task<string> GetImageUrl(int imageId)
        {
            var imageFromSettings = await GetItem(imageId).ConfigureAwait(false);
            // A missing row or a null ImageUrl falls back to a built URL; for example, id 42 gives
            // ImageDownloadUrl + "/42".
            return imageFromSettings?.ImageUrl ?? $"{WelrorelApiSettings.ImageDownloadUrl}/{imageId}";
        }
    }
}
