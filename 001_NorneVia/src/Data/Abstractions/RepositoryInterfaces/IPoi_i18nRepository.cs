/*
 * Storage for Poi_i18n rows, fetched for one language id either singly or as a dictionary keyed by
 * int over a batch of Poi ids.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using NorneVia.Models;

namespace NorneVia.Data.Abstractions.RepositoryInterfaces
{
    public interface IPoi_i18nRepository : IDataRepository<Poi_i18n>
    {
        Task<Poi_i18n> GetTranslation(int poiId, int langId);
        Task<Dictionary<int, Poi_i18n>> GetTranslations(IEnumerable<int> pois, int langId);
    }
}
