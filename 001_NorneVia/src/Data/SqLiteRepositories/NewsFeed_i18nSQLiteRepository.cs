/*
 * Reads translated news feed rows from SQLite for one language, either as a batch keyed by news
 * feed id or as a single lookup. Each query first awaits EnsureInitialized from the shared base
 * before it uses Database.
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
    public class NewsFeed_i18nSQLiteRepository : SQLiteDataRepositoryBase<NewsFeed_i18n>, INewsFeed_i18nRepository
    {
        public NewsFeed_i18nSQLiteRepository(ISQLite sqLite) :
            base(sqLite)
        {
        }

        /// <summary>
        /// An empty id set gives an empty dictionary, and ids with no translation are simply
        /// absent. ToDictionary throws if two matching rows share a NewsFeedId for the same LangId.
        /// </summary>
        public async Task<Dictionary<int, NewsFeed_i18n>> GetTranslations(IEnumerable<int> newsFeeds, int langId)
        {
            await EnsureInitialized().ConfigureAwait(false);

            return (await Database.Table<NewsFeed_i18n>().Where(x => x.LangId == langId && newsFeeds.Contains(x.NewsFeedId)).ToListAsync().ConfigureAwait(false)).ToDictionary(x => x.NewsFeedId, x => x);
        }

        public async Task<NewsFeed_i18n> GetTranslation(int newsFeedId, int langId)
        {
            await EnsureInitialized().ConfigureAwait(false);

            return (await Database.Table<NewsFeed_i18n>().Where(x => x.NewsFeedId == newsFeedId && x.LangId == langId).FirstOrDefaultAsync().ConfigureAwait(false));
        }
    }
}
