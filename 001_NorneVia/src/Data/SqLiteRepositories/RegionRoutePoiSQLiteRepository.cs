/*
 * Exposes the RegionRoutePoi link table, which ties region and route ids to POI ids, through the
 * shared SQLite base repository unchanged.
 */
using NorneVia.Data.Abstractions;
using NorneVia.Data.Abstractions.RepositoryInterfaces;
using NorneVia.DeviceManagers;
using NorneVia.Models;

namespace NorneVia.Data.SqLiteRepositories
{
    public class RegionRoutePoiSQLiteRepository : SQLiteDataRepositoryBase<RegionRoutePoi>, IRegionRoutePoiRepository
    {
        public RegionRoutePoiSQLiteRepository(ISQLite sqLite) :
            base(sqLite)
        {
        }
    }
}
