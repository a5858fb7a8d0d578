/*
 * Storage for NewsFeed rows, with per-customer feed lists and counts, a featured list optionally
 * narrowed by region id, and a feed's image count and ids.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using NorneVia.Models;

namespace NorneVia.Data.Abstractions.RepositoryInterfaces
{
    public interface INewsFeedRepository : IDataRepository<NewsFeed>
    {
        Task<IEnumerable<NewsFeed>> GetActiveNewsFeed(int customerId);
        Task<int> GetActiveNewsFeedCount(int customerId);
        Task<int> GetNewsFeedImageCount(int newsFeedID);
        Task<IEnumerable<int>> GetNewsFeedImageIds(int newsFeedId);
        Task<IEnumerable<NewsFeed>> GetFeaturedNewsFeed(int customerId, int? regionId);
    }
}
