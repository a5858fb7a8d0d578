/*
 * Exposes the RoutePoint table through the shared SQLite base repository. The class adds no
 * queries and only passes ISQLite to the base.
 */
using NorneVia.Data.Abstractions;
using NorneVia.Data.Abstractions.RepositoryInterfaces;
using NorneVia.DeviceManagers;
using NorneVia.Models;

namespace NorneVia.Data.SqLiteRepositories
{
    public class RoutePointSQLiteRepository : SQLiteDataRepositoryBase<RoutePoint>, IRoutePointRepository
    {
        public RoutePointSQLiteRepository(ISQLite sqLite) :
            base(sqLite)
        {
        }
    }
}
