/*
 * Shows one route's details. OnNavigatedTo takes the route from the navigation parameters or loads
 * it by id, and goes back when neither gives one. It then runs four loaders at once, and they fill
 * in the detail image, the image and POI flags, the elevation chart and the translated texts on
 * the same Route object. The loaders share that Route and the cached _routePoints list, and each
 * logs its own failures rather than throwing. The commands hand the Route, its filtered points,
 * its description or its image ids to other pages, or share a link to the route.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Commands;
using Prism.Navigation;
using NorneVia.Data.Abstractions.RepositoryInterfaces;
using NorneVia.Models;
using NorneVia.Services;
using System.Linq;
using Prism.Services;
using System.Collections.Generic;
using NorneVia.Helpers;
using Plugin.Share.Abstractions;
using Plugin.Share;
using NorneVia.Localization;


namespace NorneVia.ViewModels
{
    public class RouteDetailsPageViewModel : BaseViewModel
    {
        /// <summary>
        /// Used only by Translate, to fetch the route's texts in the current language.
        /// </summary>
        readonly IRoute_i18nRepository _route_i18nRepo;
        /// <summary>
        /// Source of the route itself when only an id is passed, and of its points, its image ids
        /// and its image and POI counts.
        /// </summary>
        readonly IRouteRepository _routeRepo;
        readonly IImageRepository _imageRepo;

        Route _route;

        public ICommand ShowRoutePoisCommand { get; private set; }
        public ICommand ShowRouteImagesCommand { get; private set; }
        public ICommand ShowRouteMapCommand { get; private set; }
        public ICommand ShowDescriptionCommand { get; private set; }
        public ICommand ShareRouteCommand { get; private set; }
        public ICommand ShowAllRoutesCommand { get; private set; }

        public Route Route
        {
            get => _route;
            set => SetProperty(ref _route, value);
        }
        /// <summary>
        /// Elevation profile where X is the cumulative distance and Y the height; a new list is
        /// assigned each time, so SetProperty sees a new reference and raises the change.
        /// </summary>
        List<ChartPoint> _routeChartPoints;
        public List<ChartPoint> RouteChartPoints
        {
            get => _routeChartPoints;
            set => SetProperty(ref _routeChartPoints, value);
        }

        /// <summary>
        /// Subset of the chart points that lie at the lowest or highest height, with one point per
        /// height value.
        /// </summary>
        List<ChartPoint> _routeChartMarkers;
        public List<ChartPoint> RouteChartMarkers
        {
            get => _routeChartMarkers;
            set => SetProperty(ref _routeChartMarkers, value);
        }

        public RouteDetailsPageViewModel(INavigationService navigationService, 
            IRoute_i18nRepository route_i18nRepo,
            IRouteRepository routeRepo, 
            IImageRepository imageRepo) : base(navigationService) 
        {
            _route_i18nRepo = route_i18nRepo;
            _routeRepo = routeRepo;
            _imageRepo = imageRepo;

            ShowAllRoutesCommand = new DelegateCommand(OnShowAllRoutesCommandExecute);
            ShowRoutePoisCommand = new DelegateCommand(OnShowRoutePoisExecute);
            ShowRouteImagesCommand = new DelegateCommand(OnShowRouteImagesExecute);
            ShowRouteMapCommand = new DelegateCommand(OnShowRouteMapExecute);
            ShowDescriptionCommand = new DelegateCommand(OnShowDescriptionExecute);
            ShareRouteCommand = new DelegateCommand(OnShareRouteExecute);
        }
             

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // A passed Route object takes priority; the id is tried only when no route came
            // through, and ToString lets the id arrive either as a number or as a string.
            if (parameters.ContainsKey("route"))
            {
                Route = parameters["route"] as Route;            
            }
            if (Route == null)
            {
                if (parameters.ContainsKey("routeId"))
                {
                    if (int.TryParse(parameters["routeId"].ToString(), out int routeId))
                    {
                        Route = await _routeRepo.GetItem(routeId);
                    }
                }
            }

            // Neither parameter gave a route, so there is nothing to show and the page returns to
            // the previous one.
            if (Route == null)
            {
                await _navigationService.GoBackAsync();
                return;
            }

            // The four loaders run concurrently and all write to the same Route; each guards and
            // logs its own errors, so one failure does not stop the others.
            await Task.WhenAll(
                LoadRouteImage(),
                LoadRouteInfo(),
                LoadRoutePoints(),
                Translate()
                );
        }




        /// <summary>
		/// Raises the share route command event.
		/// </summary>
		async void OnShareRouteExecute()
        {
            try
            {
                // The link fills the template with the route id, the current language code and the
                // customer id, in that order; any failure here is logged.
                await CrossShare.Current.Share(new ShareMessage
                {
                    Title = Route.RouteName,
                    Url = String.Format(WelrorelApiSettings.ShareRouteUrlTemplate,
                                                        Route.RouteId,
                                                        Translator.Instance.GetCurrentLanguageCode(),
                                                        Settings.AppCustomerId)
                }, new ShareOptions { ChooserTitle = "Share Route" });
            }
            catch (Exception exc)
            {
                Logger.Instance.Error(exc, "Failed to share route");
            }
        }

        /// <summary>
		/// Raises the show description command event.
		/// </summary>
		async void OnShowDescriptionExecute()
        {
            if (Route == null)
                return;

            try
            {
                NavigationParameters navigationParameters = new NavigationParameters();
                // The description is passed as HTML for the web page to render.
                navigationParameters.Add("html", Route.RouteDescription);
                await _navigationService.NavigateAsync(nameof(Views.WelrorelWebPage), navigationParameters);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex, "Exception occured while navigateing to WelrorelWebPage for RouteDescription of route {0}", Route?.RouteId);
            }
        }

        /// <summary>
		/// Raises the show all routes command event.
		/// </summary>
		async void OnShowAllRoutesCommandExecute()
        {
            await _navigationService.GoBackAsync();
        }

        /// <summary>
		/// Raises the show route pois command event.
		/// </summary>
		async void OnShowRoutePoisExecute()
        {
            NavigationParameters navigationParameters = new NavigationParameters();
            navigationParameters.Add("route", Route);
            await _navigationService.NavigateAsync(nameof(Views.RoutePoisPage), navigationParameters);
        }

        /// <summary>
		/// Raises the show route images command event.
		/// </summary>
		async void OnShowRouteImagesExecute()
        {
            if (Route == null)
                return;

            try
            {
                IEnumerable<int> imageIds = await _routeRepo.GetRouteImageIds(Route.RouteId);
                // When the route has no images the command does nothing and no page opens.
                if (imageIds == null || imageIds.Count() == 0)
                    return;

                NavigationParameters navigationParameters = new NavigationParameters();
                navigationParameters.Add("images", imageIds);
                // The third argument, true, requests modal navigation.
                await _navigationService.NavigateAsync(nameof(Views.PhotosPage), navigationParameters, true);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex, "Exception occured while showing the images of route {0}", Route?.RouteId);
            }
        }

        /// <summary>
		/// Raises the show route map command event.
		/// </summary>
		async void OnShowRouteMapExecute()
        {
            NavigationParameters navigationParameters = new NavigationParameters();
            navigationParameters.Add("route", Route);
            // _routePoints is the height-filtered list built by LoadRoutePoints, and it is still
            // null until that method has loaded it.
            navigationParameters.Add("routePoints", _routePoints); 
            await _navigationService.NavigateAsync(nameof(Views.RouteMapPage), navigationParameters);
        }

  


        async Task LoadRouteImage()
        {
            if (Route == null)
                return;

            // Fetches only when the route has an image id but no image yet, so a Route that
            // already holds its URL is not fetched again.
            if (Route.DetailsImageId != null && Route.DetailsImage == null)
            {
                try
                {
                    Route.DetailsImage = await _imageRepo.GetImageUrl(Route.DetailsImageId.Value);
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(ex, "Exception occured while binding route image {0}", Route.DetailsImageId);
                }
            }
        }


        /// <summary>
        /// Filled by LoadRoutePoints and later sent to the map page; after loading it holds only
        /// points with a non-null, non-zero height.
        /// </summary>
        List<RoutePoint> _routePoints;
        async Task LoadRoutePoints()
        {
            if (Route == null)
                return;

            // Points already loaded on an earlier navigation to this instance are not recomputed.
            if (_routePoints?.Count > 0)
                return;

            try
            {
                // Fetched points are also stored on the Route, so a later visit with the same
                // Route takes the else branch.
                if (Route.RoutePoints == null)
                {
                    _routePoints = await _routeRepo.GetRoutePoints(Route.RouteId);
                    Route.RoutePoints = new ObservableRangeCollection<RoutePoint>(_routePoints);
                }
                else
                {
                    _routePoints = Route.RoutePoints.ToList();
                }
                if (_routePoints == null)
                    return;

                // Points with no height, or with a height of 0, are dropped from both the chart
                // and the list that goes to the map page.
                _routePoints = _routePoints.Where(x => x.Height != null && x.Height != 0).ToList();

                int length = 0;
                List<ChartPoint> routeChartPoints = new List<ChartPoint>();
                List<ChartPoint> routeChartMarkers = new List<ChartPoint>();

                // Height is nullable, so on an empty list Min and Max give null and the loop below
                // leaves both chart lists empty.
                var min = _routePoints.Min(x => x.Height);
                var max = _routePoints.Max(x => x.Height);

                for (int i = 0; i < _routePoints.Count; i++)
                    {
                    // Distance is added for every point, including the ones left off the chart, so
                    // X stays the true distance along the route.
                    length += _routePoints[i].Distance ?? 0;
                    if (_routePoints[i].Height != null)
                    {
                        // Keeps every fifth point (indices 0, 5, 10 and so on) plus any point at
                        // the min or max height; for example, heights 100, 120, 130, 90, 140, 110
                        // chart indices 0, 3 (min 90), 4 (max 140) and 5.
                        if (i % 5 != 0 && _routePoints[i].Height != min && _routePoints[i].Height != max)
                            continue;
                        var chartPoint = new ChartPoint(length, _routePoints[i].Height.Value);
                        routeChartPoints.Add(chartPoint);
                        // Only the first point at each extreme height becomes a marker, so a flat
                        // summit gives one marker, not several.
                        if((_routePoints[i].Height == min || _routePoints[i].Height == max) && 
                            !routeChartMarkers.Exists(x => x.Y == _routePoints[i].Height))
                            routeChartMarkers.Add(chartPoint);
                    }
                }

                RouteChartMarkers = routeChartMarkers;
                RouteChartPoints = routeChartPoints;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex, "Exception occured while binding route image {0}", Route.DetailsImageId);
            }
        }




        async Task LoadRouteInfo()
        {
            if (Route == null)
                return;

            try
            {
                // The two counts sit in separate try blocks, so a failed image count still lets
                // the POI count run.
                Route.HasImages = (await _routeRepo.GetRouteImageCount(Route.RouteId)) > 0;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex, "Exception occured while getting route image count for route {0}", Route.RouteId);
            }
            try
            {
                // The POI count is also scoped by the base class's RegionId.
                Route.HasPois = (await _routeRepo.GetRoutePoiCount(RegionId.Value, Route.RouteId)) > 0;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex, "Exception occured while getting route poi count for route {0}", Route.RouteId);
            }
        }



        public async Task Translate()
        {
            if (Route == null)
                return;

            try
            {
                // The lookup is skipped when the app's current language code equals
                // CurrentTwoLetterISOLanguageName, so translations are fetched only when the two
                // differ.
                if (CurrentTwoLetterISOLanguageName == Translator.Instance.GetCurrentLanguageCode())
                    return;

                // Any code other than "hr" maps to English.
                int lang = (Translator.Instance.GetCurrentLanguageCode() == "hr") ? LanguageType.Croatian : LanguageType.English;
                var translation = await _route_i18nRepo.GetTranslation(Route.RouteId, lang);
                if (translation != null)
                {
                    // Each field is replaced only when the translation has a non-empty value;
                    // otherwise the existing text stays.
                    Route.RouteName = string.IsNullOrEmpty(translation.Name) ? Route.RouteName : translation.Name;
                    Route.RouteDescription = string.IsNullOrEmpty(translation.Description) ? Route.RouteDescription : translation.Description;
                    Route.RoutePath = string.IsNullOrEmpty(translation.RoutePath) ? Route.RoutePath : translation.RoutePath;
                   
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex, "Exception occured while translateing route data");
            }
        }
    }
}
