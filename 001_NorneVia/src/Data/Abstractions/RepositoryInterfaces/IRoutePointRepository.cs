/*
 * Storage for RoutePoint rows; adds nothing to the generic contract.
 */
using NorneVia.Models;

namespace NorneVia.Data.Abstractions.RepositoryInterfaces
{
    public interface IRoutePointRepository : IDataRepository<RoutePoint>
    {
    }
}
