/*
 * Lists route sources for one region from the SQLite RouteSource table, awaiting EnsureInitialized
 * before the query.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using NorneVia.Data.Abstractions;
using NorneVia.Data.Abstractions.RepositoryInterfaces;
using NorneVia.DeviceManagers;
using NorneVia.Models;

namespace NorneVia.Data.SqLiteRepositories
{
    public class RouteSourceSQLiteRepository : SQLiteDataRepositoryBase<RouteSource>, IRouteSourceRepository
    {
        public RouteSourceSQLiteRepository(ISQLite sqLite) :
            base(sqLite)
        {
        }

        /// <summary>
        /// Filters on the RegionID column, spelled with a capital ID. When no rows match, it
        /// returns an empty list.
        /// </summary>
        public async Task<IEnumerable<RouteSource>> GetRouteSources(int regionId)
        {
            await EnsureInitialized().ConfigureAwait(false);

            return (await Database.Table<RouteSource>().Where(x => x.RegionID == regionId).ToListAsync().ConfigureAwait(false));
        }
    }
}
