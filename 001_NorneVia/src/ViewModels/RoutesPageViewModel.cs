/*
 * Backs the routes list page by resolving a region from navigation parameters and loading that
 * region's routes, either all of them or a filtered subset. It then enriches the shared Routes
 * collection in parallel with images, route points, translations, completion flags and placeholder
 * entries built from featured news feeds and ads. Filter buttons open a picker page or a
 * points-of-interest page, and the chosen FilterItem comes back through OnNavigatedTo, where a
 * changed type or value triggers a full RefreshData. Selecting an entry dispatches on what it
 * wraps: a news feed, an ad or a real route. IsBusy is set while a filtered query runs, which
 * disables the item commands and drops overlapping filter queries.
 */
using NorneVia.Common.ModelContracts;
using NorneVia.Data.Abstractions.RepositoryInterfaces;
using NorneVia.DeviceManagers;
using NorneVia.Helpers;
using NorneVia.Localization;
using NorneVia.Models;
using NorneVia.Services;
using NorneVia.ViewControls.Tordenia.CustomMap;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Region = NorneVia.Models.Region;

namespace NorneVia.ViewModels
{
    public class RoutesPageViewModel : BaseViewModel
    {
        #region Fields
        private IRouteRepository _routeRepo;
        private IRoute_i18nRepository _route_i18nRepo;
        private IImageRepository _imageRepo;
        private IUserRouteDataRepository _userRouteDataRepo;
        private IRegionRepository _regionRepo;
        private INewsFeedRepository _newsFeedRepo;
        private IWelrorelAdRepository _welrorelAdRepo;
        private ICBRService _welrorelService;
        /// <summary>
        /// Stays null when no tracker is injected; GetLastPosition checks for that case.
        /// </summary>
        private ILocationTracker _locationTracker;

        private Region _region;
        private GeographicLocation _mapStartPosition;
        /// <summary>
        /// Holds real routes together with placeholder entries that LoadFakeRoutes inserts for news
        /// feeds and ads.
        /// </summary>
        private ObservableRangeCollection<Route> _routes;

        /// <summary>
        /// The filter last handed back through navigation. Null means no filter, so RefreshData
        /// loads every route of the region. It survives between visits, which lets OnNavigatedTo
        /// compare it with the incoming one.
        /// </summary>
        private FilterItem _activeFilterItem;
        private DelegateCommand _filterDistanceCommand;
        private DelegateCommand _filterDifficultyCommand;
        private DelegateCommand _filterPOICommand;
        private DelegateCommand<Route> _routeSelectedCommand;
        private DelegateCommand<Route> _toggleRouteCompletedCommand;
        #endregion

        #region Properties
        public Region Region { get => _region; set => SetProperty(ref _region, value); }

        public GeographicLocation MapStartPosition { get => _mapStartPosition; set => SetProperty(ref _mapStartPosition, value); }
        public ObservableRangeCollection<Route> Routes { get => _routes; set => SetProperty(ref _routes, value); }
        #endregion

        #region Commands
        /// <summary>
        /// Each command is created on first access and cached in its backing field, so bindings
        /// always receive the same instance.
        /// </summary>
        public DelegateCommand FilterDistanceCommand => _filterDistanceCommand ?? (_filterDistanceCommand = new DelegateCommand(OnFilterDistance));
        public DelegateCommand FilterDifficultyCommand => _filterDifficultyCommand ?? (_filterDifficultyCommand = new DelegateCommand(OnFilterDifficulty));
        public DelegateCommand FilterPOICommand => _filterPOICommand ?? (_filterPOICommand = new DelegateCommand(OnFilterPOICommand));

        /// <summary>
        /// The item commands report CanExecute false while IsBusy is set, which is while
        /// FilterRoutes is replacing the list.
        /// </summary>
        public DelegateCommand<Route> RouteSelectedCommand => _routeSelectedCommand ?? (_routeSelectedCommand = new DelegateCommand<Route>(OnRouteSelected, (x) => !IsBusy));

        public DelegateCommand<Route> ToggleRouteCompletedCommand => _toggleRouteCompletedCommand ?? (_toggleRouteCompletedCommand = new DelegateCommand<Route>(OnToggleRouteCompleted, (x) => !IsBusy));
        #endregion

        #region Constructors
        public RoutesPageViewModel(INavigationService navigationService,
            IRouteRepository routeRepo,
            IRoute_i18nRepository route_i18nRepo,
            IImageRepository imageRepo,
            IRegionRepository regionRepo,
            IUserRouteDataRepository userRouteDataRepo,
            INewsFeedRepository newsFeedRepo,
            IWelrorelAdRepository welrorelAdRepo,
            ICBRService welrorelService,
            IEventAggregator eventAggregator,
            ILocationTracker locationTracker)
            : base(navigationService, eventAggregator)
        {
            _routeRepo = routeRepo;
            _route_i18nRepo = route_i18nRepo;
            _imageRepo = imageRepo;
            _userRouteDataRepo = userRouteDataRepo;
            _regionRepo = regionRepo;
            _newsFeedRepo = newsFeedRepo;
            _welrorelAdRepo = welrorelAdRepo;
            _welrorelService = welrorelService;
            _locationTracker = locationTracker;
        }
        #endregion

        #region Navigation 
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Kept so that the filter in effect before this navigation can be compared with the
            // one arriving below.
            FilterItem oldFilterItem = _activeFilterItem;
            // A full Region object wins over a regionId. When neither key is present, the previous
            // Region stays.
            if (parameters.ContainsKey("region"))
            {
                Region = parameters["region"] as Region;
            }
            else
            if (parameters.ContainsKey("regionId"))
            {
                try
                {
                    // The as-cast yields null for a non-int value, and in that case Region is left
                    // unchanged.
                    var regionId = parameters["regionId"] as int?;
                    if (regionId != null)
                    {
                        Region = await _regionRepo.GetItem(regionId.Value);
                    }
                }
                catch (Exception ex)
                {
                    // A failed lookup is only logged, so Region keeps its earlier value, and
                    // RefreshData returns early if that value is null.
                    Logger.Instance.Error(ex.Message);
                }
            }
            // Only a present key replaces the filter, and a value that is not a FilterItem sets it
            // to null.
            if (parameters.ContainsKey("activeFilterItem"))
            {
                _activeFilterItem = parameters["activeFilterItem"] as FilterItem;
            }
            // Reloads when the list is empty or the filter changed in type or value. Example: old
            // DIFFICULTY "2" and new DIFFICULTY "3" differ in value, so RefreshData runs. When the
            // same filter comes back, only the region image and translations are refreshed and the
            // loaded routes stay.
            if (Routes == null || 
                Routes.Count == 0 || 
                _activeFilterItem?.RouteFilterType != oldFilterItem?.RouteFilterType || 
                _activeFilterItem?.Value != oldFilterItem?.Value)
            {
                await RefreshData();
            }
            else
            {
                await Task.WhenAll(LoadRegionImage(), Translate());
            }
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);
        }
        #endregion

        #region Refresh
        protected async override Task RefreshData()
        {
            // Without a region there is no id to query by, so nothing is loaded.
            if (Region == null)
                return;

            // With a filter, FilterRoutes fills the existing Routes through ReplaceRange.
            // Otherwise a new collection is assigned, which raises a property change for the view.
            if (_activeFilterItem != null)
            {
                await FilterRoutes(_activeFilterItem);
            }
            else
            {
                var data = await _routeRepo.GetRoutesForRegion(Region.RegionId);
                Routes = new ObservableRangeCollection<Route>(data);
            }

            // These loads run concurrently against the same Routes collection. LoadFakeRoutes
            // inserts rows while the other loads index by position, and each of them re-reads
            // Count on every loop step. The stored completions mark the routes already ridden.
            await Task.WhenAll(LoadRegionImage(), LoadRouteImages(), LoadRoutePoints(), Translate(), LoadFakeRoutes(), LoadUserRouteData());
        }

        public async Task<GeographicLocation> GetLastPosition()
        {
            // Callers get null instead of a position when no tracker was supplied.
            if (_locationTracker == null)
            {
                return null;
            }
            return await _locationTracker.GetCurrentLocation();
        }

        private async Task LoadRegionImage()
        {
            // Skips regions without an image id and regions whose image URL is already set, so
            // repeat visits don't fetch it again.
            if (Region?.MapImageID == null || Region?.MapImage != null)
                return;

            try
            {
                Region.MapImage = await _imageRepo.GetImageUrl(Region.MapImageID.Value);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex, "Exception occured while loading region details image");
            }
        }

        #endregion

        #region Command
        private async void OnRouteSelected(Route route)
        {
            if (route == null)
                return;

            // A news feed is checked before an ad, so an entry carrying both opens the news feed
            // page.
            if(route.NewsFeed != null)
            {
                try
                {
                    NavigationParameters navParams = new NavigationParameters();
                    navParams.Add("newsFeed", route.NewsFeed);

                    await _navigationService.NavigateAsync("NewsFeedDetailsPage", navParams);
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(ex, "Exception occured while trying to open welrorel ad link");
                }
            }
            else 
            if (route.WelrorelAd != null)
            {
                try
                {
                    // Ads with a URL open outside the app through Device.OpenUri. Ads without one
                    // get their own details page.
                    if (!string.IsNullOrWhiteSpace(route.WelrorelAd.Url))
                    {
                        Device.OpenUri(new Uri(route.WelrorelAd.Url));
                    }
                    else
                    {
                        NavigationParameters navParams = new NavigationParameters();
                        navParams.Add("welrorelAd", route.WelrorelAd);

                        await _navigationService.NavigateAsync("WelrorelAdDetailsPage", navParams);
                    }
                    // The click is logged after either branch. If opening or navigating throws,
                    // the catch below runs and no click is recorded.
                    _welrorelService.LogWelrorelAdClick(route.WelrorelAd, "Routes", DeviceInfo.Model);
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(ex, "Exception occured while trying to open welrorel ad link");
                }
            }
            else
            {
                NavigationParameters navParams = new NavigationParameters();
                // Plain routes pass the Route object itself to the details page.
                navParams.Add("route", route);

                await _navigationService.NavigateAsync("RouteDetailsPage", navParams);
            }
        }

        private async void OnToggleRouteCompleted(Route route)
        {
            try
            {
                // The flag is flipped before persisting, and its new value decides whether a
                // record is added or removed.
                route.IsRouteCompleted = !route.IsRouteCompleted;
                if (route.IsRouteCompleted)
                {
                    // Only CompletedRouteId is set; LoadUserRouteData reads that id back to mark
                    // routes as completed.
                    var item = new UserRouteData { CompletedRouteId = route.RouteId };
                    await _userRouteDataRepo.AddItem(item);
                }
                else
                {
                    // Removal builds a new record carrying the same id instead of one read from
                    // the repository.
                    var item = new UserRouteData { CompletedRouteId = route.RouteId };

                    await _userRouteDataRepo.RemoveItem(item);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex, "Exception occured while loading user route data");
            }
        }

        /// <summary>
        /// Fetches missing image URLs one route at a time. Placeholders are skipped because
        /// LoadFakeRoutes fills their images when it builds them.
        /// </summary>
        private async Task LoadRouteImages()
        {
            if (Routes == null)
                return;

            for (int i = 0; i < Routes.Count; i++)
            {
                var route = Routes[i];
                if (route == null || route.IsFakeRoute)
                    continue;

                if (route.MainImageId != null && route.MainImage == null)
                {
                    try
                    {
                        // A failure for one route is logged and the loop moves on to the next
                        // route.
                        route.MainImage = await _imageRepo.GetImageUrl(route.MainImageId.Value);
                    }
                    catch (Exception ex)
                    {
                        Logger.Instance.Error(ex, "Exception occured while binding route image {0}", route.MainImageId.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Walks Routes by index and re-reads Count each step, the same way LoadRouteImages does.
        /// </summary>
        public async Task LoadRoutePoints()
        {
            if (Routes == null)
                return;

            for (int i = 0; i < Routes.Count; i++)
            {
                var route = Routes[i];
                if (route == null || route.IsFakeRoute)
                    continue;

                // Only routes without points are queried, so points fetched on an earlier visit
                // are kept.
                if (route.RoutePoints == null)
                {
                    try
                    {
                        var routePoints = await _routeRepo.GetRoutePoints(route.RouteId);
                        route.RoutePoints = new ObservableRangeCollection<RoutePoint>(routePoints);
                    }
                    catch (Exception ex)
                    {
                        Logger.Instance.Error(ex, "Exception occured while loading route points for route {0}", route.RouteId);
                    }
                }
            }

            // One collection-change notification after the loop tells listeners of Routes that
            // points were set. It is raised even when nothing was loaded.
            Routes.RaiseCollectionChanged();
        }

        public async Task LoadFakeRoutes()
        {
            // Returns early on a missing or empty list, or when any entry already reports
            // IsFakeRoute.
            if (Routes == null ||
                Routes.Count == 0 ||
                Routes.Any(x => x.IsFakeRoute))
            {
                return;
            }

            try
            {
                var dataFeed = new List<Route>();

                //featured news feed
                var newsFeeds = await _newsFeedRepo.GetFeaturedNewsFeed(Settings.AppCustomerId, Region?.RegionId);
                // Each feed's image URL is resolved before its entry is built, so the placeholder
                // receives the URL directly.
                foreach (var nf in newsFeeds)
                {
                    if (nf.MainImageID != null && nf.MainImage == null)
                        nf.MainImage = await _imageRepo.GetImageUrl(nf.MainImageID.Value);

                    // News feeds become Route placeholders with RouteId -1, with the feed's title,
                    // description and schedule text mapped onto the route fields.
                    dataFeed.Add(new Route
                    {
                        RouteId = -1,
                        NewsFeed = nf,
                        RouteName = nf.Title,
                        RouteDescription = nf.Description,
                        RoutePath = nf.ScheduleDescription,
                        MainImage = nf.MainImage,
                        DetailsImage = nf.MainImage,
                        MainImageId = nf.MainImageID,
                        DetailsImageId = nf.MainImageID,
                        HasImages = false,
                        HasPois = false,
                    });
                }

                //ads
                var ads = await _welrorelAdRepo.GetAdsForPage(Settings.AppPages.Routes);
                foreach (var ad in ads)
                {
                    if (ad.ImageId != null && ad.MainImage == null)
                        ad.MainImage = await _imageRepo.GetImageUrl(ad.ImageId.Value);

                    // Ads become placeholder routes with RouteId -1 as well. RoutePath carries the
                    // ad Url only for display, while OnRouteSelected reads the Url from WelrorelAd
                    // itself.
                    dataFeed.Add(new Route
                    {
                        RouteId = -1,
                        WelrorelAd = ad,
                        RouteName = ad.Title,
                        RouteDescription = ad.Description,
                        RoutePath = ad.Url,
                        MainImage = ad.MainImage,
                        DetailsImage = ad.MainImage,
                        MainImageId = ad.ImageId,
                        DetailsImageId = ad.ImageId,
                        HasImages = false,
                        HasPois = false,
                    });
                }

                //insert at index
                for (int i = 0; i < dataFeed.Count; i++)
                {
                    var item = dataFeed[i];
                    // The offset i accounts for items inserted earlier in this loop. Example: with
                    // 5 routes, a news feed with FavoriteIndex 2 at i=0 goes to position 2 and the
                    // count becomes 6. An ad with Index 3 at i=1 then goes to position 4.
                    var pos = (item.NewsFeed?.FavoriteIndex ?? item.WelrorelAd?.Index) + i;
                    // A null position fails the range test, as does one past the end, so both fall
                    // back to Count - 1, just before the current last entry. Example: with 6
                    // entries, an Index of 10 becomes position 5.
                    pos = (pos >= 0 && pos < Routes.Count) ? pos : Routes.Count - 1;
                    Routes.Insert(pos.Value, item);
                }
                // Listeners are notified only when at least one placeholder was inserted.
                if (dataFeed.Count > 0)
                {
                    Routes.RaiseCollectionChanged();
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex, "Exception occured while loading ads and featured news feeds on page Routes");
            }
        }

        public async Task Translate()
        {
            if (Routes == null)
                return;


            try
            {
                // Skips the work when the stored language code already equals the translator's
                // current one.
                if (CurrentTwoLetterISOLanguageName == Localization.Translator.Instance.GetCurrentLanguageCode())
                    return;

                // Only "hr" maps to Croatian; every other language code loads English.
                var newLangId = Localization.Translator.Instance.GetCurrentLanguageCode() == "hr" ? LanguageType.Croatian : LanguageType.English;
                // The ids of all entries are sent, including the placeholders' -1.
                var translations = await _route_i18nRepo.GetTranslations(Routes.Select(x => x.RouteId), newLangId);

                for (int i = 0; i < Routes.Count; i++)
                {
                    var route = Routes[i];
                    if (route == null)
                        continue;
                    // Routes without an entry in the returned dictionary keep their current text.
                    var translation = translations.ContainsKey(route.RouteId) ? translations[route.RouteId] : null;
                    if (translation != null)
                    {
                        // Empty translated fields keep the existing text, so a partial translation
                        // only overrides the fields it provides.
                        route.RouteName = string.IsNullOrEmpty(translation.Name) ? route.RouteName : translation.Name;
                        route.RouteDescription = string.IsNullOrEmpty(translation.Description) ? route.RouteDescription : translation.Description;
                        route.RoutePath = string.IsNullOrEmpty(translation.RoutePath) ? route.RoutePath : translation.RoutePath;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex, "Exception occured while translateing routes data");
            }
        }

        private async Task LoadUserRouteData()
        {
            try
            {
                var data = await _userRouteDataRepo.GetItems();
                // ids remains a deferred query over data, so each Contains below enumerates the
                // stored records again.
                var ids = data?.Select(x => x.CompletedRouteId);
                // With no stored completions, the flags are left as they are instead of being
                // cleared.
                if (ids == null || ids.Count() == 0)
                    return;

                for (int i = 0; i < Routes.Count; i++)
                {
                    var route = Routes[i];
                    // Ad entries are never marked. Every other entry is set to true or false
                    // depending on whether its RouteId is among the completions.
                    if (route != null && route.WelrorelAd == null)
                    {
                        route.IsRouteCompleted = ids.Contains(route.RouteId);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex, "Exception occured while loading user route data");
            }
        }

        private void OnFilterDistance() => OnShowFilter(RouteFilterType.DISTANCE);

        private void OnFilterDifficulty() => OnShowFilter(RouteFilterType.DIFFICULTY);

        private void OnFilterPOICommand() => OnShowFilter(RouteFilterType.POI);

        private async void OnShowFilter(RouteFilterType routeFilterType)
        {
            // With no region there is no id to pass to either target page, so nothing opens.
            if (Region == null)
                return;

            try
            {
                Logger.Instance.Debug("Routes filter clicked {0}", routeFilterType);

                // POI filtering uses a separate page keyed by regionId instead of the FilterPage
                // list.
                if (routeFilterType == RouteFilterType.POI)
                {
                    NavigationParameters navParams = new NavigationParameters();
                    navParams.Add("regionId", Region.RegionId);

                    await _navigationService.NavigateAsync("RoutePoisPage", navParams); //opens RoutePoisPage
                }
                else
                {
                    ObservableCollection<FilterItem> filterItems = null;
                    ImageSource headerImage = null;
                    string header = null;
                    switch (routeFilterType)
                    {
                        case RouteFilterType.DISTANCE:
                            // The distance Value strings must match the case labels in
                            // FilterRoutes(FilterItem) exactly, because that switch maps them to
                            // metres.
                            filterItems = new ObservableCollection<FilterItem>
                            {
                                new FilterItem{ RouteFilterType = routeFilterType, Text = "0 - 5 km", Value = "0 - 5 km"},
                                new FilterItem{ RouteFilterType = routeFilterType, Text = "5 - 10 km", Value = "5 - 10 km"},
                                new FilterItem{ RouteFilterType = routeFilterType, Text = "10 - 20 km", Value = "10 - 20 km"},
                                new FilterItem{ RouteFilterType = routeFilterType, Text = "More than 20km", Value = "More than 20km"}
                            };
                            headerImage = "distance.png";
                            header = AppRes.RouteDistanceFilterTitle;
                            break;
                        case RouteFilterType.DIFFICULTY:
                            // The difficulty Values are the digits 1 to 5, which FilterRoutes
                            // parses back to an int.
                            filterItems = new ObservableCollection<FilterItem>
                            {
                                new FilterItem{ RouteFilterType = routeFilterType, Text = AppRes.RouteDifficultyFilterEasy, Value = "1", Details = AppRes.RouteDifficultyFilterEasyDesc},
                                new FilterItem{ RouteFilterType = routeFilterType, Text = AppRes.RouteDifficultyFilterModerate, Value = "2", Details = AppRes.RouteDifficultyFilterModerateDesc},
                                new FilterItem{ RouteFilterType = routeFilterType, Text = AppRes.RouteDifficultyFilterModerateToHard, Value = "3", Details = AppRes.RouteDifficultyFilterModerateToHardDesc},
                                new FilterItem{ RouteFilterType = routeFilterType, Text = AppRes.RouteDifficultyFilterHard, Value = "4", Details = AppRes.RouteDifficultyFilterHardDesc},
                                new FilterItem{ RouteFilterType = routeFilterType, Text = AppRes.RouteDifficultyFilterVeryHard, Value = "5", Details = AppRes.RouteDifficultyFilterVeryHardDesc}
                            };
                            headerImage = "difficulty.png";
                            header = AppRes.RouteDifficultyFilterTitle;
                            break;
                    }

                    //opens FilterPage
                    NavigationParameters navParams = new NavigationParameters();
                    navParams.Add("headerImage", headerImage);
                    navParams.Add("headerText", header);
                    navParams.Add("filterItems", filterItems);
                    // When a filter of the same type is already active, its matching item is
                    // passed so the picker can show it as chosen. FirstOrDefault gives null if no
                    // Value matches.
                    if (routeFilterType == _activeFilterItem?.RouteFilterType)
                    {
                        var item = filterItems.Where(x => x.Value == _activeFilterItem?.Value).FirstOrDefault();
                        navParams.Add("activeFilterItem", item);
                    }

                    await _navigationService.NavigateAsync("FilterPage", navParams);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex.Message);
            }
        }

        private async Task FilterRoutes(FilterItem filterItem)
        {
            try
            {
                // Distance labels map to metre bounds: "5 - 10 km" becomes 5000 to 10000, and
                // "More than 20km" leaves the upper bound open. An unknown label passes all nulls,
                // which loads every route of the region.
                if (filterItem?.RouteFilterType == RouteFilterType.DISTANCE)
                {
                    switch (filterItem?.Value)
                    {
                        case "0 - 5 km":
                            await FilterRoutes(distanceMin: 0, distanceMax: 5000);
                            break;
                        case "5 - 10 km":
                            await FilterRoutes(distanceMin: 5000, distanceMax: 10000);
                            break;
                        case "10 - 20 km":
                            await FilterRoutes(distanceMin: 10000, distanceMax: 20000);
                            break;
                        case "More than 20km":
                            await FilterRoutes(distanceMin: 20000, distanceMax: null);
                            break;
                        default:
                            await FilterRoutes(null, null, null, null, null);
                            break;
                    }
                }
                else if (filterItem?.RouteFilterType == RouteFilterType.DIFFICULTY)
                {
                    // The value comes from _activeFilterItem; RefreshData passes that same object,
                    // so both agree on that path. An unparsable value gives null, which falls
                    // through to the unfiltered query.
                    var diffVal = int.TryParse(_activeFilterItem?.Value, out int i) ? (int?)i : null;
                    await FilterRoutes(difficulty: diffVal);
                }
                else if (filterItem?.RouteFilterType == RouteFilterType.SOURCE)
                {
                    var srcVal = int.TryParse(_activeFilterItem?.Value, out int i) ? (int?)i : null;
                    await FilterRoutes(sourceId: srcVal);
                }
                else if (filterItem?.RouteFilterType == RouteFilterType.POI)
                {
                    var poiVal = int.TryParse(_activeFilterItem?.Value, out int i) ? (int?)i : null;
                    await FilterRoutes(poiId: poiVal);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex.Message);
            }
        }
        public async Task FilterRoutes(int? difficulty = null, int? distanceMin = null, int? distanceMax = null, int? sourceId = null, int? poiId = null)
        {
            // A call made while busy returns at once without querying, so an overlapping filter
            // request is dropped.
            if (IsBusy)
                return;

            IsBusy = true; //bypass Refresh
            Logger.Instance.Debug("Routes filter Diff {0}, DistMin {1}, DistMax {2}, Source {3}, PoiId {4}", difficulty, distanceMin, distanceMax, sourceId, poiId);
            try
            {
                IEnumerable<Route> data = null;
                // Only one criterion is applied, checked in the order difficulty, distance,
                // source, POI. With none set, the whole region is loaded.
                if (difficulty != null)
                {
                    data = await _routeRepo.GetRoutesByDifficulty(Region.RegionId, difficulty.Value);
                }
                else if (distanceMin != null || distanceMax != null)
                {
                    // Either bound may be null, which leaves that side of the range open.
                    data = await _routeRepo.GetRoutesByLength(Region.RegionId, distanceMin, distanceMax);
                }
                else if (sourceId != null)
                {
                    data = await _routeRepo.GetRoutesBySource(Region.RegionId, sourceId.Value);
                }
                else if (poiId != null)
                {
                    data = await _routeRepo.GetRoutesWithPoi(Region.RegionId, poiId.Value);
                }
                else
                {
                    data = await _routeRepo.GetRoutesForRegion(Region.RegionId);
                }
                // ReplaceRange refills the existing collection, so Routes keeps its instance and
                // no property change is raised.
                Routes.ReplaceRange(data);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex, "Exception occured while filering routes");
            }
            finally
            {
                // Cleared in finally so that a failed query doesn't leave the item commands
                // disabled or block later filter calls.
                IsBusy = false;
            }
        }

        #endregion
    }
}
