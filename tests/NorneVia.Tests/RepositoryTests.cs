using System;
using System.Linq;
using System.Threading.Tasks;
using NorneVia.APIService;
using NorneVia.Data.Abstractions.RepositoryInterfaces;
using NorneVia.Models;
using Xunit;

namespace NorneVia.Tests
{
    /// <summary>
    /// The repositories' rules the pages rest on, on the sample data synced into a real database.
    /// </summary>
    public class RepositoryTests : IAsyncLifetime
    {
        readonly ApiStandIn _api = new ApiStandIn();
        readonly TestDatabase _db = new TestDatabase();

        /// <summary>
        /// xUnit awaits this before each test body, so the repositories never see a half-synced
        /// database.
        /// </summary>
        public Task InitializeAsync() => _db.SyncManager(_api.Url).StartSync(SyncMode.Full);

        public Task DisposeAsync()
        {
            _db.Dispose();
            _api.Dispose();
            return Task.CompletedTask;
        }

        /// <summary>
        /// The repository's order is kept, so Assert.Equal on these ids checks the order as well as
        /// the members.
        /// </summary>
        static int[] Ids(System.Collections.Generic.IEnumerable<Route> routes) => routes.Select(x => x.RouteId).ToArray();

        [Fact]
        public async Task Regions_come_in_index_order_with_unindexed_ones_last()
        {
            // Region 9 has no index and is tied to customer 5 by customer-region row 9, so
            // GetCustomerRegions(5) must put it after the indexed regions 1 and 2.
            await _db.Repository<IRegionRepository>().InsertOrReplaceItem(new Region { RegionId = 9, RegionName = "Unindexed" });
            await _db.Repository<ICustomerRegionRepository>().InsertOrReplaceItem(new CustomerRegion { ID = 9, CustomerId = 5, RegionId = 9 });

            var regions = await _db.Repository<IRegionRepository>().GetCustomerRegions(5);

            Assert.Equal(new[] { 1, 2, 9 }, regions.Select(x => x.RegionId));
        }

        [Fact]
        public async Task Routes_of_a_region_are_filtered_by_length_difficulty_source_and_poi()
        {
            var routes = _db.Repository<IRouteRepository>();

            Assert.Equal(new[] { 101, 102, 103 }, Ids(await routes.GetRoutesForRegion(1)));
            // With both bounds, 20000 to 30000, only route 102 is left. The next line leaves the
            // upper bound out, so 103 is kept as well.
            Assert.Equal(new[] { 102 }, Ids(await routes.GetRoutesByLength(1, 20000, 30000)));
            Assert.Equal(new[] { 102, 103 }, Ids(await routes.GetRoutesByLength(1, 20000)));
            // Difficulty 3 matches only route 103. Source 1 and point of interest 2 each match 101
            // and 102.
            Assert.Equal(new[] { 103 }, Ids(await routes.GetRoutesByDifficulty(1, 3)));
            Assert.Equal(new[] { 101, 102 }, Ids(await routes.GetRoutesBySource(1, 1)));
            Assert.Equal(new[] { 101, 102 }, Ids(await routes.GetRoutesWithPoi(1, 2)));
            Assert.Equal(3, await routes.GetRouteCountForRegion(1));
        }

        [Fact]
        public async Task Only_ads_and_news_within_their_dates_are_active_and_featured_news_keep_their_index()
        {
            var ads = _db.Repository<IWelrorelAdRepository>();
            var news = _db.Repository<INewsFeedRepository>();

            // Ad 5 is outside its dates, so only six of the seven ids are active. The total count
            // of 6 agrees with that. Order is not part of the rule, hence the OrderBy.
            Assert.Equal(new[] { 1, 2, 3, 4, 6, 7 }, (await ads.GetAllActiveAds()).Select(x => x.ID).OrderBy(x => x));
            Assert.Equal(6, await ads.TotalAdsCount());
            // Page 2 holds ads 2 and 3.
            Assert.Equal(new[] { 2, 3 }, (await ads.GetAdsForPage(2)).Select(x => x.ID).OrderBy(x => x));
            Assert.Equal(new[] { 1, 2 }, (await news.GetActiveNewsFeed(5)).Select(x => x.NewsFeedID).OrderBy(x => x));
            Assert.Equal(2, await news.GetActiveNewsFeedCount(5));
            var featured = (await news.GetFeaturedNewsFeed(5, 1)).Single();
            // For customer 5 in region 1, news item 1 is the only featured one, with FavoriteIndex
            // 1. Region 2 starts with no featured news.
            Assert.Equal((1, 1), (featured.NewsFeedID, featured.FavoriteIndex.Value));
            Assert.Empty(await news.GetFeaturedNewsFeed(5, 2));
            // Featured in a second region, the item is listed once for all regions.
            await _db.Repository<ICustomerRegionNewsFeedRepository>().InsertOrReplaceItem(new CustomerRegionNewsFeed { ID = 9, CustomerId = 5, RegionId = 2, NewsFeedId = 1, IsFavorite = true, FavoriteIndex = 3 });
            // Asked with no region, the item now featured in regions 1 and 2 comes back once and
            // keeps index 1 from region 1, not the 3 just inserted.
            Assert.Equal(1, (await news.GetFeaturedNewsFeed(5, null)).Single().FavoriteIndex);
        }

        [Fact]
        public async Task Translations_are_read_for_the_language_asked()
        {
            // Language 1 gives the name ending in "(hr)" and language 2 the plain one.
            // GetTranslations returns the names keyed by route id.
            Assert.Equal("Lighthouse loop (hr)", (await _db.Repository<IRoute_i18nRepository>().GetTranslation(101, 1)).Name);
            Assert.Equal("Lighthouse loop", (await _db.Repository<IRoute_i18nRepository>().GetTranslations(new[] { 101, 102 }, 2))[101].Name);
            Assert.Equal("Old lighthouse (hr)", (await _db.Repository<IPoi_i18nRepository>().GetTranslation(1, 1)).Name);
            Assert.Equal("Proljetna utrka", (await _db.Repository<INewsFeed_i18nRepository>().GetTranslation(1, 1)).Title);
            Assert.Equal("https://norne.example/en/about-us", (await _db.Repository<ICustomer_i18nRepository>().GetTranslation(5, 2)).AboutUsURL);
        }

        [Fact]
        public async Task A_stored_map_tile_is_found_by_zoom_and_coordinates()
        {
            var tiles = _db.Repository<IMapTileRepository>();
            // The two tiles swap x and y at the same zoom, so the lookup must match x and y each
            // in its own place.
            await tiles.InsertOrReplaceItems(new[]
            {
                new MapTile { MapTileId = 1, zoom = 12, x = 2210, y = 1460, TileImage = new byte[] { 1 } },
                new MapTile { MapTileId = 2, zoom = 12, x = 1460, y = 2210, TileImage = new byte[] { 2 } },
            });

            Assert.Equal(new byte[] { 1 }, await tiles.GetMapTile(12, 2210, 1460));
            // The same x and y at zoom 13 finds no tile and gives null.
            Assert.Null(await tiles.GetMapTile(13, 2210, 1460));
        }
    }
}
