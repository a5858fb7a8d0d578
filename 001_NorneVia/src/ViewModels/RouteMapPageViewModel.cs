/*
 * Drives a map page for one route, showing the route line, its points of interest, the device
 * position and an on-demand height chart with min, max and rider markers. OnNavigatedTo takes the
 * route or a single poi id, the map layer, route points and a start position from the navigation
 * parameters. It then subscribes to the location tracker, starts it, loads route points and pois
 * together, and finally translates the pois. OnNavigatedFrom removes the subscription and stops
 * the tracker. The chart toggle must build chart points before markers, because marker placement
 * searches the route points kept by chart building, resuming from lastKnownPointIndex.
 */
using NorneVia.Data.Abstractions.RepositoryInterfaces;
using NorneVia.DeviceManagers;
using NorneVia.Helpers;
using NorneVia.Localization;
using NorneVia.Models;
using NorneVia.ViewControls.Tordenia.CustomMap;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace NorneVia.ViewModels
{
	public class RouteMapPageViewModel : BaseViewModel
	{
		#region fields

		private readonly IRouteRepository _routeRepository;
		private readonly IPoiRepository _poiRepository;
		private readonly IPoi_i18nRepository _poi_i18nRepository;
		private readonly ILocationTracker _locationTracker;
		private GeographicLocation _currentPosition;
		public string _positionStatus;
		private GeographicLocation _startPosition;
		private Route _route;
		private ObservableRangeCollection<Route> _mapRoutes;
		private ObservableRangeCollection<Poi> _routePois;
		private MapLayerType _mapLayerType;
		private List<ChartPoint> _routeChartPoints;
		private List<ChartPoint> _routeChartMarkers;
		/// <summary>
		/// Holds at each index the route point that produced RouteChartPoints at the same index, so
		/// an index found here can be used directly on the chart points.
		/// </summary>
		private List<RoutePoint> _routeChartRoutePoints;

		private ICommand _navigateToPoi;
		private ICommand _selectMapLayer;
		private ICommand _toggleHeightChart;

		#endregion fields

		#region properties

		public GeographicLocation CurrentPosition
		{
			get { return _currentPosition; }
			set { SetProperty(ref _currentPosition, value); }
		}

		public string PositionStatus
		{
			get { return _positionStatus; }
			set { SetProperty(ref _positionStatus, value); }
		}

		public GeographicLocation StartPosition
		{
			get { return _startPosition; }
			set { SetProperty(ref _startPosition, value); }
		}

		public Route Route
		{
			get { return _route; }
			set
			{
				SetProperty(ref _route, value);
				// Wraps the route in a fresh one-item collection, so the map collection holds only
				// the current route; a null route gives a collection holding null. LoadRoutePoints
				// later raises a change on this collection after filling the points of the same
				// Route object.
				MapRoutes = new ObservableRangeCollection<Route> { value };
			}
		}

		public ObservableRangeCollection<Route> MapRoutes
		{
			get { return _mapRoutes; }
			set { SetProperty(ref _mapRoutes, value); }
		}

		public ObservableRangeCollection<Poi> RoutePois
		{
			get { return _routePois; }
			set { SetProperty(ref _routePois, value); }
		}

		public MapLayerType MapLayerType
		{
			get { return _mapLayerType; }
			set { SetProperty(ref _mapLayerType, value); }
		}

		public List<ChartPoint> RouteChartPoints
		{
			get { return _routeChartPoints; }
			set { SetProperty(ref _routeChartPoints, value); }
		}

		public List<ChartPoint> RouteChartMarkers
		{
			get { return _routeChartMarkers; }
			set { SetProperty(ref _routeChartMarkers, value); }
		}

		#endregion properties

		#region commands

		/// <summary>
		/// Each command is created on first read and then cached in its field.
		/// </summary>
		public ICommand NavigateToPoiCommand => _navigateToPoi ?? (_navigateToPoi = new DelegateCommand<Poi>(NavigateToPoi));
		public ICommand SelectMapLayerCommand => _selectMapLayer ?? (_selectMapLayer = new DelegateCommand(OnSelectMapLayer));
		public ICommand ToggleHeightChartCommand => _toggleHeightChart ?? (_toggleHeightChart = new DelegateCommand(OnToggleHeightChartCommand));

		// other
		private int lastKnownPointIndex = -1;

		/// <summary>
		/// Sampling step of chart building; position matching searches the points it kept.
		/// </summary>
		private int chartSamplingStep = 5;

		#endregion commands

		#region constructor

		public RouteMapPageViewModel(
			INavigationService navigationService,
			IRouteRepository routeRepository,
			IPoiRepository poiRepository,
			IPoi_i18nRepository poi_i18nRepository,
			ILocationTracker locationTracker) : base(navigationService)
		{
			_routeRepository = routeRepository;
			_poiRepository = poiRepository;
			_poi_i18nRepository = poi_i18nRepository;
			_locationTracker = locationTracker;
		}

		#endregion constructor

		#region methods

		private async void NavigateToPoi(Poi poi)
		{
			var navigationParams = new NavigationParameters();
			navigationParams.Add("poi", poi);
			// The current route travels along with the poi, so the details page receives both.
			navigationParams.Add("route", Route);
			await _navigationService.NavigateAsync("PoiDetailsPage", navigationParams);
		}

		private async void OnSelectMapLayer()
		{
			var navigationParams = new NavigationParameters();
			navigationParams.Add("selectedMapLayer", MapLayerType);
			// The current layer is passed so the layer page can start from it; a layer comes back
			// into this view model only through the "mapLayer" key read in OnNavigatedTo.
			await _navigationService?.NavigateAsync("RouteMapLayersPage", navigationParams);
		}

		private void OnToggleHeightChartCommand()
		{
			// Order matters: LoadChartMarkers reads lists that LoadRouteChartPoints fills. After
			// the first build only the rider marker is refreshed, since chart building returns
			// early when chart points exist.
			LoadRouteChartPoints();
			LoadChartMarkers();
		}

		#region base overrides

		public override async void OnNavigatedTo(INavigationParameters parameters)
		{
			base.OnNavigatedTo(parameters);

			// Route
			if (parameters.ContainsKey("route") && parameters["route"] != null)
			{
				// A route parameter wins over a poi id; with neither, Route keeps its earlier
				// value.
				Route = parameters["route"] as Route;
			}
			// Poi
			else if (parameters.ContainsKey("poiId"))
			{
				// The "as int?" cast yields null for any value that is not an int, which sends the
				// page back instead of loading a poi.
				int? poiId = parameters["poiId"] as int?;

				if (poiId.HasValue)
				{
					RoutePois = new ObservableRangeCollection<Poi>(new List<Poi> { await _poiRepository.GetItem(poiId.Value) });
				}
				else
				{
					await _navigationService.GoBackAsync();
				}
			}

			// Map layer
			if (parameters.ContainsKey("mapLayer"))
			{
				// A value that is not a MapLayerType becomes null here.
				MapLayerType = parameters["mapLayer"] as MapLayerType;
			}

			// Route point
			if (parameters.ContainsKey("routePoints") && Route != null)
			{
				// Supplied route points replace those on the route, so LoadRoutePoints then skips
				// its repository fetch.
				Route.RoutePoints = new ObservableRangeCollection<RoutePoint>(parameters["routePoints"] as IEnumerable<RoutePoint>);
			}

			// Start position; a return from the layer choice keeps the one the map was opened with.
			if (!parameters.ContainsKey("mapLayer"))
			{
				StartPosition = null;
			}
			if (parameters.ContainsKey("startPosition"))
			{
				StartPosition = parameters["startPosition"] as GeographicLocation;
			}

			// Position tracker
			CurrentPosition = await _locationTracker.GetCurrentLocation();
			// Left while awaiting, or sent back for want of a poi id: OnNavigatedFrom has run, so
			// nothing is attached or started.
			if (!IsNavigatedTo)
			{
				return;
			}
			// Handlers are attached before StartListening so the first updates reach
			// OnPositionChanged; OnNavigatedFrom removes these same two handlers.
			_locationTracker.PositionChanged += OnPositionChanged;
			_locationTracker.PositionError += OnPositionError;

			// start listening
			await _locationTracker.StartListening();

			// load data
			await Task.WhenAll(LoadRoutePoints(), LoadRoutePois());

			// Runs after both loads so the pois fetched by LoadRoutePois are the ones translated.
			await Translate();
		}

		public override async void OnNavigatedFrom(INavigationParameters parameters)
		{
			base.OnNavigatedFrom(parameters);

			_locationTracker.PositionChanged -= OnPositionChanged;
			_locationTracker.PositionError -= OnPositionError;

			await _locationTracker.StopListening();
		}

		#endregion base overrides

		#region position

		private void OnPositionChanged(object sender, GeographicLocation position)
		{
			PositionStatus = "Position changed";
			CurrentPosition = position;
		}

		private void OnPositionError(object sender, string errorMessage)
		{
			PositionStatus = errorMessage;
		}

		#endregion position

		#region empty result API fetching

		private async Task LoadRoutePoints()
		{
			// no route set
			if (Route == null)
			{
				return;
			}

			if (Route.RoutePoints == null)
			{
				try
				{
					Route.RoutePoints = new ObservableRangeCollection<RoutePoint>(await _routeRepository.GetRoutePoints(Route.RouteId));
				}
				catch (Exception e)
				{
					Logger.Instance.Error(e, "Exception occured while binding route image {0}", Route.DetailsImageId);
				}
				// MapRoutes still holds this Route object, whose points were replaced in place, so
				// a change notification is raised for the map to redraw it. It is raised even when
				// the fetch failed.
				MapRoutes.RaiseCollectionChanged();
			}

			// start position
			if (StartPosition == null && Route.RoutePoints?.Count > 0)
			{
				// The centre of the route points becomes the start only when no start position
				// came with the navigation and the route has points.
				StartPosition = GeographicLocation.GetCentralGeoCoordinateSimple(Route.RoutePoints);
			}
		}

		/// <summary>
		/// Loading location inside last and new location
		/// </summary>
		private void LoadChartMarkers()
		{
			try
			{
				// -1 means "no previous marker"; the previous rider marker is the last one added.
				ChartPoint lastChartPoint = (lastKnownPointIndex >= 0) ? RouteChartPoints[lastKnownPointIndex] : null;
				// The previous marker is read before this call because GetMyPositionOnRoute
				// overwrites lastKnownPointIndex with the new match.
				ChartPoint newChartMarker = GetMyPositionOnRoute();

				if (lastChartPoint != null)
				{
					if (RouteChartMarkers.Contains(lastChartPoint))
					{
						// LastIndexOf removes the rider marker added last, so an equal min or max
						// marker placed earlier in the list stays.
						RouteChartMarkers.RemoveAt(RouteChartMarkers.LastIndexOf(lastChartPoint));
					}
				}

				// When no match is found the previous rider marker has still been removed, leaving
				// none on the chart.
				if (newChartMarker != null)
				{
					RouteChartMarkers.Add(newChartMarker);
				}
			}
			catch (Exception e)
			{
				Logger.Instance.Error(e, "Exception occured calculateing route chart data");
			}
		}

		private ChartPoint GetMyPositionOnRoute()
		{
			ObservableRangeCollection<RoutePoint> routePoints = Route?.RoutePoints;

			// No position, no route or no route points means no marker.
			if (CurrentPosition == null || routePoints == null || routePoints?.Count <= 0)
			{
				return null;
			}

			try
			{
				// location tmp pont
				double startDistance = GeographicLocation.GetDistance(routePoints[0].Latitude, routePoints[0].Longitude, CurrentPosition.Latitude, CurrentPosition.Longitude);

				// startDistance > 1.5 * route length
				double? threshold = Route?.RouteLength * 1.5;
				if (startDistance > threshold)
				{
					// we are to far
					return null;
				}

				// The search over the route points the chart points were built from resumes at
				// the last chart index found, so the marker only moves forward along the route.
				int indexMinDistance = lastKnownPointIndex;
				// Starts above any real distance so the first point checked becomes the candidate.
				// With no points to check, the value stays here and the under-100 test below
				// returns null.
				double minDistance = Int32.MaxValue;

				// Before any chart build _routeChartRoutePoints is null; the loop then throws, and
				// the catch below logs it and returns null.
				for (int x = Math.Max(lastKnownPointIndex, 0); x < _routeChartRoutePoints.Count; x++)
				{
					double distance = GeographicLocation.GetDistance(_routeChartRoutePoints[x].Latitude, _routeChartRoutePoints[x].Longitude, CurrentPosition.Latitude, CurrentPosition.Longitude);

					// The strict less-than keeps the earliest of equally near points.
					if (distance < minDistance)
					{
						minDistance = distance;
						indexMinDistance = x;
					}
				}

				// A match must also be under 100 distance units away.
				if (RouteChartPoints.Count > indexMinDistance && minDistance < 100.0)
				{
					lastKnownPointIndex = indexMinDistance;
					// The indices line up because chart building adds to both lists together.
					return RouteChartPoints[indexMinDistance];
				}
				else
				{
					return null;
				}
			}
			catch (Exception e)
			{
				Logger.Instance.Error(e, "Exception occured calculateing route chart data");
				return null;
			}
		}

		/// <remarks>
		/// We wont do this in parellel with "LoadRoutePoints" or it will get inconsistent result
		/// </remarks>
		private void LoadRouteChartPoints()
		{
			if (Route == null || Route.RoutePoints == null)
			{
				return;
			}

			// height already calculated
			if (RouteChartPoints?.Count() > 0)
			{
				// Once a non-empty chart exists it is not rebuilt, even if the route points are
				// replaced later.
				return;
			}

			try
			{
				// length of track at any part of measuring
				int distanceCount = 0;

				// chart items that will be bound
				List<ChartPoint> chartPoints = new List<ChartPoint>();
				// Reset together with the chart list so both stay index-aligned.
				_routeChartRoutePoints = new List<RoutePoint>();

				// route points with a known height
				List<RoutePoint> points = Route.RoutePoints.Where(x => x.Height != null && x.Height != 0).ToList();

				// min height on route
				int? minHeight = points.Min(x => x.Height);

				// max height on route
				int? maxHeight = points.Max(x => x.Height);
				// These become the first chart point at the min height and the first at the max
				// height; on a flat route both are the same point.
				ChartPoint minMarker = null;
				ChartPoint maxMarker = null;

				for (int index = 0; index < points.Count; index++)
				{
					RoutePoint point = points[index];
					// Distances of sampled-out points are still added, so each kept point's x
					// value is the running total over all points with a height.
					distanceCount += point.Distance ?? 0; // add every distance from before

					// skip height due to performance
					// don't skip min and max point
					if (index % chartSamplingStep != 0 && point.Height != minHeight && point.Height != maxHeight)
					{
						// Example with a step of 5: indices 0, 5, 10 and so on are kept, plus any
						// other point whose height equals the min or max.
						continue;
					}

					// create chart point cont, height
					var chartPoint = new ChartPoint(distanceCount, point.Height.Value);
					chartPoints.Add(chartPoint);
					_routeChartRoutePoints.Add(point);

					// add min max markers
					// min
					if (minMarker == null && point.Height == minHeight)
					{
						minMarker = chartPoint;
					}
					// max
					if (maxMarker == null && point.Height == maxHeight)
					{
						maxMarker = chartPoint;
					}
				}

				// set chart points
				RouteChartPoints = chartPoints;
				// min max marker points
				if (minMarker != null && maxMarker != null)
				{
					// Replaces any earlier marker list. With no height points both markers stay
					// null and the old list is kept.
					RouteChartMarkers = new List<ChartPoint>() { minMarker, maxMarker };
				}
			}
			catch (Exception e)
			{
				Logger.Instance.Error(e, "Exception occured calculateing route chart data");
			}
		}

		private async Task LoadRoutePois()
		{
			// no route set
			if (Route == null)
			{
				return;
			}

			try
			{
				// RegionId.Value throws when RegionId has no value; the catch below logs it and
				// RoutePois keeps its earlier content.
				var lstPois = await _poiRepository.GetRoutePois(RegionId.Value, Route.RouteId);
				if (lstPois != null)
				{
					// A null result also leaves RoutePois as it was.
					RoutePois = new ObservableRangeCollection<Poi>(lstPois);
				}
			}
			catch (Exception e)
			{
				Logger.Instance.Error(e, "Exception occured while getting route pois on route map page");
			}
		}

		#endregion empty result API fetching

		#region translate

		public async Task Translate()
		{
			try
			{
				// No lookup is made when the base view model's language already matches the
				// translator's.
				if (CurrentTwoLetterISOLanguageName == Translator.Instance.GetCurrentLanguageCode())
				{
					return;
				}

				// Only "hr" maps to Croatian; every other code falls back to English.
				int currentLanguageId = Translator.Instance.GetCurrentLanguageCode() == "hr" ? LanguageType.Croatian : LanguageType.English;

				if (RoutePois != null)
				{
					// One repository call fetches translations for all poi ids at once, keyed by
					// poi id.
					var poi_i18nDictionary = await _poi_i18nRepository.GetTranslations(RoutePois.Select(x => x.PoiId), currentLanguageId);

					foreach (var poi in RoutePois)
					{
						if (poi == null)
						{
							continue;
						}

						var poi_i18n = poi_i18nDictionary.ContainsKey(poi.PoiId) ? poi_i18nDictionary[poi.PoiId] : null;

						if (poi_i18n != null)
						{
							// Empty translated fields keep the current text, so a partial
							// translation only overwrites what it has; the Poi objects are changed
							// in place.
							poi.PoiName = String.IsNullOrEmpty(poi_i18n.Name) ? poi.PoiName : poi_i18n.Name;
							poi.PoiDescription = String.IsNullOrEmpty(poi_i18n.Description) ? poi.PoiDescription : poi_i18n.Description;
						}
					}

					return;
				}
			}
			catch (Exception e)
			{
				Logger.Instance.Error(e, "Exception occured while translateing route pois data");
			}
		}

		#endregion translate

		#endregion methods
	}
}
