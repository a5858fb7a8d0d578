/*
 * Loads the points of interest linked to a region, or to one route within it, and fills each one's
 * PoiTypes list. Both public methods feed one private query path. It reads RegionRoutePoi to
 * collect POI ids, loads the matching Poi rows, then loads the PoiPoiType rows for the same ids
 * and groups their type ids per POI.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using NorneVia.Data.Abstractions;
using NorneVia.Data.Abstractions.RepositoryInterfaces;
using NorneVia.DeviceManagers;
using NorneVia.Models;

namespace NorneVia.Data.SqLiteRepositories
{
    public class PoiSQLiteRepository : SQLiteDataRepositoryBase<Poi>, IPoiRepository
    {
        public PoiSQLiteRepository(ISQLite sqLite) :
            base(sqLite)
        {
        }

        public async Task<List<Poi>> GetRegionPois(int regionId)
        {
            return await GetRegionRoutePois(regionId);
        }

        public async Task<List<Poi>> GetRoutePois(int regionId, int routeId)
        {
            return await GetRegionRoutePois(regionId, routeId);
        }

        /// <summary>
        /// A null routeId means every route in the region. Distinct runs in memory after the rows
        /// load, so a POI linked through several routes is fetched only once.
        /// </summary>
        private async Task<List<Poi>> GetRegionRoutePois(int regionId, int? routeId = null)
        {
            await EnsureInitialized().ConfigureAwait(false);

            var regionRoutePois = new List<int>();

            if (routeId.HasValue)
            {
                regionRoutePois = (await Database.Table<RegionRoutePoi>()
                    .Where(x => x.RegionId == regionId && x.RouteId == routeId)
                    .ToListAsync()
                    .ConfigureAwait(false)).Select(x => x.PoiId).Distinct().ToList();
            }
            else
            {
                regionRoutePois = (await Database.Table<RegionRoutePoi>()
                    .Where(x => x.RegionId == regionId)
                    .ToListAsync()
                    .ConfigureAwait(false)).Select(x => x.PoiId).Distinct().ToList();
            }

            var pois = await Database.Table<Poi>()
                .Where(x => regionRoutePois.Contains(x.PoiId))
                .ToListAsync()
                .ConfigureAwait(false);

            var poiTypes = await Database.Table<PoiPoiType>()
                .Where(x => regionRoutePois.Contains(x.PointOfInterestId))
                .ToListAsync()
                .ConfigureAwait(false);

            // Groups type ids by POI id: rows (5,2), (5,7) and (9,3) give {5: [2, 7], 9: [3]}, and
            // a repeated row repeats its type id.
            var poiTypesDict = new Dictionary<int, List<int>>();

            foreach (var poiType in poiTypes)
            {
                if (poiTypesDict.ContainsKey(poiType.PointOfInterestId))
                {
                    poiTypesDict[poiType.PointOfInterestId].Add(poiType.PoiTypeId);
                }
                else
                {
                    poiTypesDict.Add(poiType.PointOfInterestId, new List<int> { poiType.PoiTypeId });
                }
            }

            foreach (var poi in pois)
            {
                // POIs with no type rows get an empty list, so callers see a list rather than
                // null.
                poi.PoiTypes = poiTypesDict.ContainsKey(poi.PoiId) ? poiTypesDict[poi.PoiId] : new List<int>();
            }

            return pois;
        }
    }
}
