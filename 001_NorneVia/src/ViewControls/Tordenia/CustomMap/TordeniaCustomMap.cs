/*
 * Extends the Xamarin.Forms map with bindable routes, points of interest, start and current
 * positions, and a layer type. Each property change is handled on the main thread. Route changes
 * are passed to the RoutesChanged delegate, and they recenter the map over all route points when
 * no StartPosition is set. Any change to Pois rebuilds the pins from scratch. StartPosition moves
 * the view to its location, CurrentPosition zooms in only when there is a single route near it,
 * and MapLayerType picks the base map type. With nothing bound, the map shows a fixed fallback
 * location at a 2 km radius.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using NorneVia.Helpers;
using NorneVia.Models;
using NorneVia.ViewModels;
using Prism.Mvvm;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace NorneVia.ViewControls.Tordenia.CustomMap
{
  public class TordeniaCustomMap : Xamarin.Forms.Maps.Map
    {
        #region Fields

        /// <summary>
        /// Fallback center used by the default constructor, and by CenterMap when Routes is null.
        /// </summary>
        static GeographicLocation NullGeographicLocation = new GeographicLocation(45.84152476, 15.97096253);
        
        public static readonly BindableProperty PoiClickedProperty =
         BindableProperty.Create(propertyName: nameof(PoiClicked),
         returnType: typeof(System.Windows.Input.ICommand),
         declaringType: typeof(TordeniaCustomMap),
         defaultValue: null);

        public static readonly BindableProperty RouteClickedProperty =
         BindableProperty.Create(propertyName: nameof(RouteClicked),
         returnType: typeof(System.Windows.Input.ICommand),
         declaringType: typeof(TordeniaCustomMap),
         defaultValue: null);

        /// <summary>
        /// The change callback moves the CollectionChanged subscription from the old collection to
        /// the new one. Edits made inside a collection reach the map only through that
        /// subscription.
        /// </summary>
        public static readonly BindableProperty RoutesProperty = BindableProperty.Create(
           propertyName: "Routes",
           returnType: typeof(ObservableRangeCollection<Route>),
           declaringType: typeof(TordeniaCustomMap),
           defaultValue: default(ObservableRangeCollection<Route>),
           propertyChanged: OnRoutesPropertyChanged);

        /// <summary>
        /// Handled like Routes, except that each change re-pins the points instead of notifying or
        /// recentering.
        /// </summary>
        public static readonly BindableProperty PoisProperty = BindableProperty.Create(
           propertyName: "Pois",
           returnType: typeof(ObservableRangeCollection<Poi>),
           declaringType: typeof(TordeniaCustomMap),
           defaultValue: default(ObservableRangeCollection<Poi>),
           propertyChanged: OnPoisPropertyChanged);

        /// <summary>
        /// GeographicLocation is checked against null in the callbacks, so the default for both
        /// positions is null. A null StartPosition lets the routes decide where the map centers.
        /// </summary>
        public static readonly BindableProperty StartPositionProperty =
            BindableProperty.Create(propertyName: "StartPosition",
                returnType: typeof(GeographicLocation),
                declaringType: typeof(TordeniaCustomMap),
                defaultValue: default(GeographicLocation),
                propertyChanged: OnStartPositionPropertyChanged);

        public static readonly BindableProperty CurrentPositionProperty =
            BindableProperty.Create(propertyName: "CurrentPosition",
                returnType: typeof(GeographicLocation),
                declaringType: typeof(TordeniaCustomMap),
                defaultValue: default(GeographicLocation),
                propertyChanged: OnCurrentPositionPropertyChanged);

        public static readonly BindableProperty MapLayerTypeProperty =
            BindableProperty.Create(propertyName: "MapLayerType",
                returnType: typeof(MapLayerType),
                declaringType: typeof(TordeniaCustomMap),
                defaultValue: default(MapLayerType),
                propertyChanged: OnMapLayerTypePropertyChanged);

        /// <summary>
        /// Because RoutesChanged is a public field and not an event, assigning it with = replaces
        /// any handler already set. Handlers receive the whole route list, which is null when
        /// Routes is cleared.
        /// </summary>
        public delegate void RoutesChangedEventHandler(IList<Route> routes);
        public RoutesChangedEventHandler RoutesChanged;

        #endregion

        #region Properties

        public System.Windows.Input.ICommand PoiClicked
        {
            get { return (System.Windows.Input.ICommand)GetValue(PoiClickedProperty); }
            set { SetValue(PoiClickedProperty, value); }
        }

        public System.Windows.Input.ICommand RouteClicked
        {
            get { return (System.Windows.Input.ICommand)GetValue(RouteClickedProperty); }
            set { SetValue(RouteClickedProperty, value); }
        }

        public Poi SelectedPoi { get; set; }

        /// <summary>
        /// Multiplier for the route radius in CenterMap; null means 0.90. For example, a
        /// ZoomDistance of 1000 m gives a 900 m radius.
        /// </summary>
        public double? ZoomLevel { get; set; }

        public ObservableRangeCollection<Route> Routes
        {
            get { return (ObservableRangeCollection<Route>)GetValue(RoutesProperty); }
            set { SetValue(RoutesProperty, value); }
        }

        public ObservableRangeCollection<Poi> Pois
        {
            get { return (ObservableRangeCollection<Poi>)GetValue(PoisProperty); }
            set { SetValue(PoisProperty, value); }
        }

        public GeographicLocation StartPosition
        {
            get { return (GeographicLocation)GetValue(StartPositionProperty); }
            set { SetValue(StartPositionProperty, value); }
        }

        public GeographicLocation CurrentPosition
        {
            get { return (GeographicLocation)GetValue(CurrentPositionProperty); }
            set { SetValue(CurrentPositionProperty, value); }
        }

        public MapLayerType MapLayerType
        {
            get { return (MapLayerType)GetValue(MapLayerTypeProperty); }
            set { SetValue(MapLayerTypeProperty, value); }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Starts on the fallback location at a 2 km radius, so the map has a defined region before
        /// any binding arrives.
        /// </summary>
        public TordeniaCustomMap()
        {
            MoveToRegion(MapSpan.FromCenterAndRadius(
                new Position(NullGeographicLocation.Latitude, NullGeographicLocation.Longitude),
                Distance.FromKilometers(2)));
        }

        /// <summary>
        /// Starts on the given span instead of the fallback.
        /// </summary>
        public TordeniaCustomMap(MapSpan mapSpan)
            : base(mapSpan)
        {
        }

        #endregion

        #region Event Handlers

        private static void OnRoutesPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var map = bindable as TordeniaCustomMap;

            if (map == null)
            {
                return;
            }

            // The work is posted to the main thread, so it runs after SetValue returns rather than
            // inside it.
            Device.BeginInvokeOnMainThread(() =>
            { 
                var oldCollection = oldValue as ObservableRangeCollection<Route>;
                // Unsubscribing the replaced collection keeps its later edits from reaching this
                // map.
                if (oldValue != null)
                {
                    oldCollection.CollectionChanged -= map.Routes_CollectionChanged;
                }

                var newCollection = newValue as ObservableRangeCollection<Route>;
                if (newCollection != null)
                {
                    newCollection.CollectionChanged += map.Routes_CollectionChanged;
                }

                if (map.RoutesChanged != null)
                {
                    map.RoutesChanged(newCollection);
                }

                // Routes move the view only while no StartPosition is bound; an explicit start
                // position takes precedence.
                if (map.StartPosition == null)
                {
                    map.CenterMap();
                }
            });
        }

        private void Routes_CollectionChanged(
            object sender, NotifyCollectionChangedEventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                if (RoutesChanged != null)
                {
                    RoutesChanged(Routes);
                }

                // After an edit inside the collection, the map recenters only when it holds more
                // than one route. The property-change path recenters for any count. With zero or
                // one route, or a null Routes, the view stays put.
                if (Routes?.Count > 1 && StartPosition == null)
                {
                    CenterMap();
                }
            });

        }

        private static void OnPoisPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var map = bindable as TordeniaCustomMap;

            if (map == null)
            {
                return;
            }

            Device.BeginInvokeOnMainThread(() =>
            {
                var oldCollection = oldValue as ObservableRangeCollection<Poi>;
                if (oldCollection != null)
                {
                    oldCollection.CollectionChanged -= map.Pois_CollectionChanged;
                }

                var newCollection = newValue as ObservableRangeCollection<Poi>;
                if (newCollection != null)
                {
                    newCollection.CollectionChanged += map.Pois_CollectionChanged;
                    // Pins the new set right away, because the collection may already hold items
                    // when it is bound.
                    map.PinPois();
                }
            });
        }

        /// <summary>
        /// Every kind of change rebuilds all pins rather than updating the one item that changed.
        /// </summary>
        private void Pois_CollectionChanged(
            object sender, NotifyCollectionChangedEventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                PinPois();
            });
        }

        private static void OnMapLayerTypePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var map = bindable as TordeniaCustomMap;
            if (map == null)
            {
                return;
            }
            Device.BeginInvokeOnMainThread(() =>
            {
                // A null layer type leaves the current MapType as it is.
                var mapLayerType = newValue as MapLayerType;
                if (mapLayerType != null)
                {
                    // Only a Google source maps layer names: "Hybrid" and "Satellite" select those
                    // types. Any other name, or any other source, gives Street.
                    if (mapLayerType.LayerSource == "Google")
                    {
                        switch (mapLayerType.LayerName)
                        {
                            case "Hybrid":
                                map.MapType = MapType.Hybrid;
                                break;
                            case "Satellite":
                                map.MapType = MapType.Satellite;
                                break;
                            default:
                                map.MapType = MapType.Street;
                                break;
                        }
                    }
                    else
                    {
                        map.MapType = MapType.Street;
                    }

                }
            });
        }

        private static void OnStartPositionPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var map = bindable as TordeniaCustomMap;
            if (map == null)
            {
                return;
            }
            Device.BeginInvokeOnMainThread(() =>
            {

                // When the new value is null, the old one is used, so both sides hold the same
                // location and the comparison below finds no change. Clearing StartPosition
                // therefore does not move the map.
                var newLoc = (newValue ?? oldValue) as GeographicLocation;
                var oldLoc = oldValue as GeographicLocation;

                // Coordinates are compared, not references, so a new object with the same latitude
                // and longitude leaves the view unchanged.
                if (newLoc?.Latitude != oldLoc?.Latitude
                    || newLoc?.Longitude != oldLoc?.Longitude)
                {
                    if (newLoc != null)
                    {
                        // The location's ZoomDistance is used as the radius in meters.
                        map.MoveToRegion(
                            MapSpan.FromCenterAndRadius(
                                new Position(newLoc.Latitude, newLoc.Longitude),
                                Distance.FromMeters(newLoc.ZoomDistance)));
                    }
                    else
                    {
                        map.CenterMap();
                    }
                }
            });
        }

        private static void OnCurrentPositionPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var map = bindable as TordeniaCustomMap;
            if (map == null)
            {
                return;
            }
            Device.BeginInvokeOnMainThread(() =>
            {

                // Uses the same null fallback as StartPosition: clearing CurrentPosition reuses
                // the previous location.
                var loc = (newValue ?? oldValue) as GeographicLocation;

                if (loc != null)
                {
                    // Zooms to a 100 m radius around the position only when exactly one route
                    // exists and the position lies within 2000 m of that route's bounds. Otherwise
                    // the view is left alone.
                    if (map.Routes?.Count == 1 && IsNearRoute(map.Routes[0], loc, 2000))
                    {
                        map.MoveToRegion(
                            MapSpan.FromCenterAndRadius(
                                new Position(loc.Latitude, loc.Longitude),
                                Distance.FromMeters(100)));
                    }
                }
            });
        }

        #endregion

        #region Methods

        /// <summary>
        /// Tests the point against the route's bounding box, widened by distance meters on every
        /// side, not against the route line itself. A point near a corner of the box can count as
        /// near while being far from every route point. The bounds are strict, so a point exactly
        /// on a widened edge is not near. A null or empty point list gives false.
        /// </summary>
        private static bool IsNearRoute(Route route, GeographicLocation location, int distance)
        {
            var points = route.RoutePoints;
            if (points == null || points.Count() == 0)
            {
                return false;
            }
            var maxLongitude = points.Max(x => x.Longitude);
            var minLongitude = points.Min(x => x.Longitude);
            var maxLatitude = points.Max(x => x.Latitude);
            var minLatitude = points.Min(x => x.Latitude);
            // The longitude shift per meter depends on latitude, so each side is widened at its
            // own corner's latitude. Latitudes are widened only afterwards, so these calls use the
            // unwidened values.
            maxLongitude = GeoUtils.AddMetersToLongitude(maxLatitude, maxLongitude, distance);
            minLongitude = GeoUtils.AddMetersToLongitude(minLatitude, minLongitude, -distance);
            maxLatitude = GeoUtils.AddMetersToLatitude(maxLatitude, distance);
            minLatitude = GeoUtils.AddMetersToLatitude(minLatitude, -distance);
            return location.Latitude > minLatitude && location.Latitude < maxLatitude
                   && location.Longitude > minLongitude 
                   && location.Longitude < maxLongitude;

        }

        /// <summary>
        /// Clears every pin on the map, including any added elsewhere, then adds one generic pin,
        /// labeled with PoiName, for each non-null Poi. A null Pois leaves the map with no pins.
        /// </summary>
        private void PinPois()
        {
            Pins.Clear();
            if (Pois == null)
            {
                return;
            }
            foreach (var poi in Pois)
            {
                if (poi == null)
                {
                    continue;
                }
                var pin = new Pin
                {
                    Position = new Position(poi.Latitude, poi.Longitude),
                    Label = poi.PoiName,
                    Type = PinType.Generic,
                };
                this.Pins.Add(pin);
            }
        }

        /// <summary>
        /// Collects the points of all non-null routes and centers on their simple central
        /// coordinate, with a radius of ZoomDistance times the zoom factor. A non-null Routes with
        /// no points leaves the view unchanged. Only a null Routes returns the map to the fallback
        /// at 2 km.
        /// </summary>
        public void CenterMap()
        {
            var zoomFactor = this.ZoomLevel ?? 0.90;

            if (this.Routes != null)
            {
                var routePoints = new List<RoutePoint>();
                foreach (var route in Routes)
                {
                    if (route?.RoutePoints != null)
                    {
                        routePoints.AddRange(route.RoutePoints);
                    }
                }

                if (routePoints?.Count > 0)
                {
                    var routeCenter = GeographicLocation.GetCentralGeoCoordinateSimple(routePoints);
                    this.MoveToRegion(
                            MapSpan.FromCenterAndRadius(
                                new Position(routeCenter.Latitude, routeCenter.Longitude),
                                Distance.FromMeters(routeCenter.ZoomDistance * zoomFactor)));
                }
            }
            else
            {
                this.MoveToRegion(
                            MapSpan.FromCenterAndRadius(
                                new Position(NullGeographicLocation.Latitude, NullGeographicLocation.Longitude),
                                Distance.FromKilometers(2)));
            }
        }

        #endregion

    }
}
