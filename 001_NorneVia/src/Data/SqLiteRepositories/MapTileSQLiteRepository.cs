/*
 * Reads cached map tiles from SQLite. GetMapTile returns the stored image bytes for one zoom level
 * and x/y position, or null when no tile is stored there.
 */
using System.Linq;
using System.Threading.Tasks;
using NorneVia.Data.Abstractions;
using NorneVia.Data.Abstractions.RepositoryInterfaces;
using NorneVia.DeviceManagers;
using NorneVia.Models;

namespace NorneVia.Data.SqLiteRepositories
{
    public class MapTileSQLiteRepository : SQLiteDataRepositoryBase<MapTile>, IMapTileRepository
    {
        public MapTileSQLiteRepository(ISQLite sqLite) : base(sqLite) { }

        public async Task<byte[]> GetMapTile(int zoom, int x, int y)
        {
            await EnsureInitialized().ConfigureAwait(false);
            // All three coordinates must match. If several rows share them, the first one returned
            // is used.
            var item = await Database.Table<MapTile>().Where(t => t.zoom == zoom && t.x == x && t.y == y).FirstOrDefaultAsync().ConfigureAwait(false);
            return item?.TileImage;
        }
    }
}
