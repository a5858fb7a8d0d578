/*
 * Declares the route data contract: on top of the generic repository operations, it adds queries
 * that filter a region's routes by difficulty, length, source or POI, plus route counts, a route's
 * image ids and image count, and its route points.
 */
using NorneVia.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace NorneVia.Data.Abstractions.RepositoryInterfaces
{
    public interface IRouteRepository : IDataRepository<Route>
    {
        Task<IEnumerable<Route>> GetRoutesByDifficulty(int regionId, int difficulty);
        /// <summary>
        /// Both bounds are nullable; a caller that omits them passes 0 for min and null for max.
        /// </summary>
        Task<IEnumerable<Route>> GetRoutesByLength(int regionId, int? min = 0, int? max = null);
        Task<IEnumerable<Route>> GetRoutesBySource(int regionId, int sourceId);
        Task<IEnumerable<Route>> GetRoutesForRegion(int regionId);
        Task<int> GetRouteCountForRegion(int regionId);
        Task<IEnumerable<int>> GetRouteImageIds(int routeId);
        Task<int> GetRouteImageCount(int routeId);
        Task<List<Route>> GetRoutesWithPoi(int regionId, int poiId);
        Task<int> GetRoutePoiCount(int regionId, int routeId);
        Task<List<RoutePoint>> GetRoutePoints(int routeId);
    }
}
