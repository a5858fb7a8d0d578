/*
 * Storage for WelrorelAd rows, with a list of all active ads, a list of ads for one page id and a
 * total count.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using NorneVia.Models;

namespace NorneVia.Data.Abstractions.RepositoryInterfaces
{
    public interface IWelrorelAdRepository : IDataRepository<WelrorelAd>
    {
        Task<IEnumerable<WelrorelAd>> GetAllActiveAds();
        Task<IEnumerable<WelrorelAd>> GetAdsForPage(int pageId);
        Task<int> TotalAdsCount();
    }
}
