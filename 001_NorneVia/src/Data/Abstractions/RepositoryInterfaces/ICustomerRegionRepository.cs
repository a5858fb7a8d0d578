/*
 * Storage for CustomerRegion rows, with look-ups by customer id that return either the rows
 * themselves or a list of int ids.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using NorneVia.Models;

namespace NorneVia.Data.Abstractions.RepositoryInterfaces
{
    public interface ICustomerRegionRepository : IDataRepository<CustomerRegion>
    {
        Task<IEnumerable<int>> GetCustomerRegionIds(int customerId);
        Task<IEnumerable<CustomerRegion>> GetCustomerRegions(int customerId);
    }
}
