/*
 * Gives Customer rows a SQLite repository; all behaviour comes from SQLiteDataRepositoryBase,
 * built on the injected ISQLite.
 */
using NorneVia.Data.Abstractions;
using NorneVia.Data.Abstractions.RepositoryInterfaces;
using NorneVia.DeviceManagers;
using NorneVia.Models;

namespace NorneVia.Data.SqLiteRepositories
{
    public class CustomerSQLiteRepository : SQLiteDataRepositoryBase<Customer>, ICustomerRepository
    {
        public CustomerSQLiteRepository(ISQLite sqLite) : base(sqLite) { }
    }
}
