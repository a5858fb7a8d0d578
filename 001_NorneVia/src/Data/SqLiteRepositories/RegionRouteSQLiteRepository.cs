/*
 * Lists the route links stored for one region from the SQLite RegionRoute table, after awaiting
 * EnsureInitialized.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using NorneVia.Data.Abstractions;
using NorneVia.Data.Abstractions.RepositoryInterfaces;
using NorneVia.DeviceManagers;
using NorneVia.Models;

namespace NorneVia.Data.SqLiteRepositories
{
    public class RegionRouteSQLiteRepository : SQLiteDataRepositoryBase<RegionRoute>, IRegionRouteRepository
    {
        public RegionRouteSQLiteRepository(ISQLite sqLite) :
            base(sqLite)
        {
        }

        /// <summary>
        /// Returns the loaded list typed as IEnumerable. A region with no routes yields an empty
        /// sequence, not null.
        /// </summary>
        public async Task<IEnumerable<RegionRoute>> GetRegionRoutes(int regionId)
        {
            await EnsureInitialized().ConfigureAwait(false);

            return (await Database.Table<RegionRoute>().Where(x => x.RegionId == regionId).ToListAsync().ConfigureAwait(false));
        }
    }
}
