/*
 * Storage for RegionRoute rows, with a look-up of the rows for one region id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using NorneVia.Models;

namespace NorneVia.Data.Abstractions.RepositoryInterfaces
{
    public interface IRegionRouteRepository : IDataRepository<RegionRoute>
    {
        Task<IEnumerable<RegionRoute>> GetRegionRoutes(int regionId);
    }
}
