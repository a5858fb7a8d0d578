/*
 * Provides SQLite storage for CustomerRegionNewsFeed; all data access is inherited from the
 * generic base class, which receives the injected ISQLite connection.
 */
using NorneVia.Data.Abstractions;
using NorneVia.Data.Abstractions.RepositoryInterfaces;
using NorneVia.DeviceManagers;
using NorneVia.Models;

namespace NorneVia.Data.SqLiteRepositories
{
    public class CustomerRegionNewsFeedSQLiteRepository : SQLiteDataRepositoryBase<CustomerRegionNewsFeed>, ICustomerRegionNewsFeedRepository
    {
        public CustomerRegionNewsFeedSQLiteRepository(ISQLite sqLite) : base(sqLite)
        {
        }
    }
}
