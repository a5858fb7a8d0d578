/*
 * Adds translation lookups for a language id to the generic repository: all translations as a
 * dictionary, a dictionary limited to the given route ids, or one route's translation.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using NorneVia.Models;

namespace NorneVia.Data.Abstractions.RepositoryInterfaces
{
    public interface IRoute_i18nRepository : IDataRepository<Route_i18n>
    {
        Task<Dictionary<int, Route_i18n>> GetTranslations(int langId);
        Task<Dictionary<int, Route_i18n>> GetTranslations(IEnumerable<int> routes, int langId);
        Task<Route_i18n> GetTranslation(int routeId, int langId);
    }
}
