/*
 * Storage for Region rows, with a look-up of the regions for one customer id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using NorneVia.Models;

namespace NorneVia.Data.Abstractions.RepositoryInterfaces
{
    public interface IRegionRepository : IDataRepository<Region>
    {
        Task<IEnumerable<Region>> GetCustomerRegions(int customerId);
    }
}
