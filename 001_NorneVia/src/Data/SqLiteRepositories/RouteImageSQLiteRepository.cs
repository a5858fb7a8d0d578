/*
 * Exposes the RouteImage table through the shared SQLite base repository and adds no queries of
 * its own.
 */
using NorneVia.Data.Abstractions;
using NorneVia.Data.Abstractions.RepositoryInterfaces;
using NorneVia.DeviceManagers;
using NorneVia.Models;

namespace NorneVia.Data.SqLiteRepositories
{
    public class RouteImageSQLiteRepository : SQLiteDataRepositoryBase<RouteImage>, IRouteImageRepository
    {
        public RouteImageSQLiteRepository(ISQLite sqLite) :
            base(sqLite)
        {
        }
    }
}
