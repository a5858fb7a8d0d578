/*
 * Gives NewsFeedImage rows a SQLite repository; all behaviour comes from SQLiteDataRepositoryBase,
 * built on the injected ISQLite.
 */
using NorneVia.Data.Abstractions;
using NorneVia.Data.Abstractions.RepositoryInterfaces;
using NorneVia.DeviceManagers;
using NorneVia.Models;

namespace NorneVia.Data.SqLiteRepositories
{
    public class NewsFeedImageSQLiteRepository : SQLiteDataRepositoryBase<NewsFeedImage>, INewsFeedImageRepository
    {
        public NewsFeedImageSQLiteRepository(ISQLite sqLite) : base(sqLite) { }
    }
}
