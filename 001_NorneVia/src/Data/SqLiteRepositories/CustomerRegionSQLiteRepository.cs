/*
 * Keeps the links between customers and regions in SQLite, reads them back per customer, and
 * removes one link together with the content that only its region uses. RemoveItem works in stages
 * on the link's RegionId. First it collects the news feeds, POIs and routes that no other region
 * references and deletes them with their dependent rows. Then it drops the region's remaining
 * route links, the region row and the link itself. Every method awaits EnsureInitialized before it
 * touches Database.
 */
using NorneVia.Data.Abstractions;
using NorneVia.Data.Abstractions.RepositoryInterfaces;
using NorneVia.DeviceManagers;
using System;
using System.Collections.Generic;
using NorneVia.Models;
using System.Threading.Tasks;
using System.Linq;
using Xamarin.Forms;

namespace NorneVia.Data.SqLiteRepositories
{
    public class CustomerRegionSQLiteRepository : SQLiteDataRepositoryBase<CustomerRegion>, ICustomerRegionRepository
    {
        public CustomerRegionSQLiteRepository(ISQLite sqLite) : base(sqLite) { }

        /// <summary>
        /// Returns only the region ids. Select is lazy, so the projection runs when the caller
        /// enumerates it, and the null-conditional passes a null list through as null.
        /// </summary>
        public async Task<IEnumerable<int>> GetCustomerRegionIds(int customerId)
        {
            await EnsureInitialized().ConfigureAwait(false);
            var customerRegions = await Database.Table<CustomerRegion>().Where(x => x.CustomerId == customerId).ToListAsync().ConfigureAwait(false);
            return customerRegions?.Select(x => x.RegionId);
        }

        public async Task<IEnumerable<CustomerRegion>> GetCustomerRegions(int customerId)
        {
            await EnsureInitialized().ConfigureAwait(false);
            return await Database.Table<CustomerRegion>().Where(x => x.CustomerId == customerId).ToListAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Returns true once every delete has been awaited. An exception from any awaited call
        /// propagates to the caller instead of producing false.
        /// </summary>
        public async Task<bool> RemoveItem(CustomerRegion customerRegion)
        {
            // The RegionId is read before initialization, so a null customerRegion throws here
            // before any database work.
            var regionId = customerRegion.RegionId;

            await EnsureInitialized().ConfigureAwait(false);

            // The self left join pairs each feed row of this region with rows of other regions
            // that carry the same NewsFeedId, and "rr2.RegionId is null" keeps only the feeds that
            // have no such partner. For example, if feed 7 is linked to regions 3 and 5 and feed 8
            // only to region 3, removing region 3 selects feed 8 alone.
            var toDeleteNewsRegions = await Database.QueryAsync<CustomerRegionNewsFeed>(@"select rr1.*
																								from
																									CustomerRegionNewsFeeds rr1
																								left outer join CustomerRegionNewsFeeds rr2 on
																									rr2.RegionId <> rr1.RegionId and
                                                                                            rr2.NewsFeedId = rr1.NewsFeedId
																								where 
                                                                                                rr2.RegionId is null and
																									rr1.RegionId = ?", regionId).ConfigureAwait(false);
            if (toDeleteNewsRegions != null && toDeleteNewsRegions.Count() > 0)
            {
                // The ids are boxed to object so the array can be passed as the query's argument
                // list, with one value for each placeholder.
                var newsFeedIds = toDeleteNewsRegions.Select(x => (object)x.NewsFeedId).ToArray();
                // Builds one placeholder per id, so three feeds give "?,?,?" for the IN clause.
                string newsFeedsToDelete = String.Join(",", newsFeedIds.Select(x => "?"));
                await Database.ExecuteAsync($@"	delete from CustomerRegionNewsFeeds where NewsFeedId in ({newsFeedsToDelete})", newsFeedIds).ConfigureAwait(false);
                await Database.ExecuteAsync($@"	delete from NewsFeedImages where NewsFeedId in ({newsFeedsToDelete})", newsFeedIds).ConfigureAwait(false);
                await Database.ExecuteAsync($@"	delete from NewsFeeds where NewsFeedId in ({newsFeedsToDelete})", newsFeedIds).ConfigureAwait(false);
            }
            // Uses the same self-join test on RegionRoutePois to find POIs that are linked to this
            // region alone.
            var toDeleteRegionRoutePois = await Database.QueryAsync<RegionRoutePoi>(@"select rrp1.*
																								from
																									RegionRoutePois rrp1
																								left outer join RegionRoutePois rrp2 on
																									rrp2.RegionId <> rrp1.RegionId and
                                                                                            rrp2.PoiId = rrp1.PoiId
																								where 
                                                                                                rrp2.RegionId is null and
																									rrp1.RegionId = ?", regionId).ConfigureAwait(false);

            if (toDeleteRegionRoutePois != null && toDeleteRegionRoutePois.Count() > 0)
            {
                var poiIds = toDeleteRegionRoutePois.Select(x => (object)x.PoiId).ToArray();
                string poisToDelete = String.Join(",", poiIds.Select(x => "?"));
                // Translations and images of the selected POIs go first, then the POIs, then every
                // route link that still names them.
                await Database.ExecuteAsync($@"	delete from Poi_i18n where PoiId in ({poisToDelete})", poiIds).ConfigureAwait(false);
                await Database.ExecuteAsync($@"	delete from POIImages where PoiId in ({poisToDelete})", poiIds).ConfigureAwait(false);
                await Database.ExecuteAsync($@"	delete from POIs where PoiId in ({poisToDelete})", poiIds).ConfigureAwait(false);
                await Database.ExecuteAsync($@"	delete from RegionRoutePois where PoiId in ({poisToDelete})", poiIds).ConfigureAwait(false);
            }

            // Uses the same test on RegionRoutes to find routes that belong to this region alone.
            var toDeleteRouteRegions = await Database.QueryAsync<RegionRoute>(@"select rr1.*
																								from
																									RegionRoutes rr1
																								left outer join RegionRoutes rr2 on
																									rr2.RegionId <> rr1.RegionId and
                                                                                            rr2.RouteId = rr1.RouteId
																								where 
                                                                                                rr2.RegionId is null and
																									rr1.RegionId = ?", regionId).ConfigureAwait(false);

            if (toDeleteRouteRegions != null && toDeleteRouteRegions.Count() > 0)
            {
                var routeIds = toDeleteRouteRegions.Select(x => (object)x.RouteId).ToArray();
                string routesToDelete = String.Join(",", routeIds.Select(x => "?"));
                await Database.ExecuteAsync($@"	delete from RoutePoints where RouteId in ({routesToDelete})", routeIds).ConfigureAwait(false);
                await Database.ExecuteAsync($@"	delete from RouteImages where RouteId in ({routesToDelete})", routeIds).ConfigureAwait(false);
                await Database.ExecuteAsync($@"	delete from Route_i18n where RouteId in ({routesToDelete})", routeIds).ConfigureAwait(false);
                // This also clears POI links of the removed routes whose POIs are shared and were
                // therefore kept above.
                await Database.ExecuteAsync($@"	delete from RegionRoutePois where RouteId in ({routesToDelete})", routeIds).ConfigureAwait(false);
                await Database.ExecuteAsync($@"	delete from Routes where RouteId in ({routesToDelete})", routeIds).ConfigureAwait(false);
            }

            // Route links that are still left here point to routes that other regions share. Only
            // the links are dropped, so those routes survive.
            await Database.ExecuteAsync(@"DELETE FROM RegionRoutes WHERE RegionID = ?", regionId).ConfigureAwait(false);
            await Database.ExecuteAsync(@"DELETE FROM Regions WHERE RegionID = ?", regionId).ConfigureAwait(false);
            // The customer-region row itself is removed last, after everything tied to its region.
            await Database.DeleteAsync(customerRegion).ConfigureAwait(false);


            return true;
        }
    }
}
