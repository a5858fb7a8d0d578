/*
 * Shows the customer's regions, with advertisements mixed into the list as placeholder regions,
 * and loads each entry's route count and images. The first navigation fills the list through
 * RefreshData, then runs a partial sync when one is required, keeping refresh disabled while it
 * runs; StartFullSync does the same for a full sync. Tapping an advert entry opens its URL and
 * logs the click, while tapping a real region that has routes opens RoutesPage with its id. A null
 * Regions collection is what marks the list as not yet loaded.
 */
using NorneVia.APIService;
using NorneVia.Data.Abstractions.RepositoryInterfaces;
using NorneVia.Helpers;
using NorneVia.Models;
using NorneVia.Services;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Xamarin.Essentials;
using Xamarin.Forms;
using Region = NorneVia.Models.Region;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

using NorneVia.Common.ModelContracts;

namespace NorneVia.ViewModels
{
    public class RegionsPageViewModel : BaseViewModel
    {
        #region Fields
        IRegionRepository _regionRepo;
        IRouteRepository _routeRepo;
        INewsFeedRepository _newsFeedRepo;
        IImageRepository _imageRepo;
        ICustomerRepository _customerRepo;
        IWelrorelAdRepository _welrorelAdRepo;
        ICBRService _welrorelService;
        SyncManager _syncManager;

        /// <summary>
        /// Stays null until RefreshData reaches its assignment, so if loading throws earlier, the
        /// next navigation retries the load.
        /// </summary>
        ObservableCollection<Region> _regions;
        bool _isRefreshing;
        bool _isRefreshEnabled;
        Customer _customer;
        int _newsFeedCount;
        WelrorelAd _welrorelAd;

        #endregion

        #region Commands
        public DelegateCommand<Region> RegionSelectedCommand { get; private set; }
        public DelegateCommand ShowNewsFeedCommand { get; private set; }
        public DelegateCommand StartFullSyncCommand { get; private set; }
        #endregion

        #region BindingProperties
        public ObservableCollection<Region> Regions 
        {
            get => _regions;
            set => SetProperty(ref _regions, value);
        }
        public bool IsRefreshing
        {
            get => _isRefreshing;
            set => SetProperty(ref _isRefreshing, value);
        }

        public bool IsRefreshEnabled
        {
            get => _isRefreshEnabled;
            set => SetProperty(ref _isRefreshEnabled, value);
        }

        public Customer Customer
        {
            get => _customer;
            set => SetProperty(ref _customer, value);
        }

        public int NewsFeedCount 
        {
            get => _newsFeedCount;
            set => SetProperty(ref _newsFeedCount, value);
        }

        public WelrorelAd WelrorelAd
        {
            get => _welrorelAd;
            set => SetProperty(ref _welrorelAd, value);
        }
        #endregion

        #region Constructor

        public RegionsPageViewModel(
            INavigationService navigationService,
            ICustomerRepository customerRepo,
            IRegionRepository regionRepo,
            IRouteRepository routeRepo,
            INewsFeedRepository newsFeedRepo,
            IImageRepository imageRepo,
            IWelrorelAdRepository welrorelAdRepo,
            IEventAggregator eventAggregator,
            ICBRService welrorelService,
            SyncManager syncManager) : base(navigationService, eventAggregator)
        {
            _customerRepo = customerRepo;
            _regionRepo = regionRepo;
            _routeRepo = routeRepo;
            _newsFeedRepo = newsFeedRepo;
            _imageRepo = imageRepo;
            _welrorelAdRepo = welrorelAdRepo;
            _welrorelService = welrorelService;
            _syncManager = syncManager;

            RegionSelectedCommand = new DelegateCommand<Region>(RegionSelected);
            ShowNewsFeedCommand = new DelegateCommand(ShowNewsFeed);
            StartFullSyncCommand = new DelegateCommand(StartFullSync);
        }
        #endregion

        #region CommandExecutes

        async void RegionSelected(Region region)
        {
            if (region == null)
            {
                return;
            }

            // A null or malformed advert Url makes the Uri constructor throw; the catch logs it
            // and the click is not logged, since logging follows the open call.
            if (region.IsFakeRegion)
            {
                try
                {
                    Device.OpenUri(new Uri(region.WelrorelAd.Url));
                    _welrorelService.LogWelrorelAdClick(region.WelrorelAd, "Regions", DeviceInfo.Model);
                }
                catch (Exception ex)
                {
                    Helpers.Logger.Instance.Error(ex, "Exception occured while trying to open welrorel ad link");
                }
                return;
            }

            // RouteCount is filled in by RefreshData, so a region with no routes does nothing when
            // tapped.
            if (region.RouteCount <= 0)
            {
                return;
            }

            var parameters = new NavigationParameters();
            parameters.Add("regionId", region.RegionId);
            await _navigationService.NavigateAsync("RoutesPage", parameters);
        }

        async void ShowNewsFeed()
        {
            var parameters = new NavigationParameters();
            // Customer can be null here if RefreshData failed before loading it.
            parameters.Add("customer", Customer);
            await _navigationService.NavigateAsync("NewsFeedPage", parameters);
        }

        #endregion

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            if (Regions == null)
            {
                await RefreshData();
                // Refresh stays disabled across the partial sync and is re-enabled afterwards even
                // when no sync was needed.
                IsRefreshEnabled = false;
                if (SyncManager.IsPartialSyncRequired)
                {
                    await _syncManager.StartSync(SyncMode.Partial);
                }
                IsRefreshEnabled = true;
            }
        }

        public async void StartFullSync()
        {
            // Refresh is turned off and disabled before the sync and re-enabled only after
            // StartSync completes, so no second refresh can start meanwhile.
            IsRefreshing = false;
            IsRefreshEnabled = false;
            await _syncManager.StartSync(SyncMode.Full);
            IsRefreshEnabled = true;
        }

        protected override async Task RefreshData()
        { 
            try
            {
                Customer = await _customerRepo.GetItem(Settings.AppCustomerId);

                IEnumerable<Region> items = await _regionRepo.GetCustomerRegions(Settings.AppCustomerId);
                List<Region> regions = items.ToList();
                // Adverts are added only when there is more than one region; a single region is
                // shown alone, which the single-entry image branch below relies on.
                if (regions.Count() > 1)
                {
                    var welrorelAds = await _welrorelAdRepo.GetAdsForPage(Settings.AppPages.Regions);
                    var fakeRegions = GetFakeRegions(welrorelAds);

                    // Only adverts with a non-negative Index are kept; a null Index compares
                    // false, so those adverts are not shown at all.
                    var indexedAds = fakeRegions?.Where(x => x.WelrorelAd?.Index >= 0);

                    // Adverts go in by index, and each earlier insertion shifts later positions by
                    // one, so i is added to the advert's index. Example: adverts with index 1 and 3
                    // in regions A,B,C,D give A,ad,B,C,ad,D. The index is checked against the
                    // regions alone, so adverts past the last region are left out.
                    Region[] adsWithIndex = indexedAds?.OrderBy(x => x.WelrorelAd.Index).ToArray();
                    // The count is taken before any insertion, so every advert index is measured
                    // against the original regions only.
                    int regionCount = regions.Count;
                    for (int i = 0; i < adsWithIndex?.Count(); i++)
                    {
                        var adIndex = adsWithIndex[i].WelrorelAd?.Index;
                        if (adIndex >= 0 && adIndex < regionCount)
                        {
                            regions.Insert(adIndex.Value + i, adsWithIndex[i]);
                        }
                    }
                }

                // The new collection is assigned before counts and images are loaded, so entries
                // appear first and their values are filled in afterwards.
                Regions = new ObservableCollection<Region>(regions);

                // The loop runs over the mixed list, including advert entries.
                for (int i = 0; i < Regions.Count; i++)
                {
                    Region current = Regions[i];
                    if (current == null)
                    {
                        continue;
                    }
                    if (!current.IsFakeRegion)
                    {
                        // Advert entries skip the route count and keep their default RouteCount.
                        current.RouteCount = await _routeRepo.GetRouteCountForRegion(current.RegionId);
                    }
                    if (current.MainImage == null)
                    {
                        // With exactly one entry, its details image is loaded and its id stored in
                        // RegionId; otherwise each entry gets its list image and mini map, and
                        // RegionId is cleared.
                        if (Regions.Count == 1 && current.DetailsImageID.HasValue)
                        {
                            RegionId = current.RegionId;
                            current.MainImage = await _imageRepo.GetImageUrl(current.DetailsImageID.Value);
                        }
                        else if (current.ImageID.HasValue)
                        {
                            RegionId = null;
                            current.MainImage = await _imageRepo.GetImageUrl(current.ImageID.Value);
                            if (current.MiniMapImageID.HasValue)
                            {
                                current.MiniMapImage = await _imageRepo.GetImageUrl(current.MiniMapImageID.Value);
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // An exception stops the loop, so entries after the failing one keep no route
                // count or images while Regions is already shown.
                Logger.Instance.Error(ex, "Exception occured while getting regions");
            }
        }

        /// <summary>
        /// Turns each advert into a Region carrying the ad, with the ad's title, description and
        /// image filling both the list and details fields, and RegionId set to -1; a null list
        /// yields an empty one.
        /// </summary>
        List<Region> GetFakeRegions(IEnumerable<WelrorelAd> welrorelAds)
        {
            var fakeRegions = new List<Region>();
            if (welrorelAds == null)
            {
                return fakeRegions;
            }

            foreach (var ad in welrorelAds)
            {
                fakeRegions.Add(new Region
                {
                    RegionId = -1,
                    WelrorelAd = ad,
                    MainImage = ad.MainImage,
                    DetailsImage = ad.MainImage,
                    ImageID = ad.ImageId,
                    DetailsImageID = ad.ImageId,
                    RegionName = ad.Title,
                    RegionTitle = ad.Title,
                    RegionDescription = ad.Description
                });
            }

            return fakeRegions;
        }

    }
}
