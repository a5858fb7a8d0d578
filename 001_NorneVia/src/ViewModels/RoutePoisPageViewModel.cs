/*
 * Backs a page that lists points of interest either for one route or for a whole region, and mixes
 * advertisement entries into the list when a route is shown. On navigation it loads the full list
 * once into _allPois. It then fetches images and translated text at the same time and filters the
 * list into the bound Pois collection. Selecting an entry either opens the ad's link, or finds a
 * route and navigates to the details page or the map. Pois must exist before FilterPois runs, so
 * it is created right after a successful load and filled only by filtering.
 */
using NorneVia.Data.Abstractions.RepositoryInterfaces;
using NorneVia.Helpers;
using NorneVia.Localization;
using NorneVia.Models;
using NorneVia.Services;
using NorneVia.ViewControls.Tordenia.CustomMap;
using FFImageLoading.Forms;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace NorneVia.ViewModels {
    public class RoutePoisPageViewModel : BaseViewModel {

        private IRouteRepository _routeRepository;
        private IRoute_i18nRepository _route_i18nRepository;
        private IPoiRepository _poiRepository;
        private IPoi_i18nRepository _poi_i18nRepository;
        private IImageRepository _imageRepository;
        private IWelrorelAdRepository _welrorelAdRepo;
        private ICBRService _welrorelService;

        private Route _route;
        /// <summary>
        /// _allPois keeps the complete unfiltered list, ads included, while Pois is the filtered
        /// view that FilterPois refills through ReplaceRange.
        /// </summary>
        private List<Poi> _allPois;
        private ObservableRangeCollection<Poi> _pois;

        public Route Route { get => _route; set => SetProperty(ref _route, value); }
        public ObservableRangeCollection<Poi> Pois { get => _pois; set => SetProperty(ref _pois, value); }

        public ICommand PoiSelectedCommand { get; private set; }
        public ICommand PoiLocationCommand { get; private set; }
        public ICommand ShowAllRoutesCommand { get; private set; }
        public ICommand FilterPoisCommand { get; private set; }

        /// <summary>
        /// Filter applied at the end of each navigation; a value that does not parse as an integer
        /// shows every entry.
        /// </summary>
        public string DefaultFilterId { get; set; } = "3";

        public RoutePoisPageViewModel(INavigationService navigationService,
                                     IRouteRepository routeRepository,
                                     IRoute_i18nRepository route_i18nRepository,
                                     IPoiRepository poiRepo,
                                     IPoi_i18nRepository poi_i18nRepository,
                                     IImageRepository imageRepo,
                                     IWelrorelAdRepository welrorelAdRepo,
                                     ICBRService welrorelService)
            : base(navigationService) {

            this._routeRepository = routeRepository;
            this._route_i18nRepository = route_i18nRepository;
            this._poiRepository = poiRepo;
            this._poi_i18nRepository = poi_i18nRepository;
            this._imageRepository = imageRepo;
            this._welrorelAdRepo = welrorelAdRepo;
            this._welrorelService = welrorelService;

            this.PoiSelectedCommand = new DelegateCommand<Poi>(OnPoiSelected);
            this.PoiLocationCommand = new DelegateCommand<Poi>(ShowPoiLocation);
            this.ShowAllRoutesCommand = new DelegateCommand(ShowAllRoutes);
            this.FilterPoisCommand = new DelegateCommand<string>(FilterPois);
        }


        public override async void OnNavigatedTo(INavigationParameters parameters) {
            base.OnNavigatedTo(parameters);

            // A passed route takes priority, and regionId is read from the parameters only when no
            // route was given.
            if (parameters.ContainsKey("route")) {
                this.Route = parameters["route"] as Route;
            }else if (parameters.ContainsKey("regionId")) {
                int regionId;
                if (int.TryParse(parameters["regionId"]?.ToString(), out regionId)) {
                    this.RegionId = regionId;
                }
            }

            // Data is loaded only while _allPois is still null. Returning to this page keeps the
            // existing list and only repeats the image, translation and filter steps.
            if(this._allPois == null) {
                if(this.Route != null) {
                    try {
                        var pois = await _poiRepository.GetRoutePois(this.RegionId.Value, this.Route.RouteId);
                        this._allPois = pois;
                    }catch(Exception ex) {
                        Logger.Instance.Error(ex, "Exception occured while getting ALL ROUTE POIS");
                    }

                    if(this._allPois != null) {
                        var welrorelAds = await this._welrorelAdRepo.GetAdsForPage(Settings.AppPages.Pois);
                        var welrorelPois = this.GetFakePois(welrorelAds);

                        Random rnd = new Random();

                        // The count is taken before any ad is inserted, so Random.Next's exclusive
                        // upper bound keeps ads among the original entries. With 5 POIs, indexes
                        // run from 1 to 4, so an ad is never first or last. With 1 POI the call is
                        // Next(0, 1), so the ad goes first. With 0 POIs it goes at index 0.
                        int poiListCount = this._allPois.Count();
                        int rndMinInsertInd = poiListCount > 1 ? 1 : 0;

                        foreach (var welrorelPoi in welrorelPois) {
                            int newInd = rnd.Next(rndMinInsertInd, poiListCount);

                            this._allPois.Insert(newInd, welrorelPoi);
                        }

                        // Created empty here and filled by the FilterPois call at the end of this
                        // method.
                        this.Pois = new ObservableRangeCollection<Poi>();
                    }
                }else {
                    // Without a route the whole region's POIs are listed, and no ads are inserted.
                    if (this.RegionId.HasValue) {
                        try {
                            var pois = await _poiRepository.GetRegionPois(this.RegionId.Value);
                            this._allPois = pois;

                            this.Pois = new ObservableRangeCollection<Poi>();
                        }catch(Exception ex) {
                            Logger.Instance.Error(ex, "Exception occured while getting ALL REGION POIS");
                        }
                    }
                }
            }
            // Images and translations load concurrently, writing different properties on the same
            // Poi objects, and both finish before filtering.
            await Task.WhenAll(
                this.LoadPoiImages(),
                this.Translate()
            );
            this.FilterPois(DefaultFilterId);
        }


        /// <summary>
        /// Wraps each ad as a Poi so it can sit in the same list, using PoiId -1 and the ad's
        /// image, title and description. Its empty PoiTypes list means any numeric filter drops
        /// ads, so they appear only in the unfiltered view. A null ad sequence yields an empty
        /// list.
        /// </summary>
        private List<Poi> GetFakePois(IEnumerable<WelrorelAd> welrorelAds) {
            List<Poi> res = new List<Poi>();

            if (welrorelAds == null)
                return res;

            foreach(var welrorelAd in welrorelAds) {
                res.Add(new Poi() {
                    PoiId = -1,
                    WelrorelAd = welrorelAd,
                    MainImageId = welrorelAd.ImageId,
                    DetailsImageId = welrorelAd.ImageId,
                    DetailsImage = welrorelAd.MainImage,
                    PoiName = welrorelAd.Title,
                    PoiDescription = welrorelAd.Description,
                    PoiTypes = new List<int>()
                });
            }

            return res;
        }

        private void FilterPois(string poiType) {
            try {
                int poiTypeId;
                // A numeric type keeps only entries whose PoiTypes contain it. An empty or
                // non-numeric value restores the full list, ads included.
                if (!string.IsNullOrWhiteSpace(poiType) && int.TryParse(poiType, out poiTypeId)) {
                    this.Pois.ReplaceRange(this._allPois.Where(x => x.PoiTypes.Contains(poiTypeId)));
                }else {
                    this.Pois.ReplaceRange(this._allPois);
                }
            }catch(Exception ex) {
                Logger.Instance.Error(ex.Message);
            }
        }

        private async void OnPoiSelected(Poi poi) {
            // Ad entries open the ad URL in the system browser instead of navigating. The click is
            // logged only if opening the URI did not throw.
            if (poi?.IsFakePoi == true) {
                try {
                    Device.OpenUri(new Uri(poi.WelrorelAd.Url));
                    this._welrorelService.LogWelrorelAdClick(poi.WelrorelAd, "Pois", DeviceInfo.Model);
                }catch(Exception ex) {
                    Logger.Instance.Error(ex, "Exception occured while trying to open welrorel ad link");
                }

                return;
            }

            // Without a route, the first route in the region that contains this POI is looked up.
            // It is stored in Route, so later selections and map requests reuse it without another
            // lookup.
            if(this.Route == null) {
                if (this.RegionId.HasValue) {
                    try {
                        var routes = await _routeRepository.GetRoutesWithPoi(this.RegionId.Value, poi.PoiId);
                        this.Route = routes.FirstOrDefault();
                    }
                    catch(Exception ex) {
                        Logger.Instance.Error(ex.Message);
                    }
                }
            }

            // If no route could be found, the selection does nothing.
            if (this.Route == null)
                return;

            NavigationParameters navParams = new NavigationParameters();
            navParams.Add("route", this.Route);
            navParams.Add("poi", poi);

            await this._navigationService.NavigateAsync("PoiDetailsPage", navParams);
        }

        /// <summary>
        /// Ad entries are ignored here.
        /// </summary>
        private async void ShowPoiLocation(Poi poi) {
            if (poi?.IsFakePoi == true)
                return;

            if (this.Route == null) {
                if (RegionId.HasValue) {
                    try {
                        var routes = await _routeRepository.GetRoutesWithPoi(this.RegionId.Value, poi.PoiId);
                        this.Route = routes.FirstOrDefault();
                    }catch(Exception ex) {
                        Logger.Instance.Error(ex.Message);
                    }
                }
            }
            
            if (this.Route == null)
                return;

            NavigationParameters navParams = new NavigationParameters();
            navParams.Add("route", this.Route);
            // The map opens on the selected route, centred on this POI's coordinates.
            navParams.Add("startPosition", new GeographicLocation(poi.Latitude, poi.Longitude));

            await this._navigationService.NavigateAsync("RouteMapPage", navParams);
        }

        private async void ShowAllRoutes() {
            await this._navigationService.NavigateAsync("app:///RoutesPage");
        }


        public async Task LoadPoiImages() {
            if (this._allPois == null)
                return;

            // Each image is awaited in turn. Entries that already have a MainImage are skipped, so
            // repeat navigations fetch only the missing ones.
            for(int i=0; i<this._allPois.Count; i++) {
                var poi = this._allPois[i];

                // Ads get their image here too, from the ad's ImageId.
                if(poi != null && poi.MainImageId.HasValue && poi.MainImage == null) {
                    try {
                        var image = await this._imageRepository.GetItem(poi.MainImageId.Value);
                        // A missing or blank URL leaves MainImage null, so the next LoadPoiImages
                        // call tries that entry again.
                        if (!string.IsNullOrWhiteSpace(image?.ImageUrl))
                            poi.MainImage = ImageSource.FromUri(new Uri(image.ImageUrl));
                    }catch(Exception ex) {
                        Logger.Instance.Error(ex, "Exception occured while binding poi image {0}", poi.MainImageId.Value);
                    }
                }
            }
        }

        public async Task Translate() {
            try {
                // The step is skipped when CurrentTwoLetterISOLanguageName already equals the
                // translator's current language code.
                if (this.CurrentTwoLetterISOLanguageName == Translator.Instance.GetCurrentLanguageCode())
                    return;

                // The code "hr" maps to Croatian, and any other language falls back to English.
                int langId = Translator.Instance.GetCurrentLanguageCode() == "hr" ? LanguageType.Croatian : LanguageType.English;

                if(this.Pois != null && this._allPois != null) {
                    // The result is looked up by PoiId. Ad entries, all with id -1, are included
                    // in the requested ids.
                    var poiTranslations = await this._poi_i18nRepository.GetTranslations(this._allPois.Select(x => x.PoiId), langId);
                    for(int i=0; i<this._allPois.Count; i++) {
                        var poi = this._allPois[i];
                        if(poi != null) {
                            var translation = poiTranslations.ContainsKey(poi.PoiId) ? poiTranslations[poi.PoiId] : null;
                            if(translation != null) {
                                // Only non-empty translated fields replace the current text, so
                                // partial translations keep the rest of the original wording.
                                poi.PoiName = string.IsNullOrEmpty(translation.Name) ? poi.PoiName : translation.Name;
                                poi.PoiDescription = string.IsNullOrEmpty(translation.Description) ? poi.PoiDescription : translation.Description;
                            }
                        }
                    }
                }

                if(this.Route != null) {
                    var routeTranslation = await this._route_i18nRepository.GetTranslation(this.Route.RouteId, langId);

                    // A missing route translation, or an empty field in it, leaves the current
                    // name and path unchanged.
                    this.Route.RouteName = string.IsNullOrEmpty(routeTranslation?.Name) ? this.Route.RouteName : routeTranslation.Name;
                    this.Route.RoutePath = string.IsNullOrEmpty(routeTranslation?.RoutePath) ? this.Route.RoutePath : routeTranslation.RoutePath;
                }
            }catch(Exception ex) {
                Logger.Instance.Error(ex, "Exception occured while translateing route pois data");
            }
        }
    }
}
