/*
 * Storage for CustomerRegionNewsFeed rows; adds nothing to the generic contract.
 */
using NorneVia.Models;

namespace NorneVia.Data.Abstractions.RepositoryInterfaces
{
    public interface ICustomerRegionNewsFeedRepository : IDataRepository<CustomerRegionNewsFeed>
    {
    }
}
