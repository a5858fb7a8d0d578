/*
 * Fetches translated point-of-interest rows from SQLite for one language, either singly or as a
 * batch keyed by PoiId. Each method awaits EnsureInitialized before it queries Database.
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
    public class Poi_i18nSQLiteRepository : SQLiteDataRepositoryBase<Poi_i18n>, IPoi_i18nRepository
    {
        public Poi_i18nSQLiteRepository(ISQLite sqLite) :
            base(sqLite)
        {
        }

        /// <summary>
        /// Returns the default value when no row has this PoiId and LangId.
        /// </summary>
        public async Task<Poi_i18n> GetTranslation(int poiId, int langId)
        {
            await EnsureInitialized().ConfigureAwait(false);

            return (await Database.Table<Poi_i18n>().Where(x => x.PoiId == poiId && x.LangId == langId).FirstOrDefaultAsync().ConfigureAwait(false));
        }

        /// <summary>
        /// Keyed by PoiId, so two rows sharing a PoiId in one language make ToDictionary throw. Ids
        /// with no translation are simply absent.
        /// </summary>
        public async Task<Dictionary<int, Poi_i18n>> GetTranslations(IEnumerable<int> pois, int langId)
        {
            await EnsureInitialized().ConfigureAwait(false);

            return (await Database.Table<Poi_i18n>().Where(x => x.LangId == langId && pois.Contains(x.PoiId)).ToListAsync().ConfigureAwait(false)).ToDictionary(x => x.PoiId, x => x);
        }
    }
}
