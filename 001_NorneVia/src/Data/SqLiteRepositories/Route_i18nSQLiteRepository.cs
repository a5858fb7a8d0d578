/*
 * Reads route translations from SQLite, filtered by language and optionally by route, through the
 * connection of the SQLite repository base. Each query awaits EnsureInitialized first so that the
 * Route_i18n table exists.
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
    public class Route_i18nSQLiteRepository : SQLiteDataRepositoryBase<Route_i18n>, IRoute_i18nRepository
    {
        public Route_i18nSQLiteRepository(ISQLite sqLite) : base(sqLite)
        {
        }

        /// <summary>
        /// Returns route translation for the provided languge
        /// </summary>
        /// <returns>The translation.</returns>
        /// <param name="routeId">Route identifier.</param>
        /// <param name="langId">Language identifier.</param>
        public async Task<Route_i18n> GetTranslation(int routeId, int langId)
        {
            await EnsureInitialized().ConfigureAwait(false);

            // FirstOrDefaultAsync yields null when the route has no translation in that language,
            // and when several exist it yields the first row the query returns.
            var result = await Database.Table<Route_i18n>()
                          .Where(x => x.RouteId == routeId && x.LangId == langId)
                          .FirstOrDefaultAsync()
                          .ConfigureAwait(false);

            return result;
        }

        /// <summary>
        /// Return all route translations for provided language
        /// </summary>
        /// <param name="langId">Language identifier.</param>
        public async Task<Dictionary<int, Route_i18n>> GetTranslations(int langId)
        {
            await EnsureInitialized().ConfigureAwait(false);

            var results = await Database.Table<Route_i18n>()
                          .Where(x => x.LangId == langId)
                          .ToListAsync()
                          .ConfigureAwait(false);

            // Keyed by RouteId, and ToDictionary throws ArgumentException if two rows for the same
            // language share a RouteId.
            return results?.ToDictionary(x => x.RouteId, x => x);
        }

        /// <summary>
        /// Same keying as the language-only overload, restricted to the given route ids.
        /// </summary>
        public async Task<Dictionary<int, Route_i18n>> GetTranslations(IEnumerable<int> routes, int langId)
        {
            await EnsureInitialized().ConfigureAwait(false);

            // sqlite-net translates routes.Contains into an SQL IN list, and an empty routes
            // sequence gives an empty dictionary.
            var results = await Database.Table<Route_i18n>()
                          .Where(x => x.LangId == langId && routes.Contains(x.RouteId))
                          .ToListAsync()
                          .ConfigureAwait(false);

            return results?.ToDictionary(x => x.RouteId, x => x);
        }
    }
}
