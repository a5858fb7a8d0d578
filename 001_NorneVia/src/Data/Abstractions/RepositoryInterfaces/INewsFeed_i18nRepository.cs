/*
 * Storage for NewsFeed_i18n rows, fetched for one language id either singly or as a dictionary
 * keyed by int over a batch of news feed ids.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using NorneVia.Models;

namespace NorneVia.Data.Abstractions.RepositoryInterfaces
{
    public interface INewsFeed_i18nRepository : IDataRepository<NewsFeed_i18n>
    {
        Task<Dictionary<int, NewsFeed_i18n>> GetTranslations(IEnumerable<int> newsFeeds, int langId);
        Task<NewsFeed_i18n> GetTranslation(int newsFeedId, int langId);
    }
}
