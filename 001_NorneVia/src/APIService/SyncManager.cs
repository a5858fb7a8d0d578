/*
 * Pulls every synced table from the web API into the local repositories, one endpoint at a time
 * and in a fixed order. StartSync blocks overlapping runs with a lock-protected static flag and
 * announces start and end through SyncCompleteEvent. In partial mode it passes the stored
 * last-sync time, so the service is asked only for newer rows. Each endpoint goes through Sync,
 * which resolves the matching repository from the container, removes rows flagged deleted and
 * upserts the rest, returning false instead of throwing. The last-sync time is written only when
 * every endpoint succeeded.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using NorneVia.Common.Abstractions;
using NorneVia.Data.Abstractions;
using NorneVia.Data.Abstractions.RepositoryInterfaces;
using NorneVia.Helpers;
using NorneVia.Models;
using NorneVia.Services;
using Prism.Events;
using Prism.Ioc;

namespace NorneVia.APIService
{
    /// <summary>
    /// Keeps the local database current from the web API: every endpoint is fetched, deleted rows
    /// are removed and the rest upserted. One sync runs at a time; a failure is logged, never
    /// thrown.
    /// </summary>
    public class SyncManager
    {
        /// <summary>
        /// DbIni item holding the time of the last sync that fetched every endpoint.
        /// </summary>
        public const string LastSyncItem = "LastSyncDT";

        readonly ICBRService _welrorelService;
        readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// Repositories are resolved from this container during each sync rather than injected, one
        /// per entity type.
        /// </summary>
        readonly IContainerProvider _container;
        readonly object _lock = new object();

        /// <summary>
        /// True while no sync runs.
        /// </summary>
        public static bool IsSyncComplete { get; private set; } = true;

        /// <summary>
        /// True until a sync has finished in this run of the app.
        /// </summary>
        public static bool IsPartialSyncRequired { get; private set; } = true;

        public SyncManager(ICBRService welrorelService, IEventAggregator eventAggregator, IContainerProvider container)
        {
            _welrorelService = welrorelService;
            _eventAggregator = eventAggregator;
            _container = container;
        }

        /// <summary>
        /// Does nothing while another sync runs.
        /// </summary>
        public async Task StartSync(SyncMode syncMode)
        {
            // The lock makes the check and the set of IsSyncComplete one step, so two callers on
            // this instance cannot both get past it.
            lock (_lock)
            {
                if (!IsSyncComplete)
                {
                    return;
                }
                IsSyncComplete = false;
            }
            try
            {
                // Listeners see false before any fetch starts; the finally block pairs it with
                // true.
                _eventAggregator.GetEvent<SyncCompleteEvent>().Publish(false);
                var dbIniRepo = _container.Resolve<IDbIniRepository>();
                // Taken before the first fetch, so rows changed on the server during this sync
                // fall after the stored time and are fetched again by the next partial sync.
                DateTime syncStart = DateTime.Now;
                // Full passes null. Partial passes the stored time, which is null when the
                // repository returns none, so both modes then make the same request.
                DateTime? since = syncMode == SyncMode.Partial ? await dbIniRepo.GetDateTimeValue(LastSyncItem).ConfigureAwait(false) : null;

                // Each await finishes before the next call starts, so endpoints run strictly in
                // this order. A failing endpoint only yields false, and the rest still run.
                var results = new[]
                {
                    await Sync<Customer, ICustomerRepository>(WelrorelApiSettings.CustomerUrl, since),
                    await Sync<Customer_i18n, ICustomer_i18nRepository>(WelrorelApiSettings.Customeri18nUrl, since),
                    await Sync<Image, IImageRepository>(WelrorelApiSettings.ImageUrl, since),
                    await Sync<Region, IRegionRepository>(WelrorelApiSettings.RegionUrl, since),
                    await Sync<Route, IRouteRepository>(WelrorelApiSettings.RouteUrl, since),
                    await Sync<Route_i18n, IRoute_i18nRepository>(WelrorelApiSettings.Routei18nUrl, since),
                    await Sync<RouteImage, IRouteImageRepository>(WelrorelApiSettings.RouteImageUrl, since),
                    await Sync<RoutePoint, IRoutePointRepository>(WelrorelApiSettings.RoutePointUrl, since),
                    await Sync<Poi, IPoiRepository>(WelrorelApiSettings.PointOfInterestUrl, since),
                    await Sync<Poi_i18n, IPoi_i18nRepository>(WelrorelApiSettings.Poii18nUrl, since),
                    await Sync<PoiImage, IPoiImageRepository>(WelrorelApiSettings.PointOfInterestImageUrl, since),
                    await Sync<PoiPoiType, IPoiPoiTypeRepository>(WelrorelApiSettings.PointOfInterestPoiTypeUrl, since),
                    await Sync<NewsFeed, INewsFeedRepository>(WelrorelApiSettings.NewsFeedUrl, since),
                    await Sync<NewsFeed_i18n, INewsFeed_i18nRepository>(WelrorelApiSettings.NewsFeedi18nUrl, since),
                    await Sync<NewsFeedImage, INewsFeedImageRepository>(WelrorelApiSettings.NewsFeedImageUrl, since),
                    await Sync<WelrorelAd, IWelrorelAdRepository>(WelrorelApiSettings.WelrorelAdUrl, since),
                    await Sync<WelrorelAdAppPage, IWelrorelAdAppPageRepository>(WelrorelApiSettings.WelrorelAdAppPageUrl, since),
                    await Sync<RegionRoute, IRegionRouteRepository>(WelrorelApiSettings.RegionRouteUrl, since),
                    await Sync<RegionRoutePoi, IRegionRoutePoiRepository>(WelrorelApiSettings.RegionRoutePoiUrl, since),
                    await Sync<CustomerRegionNewsFeed, ICustomerRegionNewsFeedRepository>(WelrorelApiSettings.CustomerRegionNewsFeedUrl, since),
                    await Sync<CustomerRegion, ICustomerRegionRepository>(WelrorelApiSettings.CustomerRegionUrl, since),
                };

                // One false, e.g. Image failing while the other 20 succeed, keeps the old
                // last-sync time, so the next partial sync asks again for everything changed since
                // then.
                if (results.All(x => x))
                {
                    // Stored as text in the sortable "s" pattern yyyy-MM-ddTHH:mm:ss, under the
                    // same item that GetDateTimeValue reads above.
                    await dbIniRepo.UpdateValue(LastSyncItem, syncStart.ToString("s")).ConfigureAwait(false);
                }
                // Set whenever this line is reached, whether or not every endpoint succeeded; an
                // exception before here leaves it true.
                IsPartialSyncRequired = false;
            }
            catch (Exception ex)
            {
                // Errors from resolving IDbIniRepository or from reading or writing the last-sync
                // time land here; endpoint errors are caught inside Sync.
                Logger.Instance.Error(ex, "Exception occured while syncing data");
            }
            finally
            {
                // Reset in finally so a thrown error cannot leave every later StartSync call
                // returning early.
                IsSyncComplete = true;
                _eventAggregator.GetEvent<SyncCompleteEvent>().Publish(true);
            }
        }

        /// <summary>
        /// Fetches one endpoint and applies it: deleted rows are removed through the repository, so
        /// its own removal rules run, and the rest are upserted. False when it failed.
        /// </summary>
        async Task<bool> Sync<T, TRepository>(string url, DateTime? since)
            where T : class, ISyncableObject, new()
            where TRepository : IDataRepository<T>
        {
            try
            {
                // since narrows the fetch in partial mode; the returned rows may include ones
                // marked deleted.
                var items = await _welrorelService.GetDataAsync<T>(url, since).ConfigureAwait(false);
                var repository = _container.Resolve<TRepository>();
                // Rows whose RowState is DELETED (3) go through RemoveItem one by one instead of
                // being upserted.
                foreach (var deleted in items.Where(x => x.RowState == Settings.RowState.DELETED))
                {
                    await repository.RemoveItem(deleted).ConfigureAwait(false);
                }
                // ToList materialises the remaining rows, so the repository receives one list for
                // its batch write.
                await repository.InsertOrReplaceItems(items.Where(x => x.RowState != Settings.RowState.DELETED).ToList()).ConfigureAwait(false);
                return true;
            }
            catch (Exception ex)
            {
                // The URL shows which endpoint failed. Returning false lets StartSync go on to the
                // next endpoint and skip saving the sync time.
                Logger.Instance.Error(ex, "Exception occured while syncing {0}", url);
                return false;
            }
        }
    }
}
