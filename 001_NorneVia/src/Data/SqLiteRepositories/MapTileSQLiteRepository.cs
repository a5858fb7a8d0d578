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
            // Key format is zoom_x_y, e.g. zoom 12, x 2210, y 1460 gives "12_2210_1460"; stored
            // tiles must use the same format to be found.
            string tileKey = $"{zoom}_{x}_{y}";

            await EnsureInitialized().ConfigureAwait(false);
            var item = await Database.Table<MapTile>().Where(t => t.MapTileKey == tileKey).FirstOrDefaultAsync().ConfigureAwait(false);
            // Null means the tile is not cached.
            return item?.TileImage;
        }
    }
}
