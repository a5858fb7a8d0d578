using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using NorneVia.APIService;
using NorneVia.Data.Abstractions.RepositoryInterfaces;
using Xunit;

namespace NorneVia.Tests
{
    public class SyncManagerTests : IDisposable
    {
        readonly ApiStandIn _api = new ApiStandIn();
        readonly TestDatabase _db = new TestDatabase();
        readonly SyncManager _sync;

        public SyncManagerTests()
        {
            _sync = _db.SyncManager(_api.Url);
        }

        public void Dispose()
        {
            _db.Dispose();
            _api.Dispose();
        }

        /// <summary>
        /// One hour ahead, in the sortable "s" format, so an edited row counts as changed since the
        /// sync that just ran.
        /// </summary>
        string Later => DateTime.Now.AddHours(1).ToString("s");

        async Task<string[]> RegionNames() => (await _db.Repository<IRegionRepository>().GetCustomerRegions(5)).Select(x => x.RegionName).ToArray();

        [Fact]
        public async Task A_full_sync_fills_the_tables_and_publishes_its_start_and_end()
        {
            var events = new List<bool>();
            // Every published bool is collected in order. A full sync must publish false and then
            // true.
            _db.Events.GetEvent<SyncCompleteEvent>().Subscribe(events.Add);

            await _sync.StartSync(SyncMode.Full);

            Assert.Equal(new[] { false, true }, events);
            Assert.True(SyncManager.IsSyncComplete);
            Assert.False(SyncManager.IsPartialSyncRequired);
            Assert.Equal(new[] { "Coast", "Hills" }, await RegionNames());
            Assert.Equal(10, (await _db.Repository<IRouteRepository>().GetRoutePoints(101)).Count);
            Assert.NotNull(await _db.Repository<IDbIniRepository>().GetDateTimeValue(SyncManager.LastSyncItem));
        }

        [Fact]
        public async Task A_partial_sync_applies_only_the_rows_changed_since_the_last_sync()
        {
            await _sync.StartSync(SyncMode.Full);
            _api.Edit("region", rows =>
            {
                ApiStandIn.Row(rows, "RegionId", 1)["RegionName"] = "Coast renamed";
                ApiStandIn.Row(rows, "RegionId", 1)["LastModifiedDT"] = Later;
                // Region 2 gets a new name but keeps its old LastModifiedDT, so a partial sync
                // must skip it. This is what shows that only changed rows are applied.
                ApiStandIn.Row(rows, "RegionId", 2)["RegionName"] = "Hills unchanged on the phone";
            });

            await _sync.StartSync(SyncMode.Partial);

            Assert.Equal(new[] { "Coast renamed", "Hills" }, await RegionNames());
        }

        [Fact]
        public async Task A_deleted_customer_region_is_removed_with_what_only_it_owns()
        {
            await _sync.StartSync(SyncMode.Full);
            _api.Edit("customerRegion", rows =>
            {
                // RowState 3 marks customer-region row 2 as deleted in the next partial sync.
                ApiStandIn.Row(rows, "ID", 2)["RowState"] = 3;
                ApiStandIn.Row(rows, "ID", 2)["LastModifiedDT"] = Later;
            });

            await _sync.StartSync(SyncMode.Partial);

            var routes = _db.Repository<IRouteRepository>();
            var news = _db.Repository<INewsFeedRepository>();
            Assert.Equal(new[] { "Hills" }, await RegionNames());
            // Route 101, its points, news item 1 and point of interest 1 go with region 1. Route
            // 201, news item 2 and point of interest 4 stay.
            Assert.Null(await routes.GetItem(101));
            Assert.Empty(await routes.GetRoutePoints(101));
            Assert.NotNull(await routes.GetItem(201));
            Assert.Null(await news.GetItem(1));
            Assert.NotNull(await news.GetItem(2));
            Assert.Null(await _db.Repository<IPoiRepository>().GetItem(1));
            Assert.NotNull(await _db.Repository<IPoiRepository>().GetItem(4));
        }

        [Fact]
        public async Task A_failing_endpoint_leaves_the_stored_sync_time_and_the_other_endpoints_still_apply()
        {
            await _sync.StartSync(SyncMode.Full);
            var dbIni = _db.Repository<IDbIniRepository>();
            // The stored time is moved to a day ago so that a time advanced by the sync would show
            // up as a different date.
            await dbIni.UpdateValue(SyncManager.LastSyncItem, DateTime.Now.AddDays(-1).ToString("s"));
            // route.json now holds text that is not JSON, so the route endpoint fails while the
            // region endpoint still answers.
            _api.Write("route.json", "not json");
            _api.Edit("region", rows =>
            {
                ApiStandIn.Row(rows, "RegionId", 2)["RegionName"] = "Hills renamed";
                ApiStandIn.Row(rows, "RegionId", 2)["LastModifiedDT"] = Later;
            });

            await _sync.StartSync(SyncMode.Partial);

            // Only the dates are compared: the stored time must still be yesterday's.
            Assert.Equal(DateTime.Now.AddDays(-1).Date, (await dbIni.GetDateTimeValue(SyncManager.LastSyncItem)).Value.Date);
            Assert.Equal(new[] { "Coast", "Hills renamed" }, await RegionNames());
        }
    }
}
