/*
 * Exposes the PoiPoiType link table, which pairs point-of-interest ids with type ids, through the
 * shared SQLite base with no added queries.
 */
using NorneVia.Data.Abstractions;
using NorneVia.Data.Abstractions.RepositoryInterfaces;
using NorneVia.DeviceManagers;
using NorneVia.Models;

namespace NorneVia.Data.SqLiteRepositories
{
    public class PoiPoiTypeSQLiteRepository : SQLiteDataRepositoryBase<PoiPoiType>, IPoiPoiTypeRepository
    {
        public PoiPoiTypeSQLiteRepository(ISQLite sqLite) :
            base(sqLite)
        {
        }
    }
}
