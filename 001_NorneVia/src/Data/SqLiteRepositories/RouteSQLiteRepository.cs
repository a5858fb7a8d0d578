using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using NorneVia.Data.Abstractions;
using NorneVia.Data.Abstractions.RepositoryInterfaces;
using NorneVia.DeviceManagers;
using NorneVia.Helpers;
using NorneVia.Models;

namespace NorneVia.Data.SqLiteRepositories
{
    /// <summary>
    /// Reads routes with their images, points and points of interest, scoped by region through the
    /// RegionRoute link table.
    /// </summary>
    public class RouteSQLiteRepository : SQLiteDataRepositoryBase<Route>, IRouteRepository
    {
        public RouteSQLiteRepository(ISQLite sqLite) : base(sqLite)
        {
        }

        /// <summary>
        ///  Return number of routes in the provided region
        /// </summary>
        /// <param name="regionId">Region identifier.</param>
        public async Task<int> GetRouteCountForRegion(int regionId)
        {
            await EnsureInitialized().ConfigureAwait(false);

            return await Database.Table<RegionRoute>()
                    .Where(x => x.RegionId == regionId)
                    .CountAsync()
                    .ConfigureAwait(false);
        }

        /// <summary>
        /// Return routes in the provided region which have the provided difficulty
        /// </summary>
        /// <param name="regionId">Region identifier.</param>
        /// <param name="difficulty">Difficulty identifier.</param>
        public async Task<IEnumerable<Route>> GetRoutesByDifficulty(int regionId, int difficulty)
        {
            await EnsureInitialized().ConfigureAwait(false);

            // The returned id list carries the region's display order, which the final sort
            // reuses.
            var regionRoutes = await GetRegionRouteIds(regionId);

            List<Route> data = await Database.Table<Route>()
                                 .Where(x => regionRoutes.Contains(x.RouteId) && x.Difficulty == difficulty)
                                 .ToListAsync()
                                 .ConfigureAwait(false);

            // Sorts by position in the region's id list, so results keep the region order rather
            // than database order; each IndexOf is a linear scan.
            return data.OrderBy(x => regionRoutes.IndexOf(x.RouteId))
                       .ToList();
        }

        /// <summary>
        ///  Return routes in the provided region which have length greater or equal to minimum as well as smaller or equal to maximum (if provided)
        /// </summary>
        /// <param name="regionId">Region identifier.</param>
        /// <param name="min">Minimum desired route length.</param>
        /// <param name="max">Maximum desired route length.</param>
        public async Task<IEnumerable<Route>> GetRoutesByLength(int regionId, int? min = 0, int? max = null)
        {
            await EnsureInitialized().ConfigureAwait(false);

            IEnumerable<Route> data;

            var regionRoutes = await GetRegionRouteIds(regionId);

            // Two queries are used so the upper bound is left out of the SQL when max is null.
            if (max != null)
            {
                data = await Database.Table<Route>()
                                 .Where(x => regionRoutes.Contains(x.RouteId) && x.RouteLength >= min && x.RouteLength <= max.Value)
                                 .ToListAsync()
                                 .ConfigureAwait(false);
            }
            else
            {
                data = await Database.Table<Route>()
                                 .Where(x => regionRoutes.Contains(x.RouteId) && x.RouteLength >= min)
                                 .ToListAsync()
                                 .ConfigureAwait(false);
            }

            return data.OrderBy(x => regionRoutes.IndexOf(x.RouteId))
                       .ToList();
        }

        /// <summary>
        /// Return routes in the provided region which have the provided source identifier
        /// </summary>
        /// <param name="regionId">Region identifier.</param>
        /// <param name="sourceId">Source identifier.</param>
        public async Task<IEnumerable<Route>> GetRoutesBySource(int regionId, int sourceId)
        {
            await EnsureInitialized().ConfigureAwait(false);

            var regionRoutes = await GetRegionRouteIds(regionId);

            List<Route> data = await Database.Table<Route>()
                                 .Where(x => regionRoutes.Contains(x.RouteId) && x.SourceId == sourceId)
                                 .ToListAsync()
                                 .ConfigureAwait(false);

            return data.OrderBy(x => regionRoutes.IndexOf(x.RouteId))
                       .ToList();
        }

        /// <summary>
        /// Return routes in the provided region
        /// </summary>
        /// <param name="regionId">Region identifier.</param>
        public async Task<IEnumerable<Route>> GetRoutesForRegion(int regionId)
        {
            await EnsureInitialized().ConfigureAwait(false);

            var regionRoutes = await GetRegionRouteIds(regionId);

            List<Route> data = await Database.Table<Route>()
                                 .Where(x => regionRoutes.Contains(x.RouteId))
                                 .ToListAsync()
                                 .ConfigureAwait(false);

            return data.OrderBy(x => regionRoutes.IndexOf(x.RouteId))
                       .ToList();
        }

        /// <summary>
        /// Ids come back ordered by Index, with rows lacking an Index placed last; e.g. indexes 2,
        /// null, 1 give order 1, 2, null.
        /// </summary>
        private async Task<List<int>> GetRegionRouteIds(int regionId)
        {
            // Sorting is done in memory after the fetch so the null-to-MaxValue mapping need not
            // be translated to SQL.
            return (await Database.Table<RegionRoute>()
                            .Where(x => x.RegionId == regionId)
                            .ToListAsync()
                            .ConfigureAwait(false))
                            .OrderBy(x => x.Index ?? int.MaxValue)
                            .Select(x => x.RouteId)
                            .ToList();

        }

        /// <summary>
        /// Return number of images for a provided route
        /// </summary>
        /// <param name="routeId">Route identifier.</param>
        public async Task<int> GetRouteImageCount(int routeId)
        {
            await EnsureInitialized().ConfigureAwait(false);

            return await Database.Table<RouteImage>()
                    .Where(x => x.RouteId == routeId)
                    .CountAsync()
                    .ConfigureAwait(false);
        }

        /// <summary>
        /// Returns list of image identifiers for a provided route
        /// </summary>
        /// <param name="routeId">Route identifier.</param>
        public async Task<IEnumerable<int>> GetRouteImageIds(int routeId)
        {
            await EnsureInitialized().ConfigureAwait(false);

            List<RouteImage> data = await Database.Table<RouteImage>()
                                                  .Where(x => x.RouteId == routeId)
                                                  .ToListAsync()
                                                  .ConfigureAwait(false);

            return data.Select(x => x.ImageId)
                       .ToList();
        }

        /// <summary>
        /// Return routes which have the provided POI
        /// </summary>
        /// <param name="regionId">Region identifier.</param>
        /// <param name="poiId">Point of interest identifier.</param>
        public async Task<List<Route>> GetRoutesWithPoi(int regionId, int poiId)
        {
            await EnsureInitialized().ConfigureAwait(false);

            var data = await Database.Table<RegionRoutePoi>()
                                     .Where(x => x.PoiId == poiId && x.RegionId == regionId)
                                     .ToListAsync()
                                     .ConfigureAwait(false);

            List<int> routeIds = data.Select(x => x.RouteId)
                                     .ToList();

            return await Database.Table<Route>()
                                 .Where(x => routeIds.Contains(x.RouteId))
                                 .ToListAsync()
                                 .ConfigureAwait(false);
        }

        /// <summary>
        /// Return number of POIs for a provided region and route
        /// </summary>
        /// <param name="regionId">Region identifier.</param>
        /// <param name="routeId">Route identifier.</param>
        public async Task<int> GetRoutePoiCount(int regionId, int routeId)
        {
            await EnsureInitialized().ConfigureAwait(false);

            return await Database.Table<RegionRoutePoi>()
                    .Where(x => x.RegionId == regionId && x.RouteId == routeId)
                    .CountAsync()
                    .ConfigureAwait(false);
        }

        /// <summary>
        /// Return list of route points for a provided route
        /// </summary>
        /// <param name="routeId">Route identifier.</param>
        public async Task<List<RoutePoint>> GetRoutePoints(int routeId)
        {
            // Any failure is logged and turned into null, so callers must handle null as well as
            // an empty list.
            try
            {
                await EnsureInitialized().ConfigureAwait(false);

                return (await Database.Table<RoutePoint>()
                                      .Where(x => x.RouteId == routeId)
                                      .ToListAsync()
                                      .ConfigureAwait(false))?.OrderBy(x => x.PointIndex)
                                                              .ToList();

            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex, "Exception occured while getting route points");
                return null;
            }
        }
    }
}
