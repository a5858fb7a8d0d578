/*
 * Extends the generic repository for RouteSource with one lookup that returns the sources
 * belonging to a given region id.
 */
using NorneVia.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace NorneVia.Data.Abstractions.RepositoryInterfaces
{
    public interface IRouteSourceRepository : IDataRepository<RouteSource>
    {
        Task<IEnumerable<RouteSource>> GetRouteSources(int regionId);
    }
}
