/*
 * Answers image queries for a single point of interest from the SQLite PoiImage table, either as a
 * count or as the full list, awaiting EnsureInitialized before each query.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using NorneVia.Data.Abstractions;
using NorneVia.Data.Abstractions.RepositoryInterfaces;
using NorneVia.DeviceManagers;
using NorneVia.Models;

namespace NorneVia.Data.SqLiteRepositories
{
    public class PoiImageSQLiteRepository : SQLiteDataRepositoryBase<PoiImage>, IPoiImageRepository
    {
        public PoiImageSQLiteRepository(ISQLite sqLite) :
            base(sqLite)
        {
        }

        /// <summary>
        /// Counts the matching rows in the query itself, so an id with no images gives 0 without
        /// loading any rows.
        /// </summary>
        public async Task<int> GetPoiImageCount(int poiId)
        {
            await EnsureInitialized().ConfigureAwait(false);

            return (await Database.Table<PoiImage>().Where(x => x.PoiId == poiId).CountAsync().ConfigureAwait(false));
        }

        public async Task<List<PoiImage>> GetPoiImages(int poiId)
        {
            await EnsureInitialized().ConfigureAwait(false);

            return (await Database.Table<PoiImage>().Where(x => x.PoiId == poiId).ToListAsync().ConfigureAwait(false));
        }
    }
}
