/*
 * Renders the app's custom map control on Android with Google Maps. Once the native map is ready,
 * it hooks marker, info-window and polyline clicks. Once the map has loaded, it draws each route
 * of the control as a clickable colored polyline and redraws whenever the control raises
 * RoutesChanged. Two dictionaries link drawn lines back to routes, and one invisible marker
 * carries the info window for a tapped route. Taps on POI markers and route info windows go to the
 * control's PoiClicked and RouteClicked commands.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Gms.Maps;

[assembly: Xamarin.Forms.ExportRenderer(typeof(NorneVia.ViewControls.Tordenia.CustomMap.TordeniaCustomMap), typeof(NorneVia.Droid.Renderers.CustomMapRenderer))]

namespace NorneVia.Droid.Renderers
{
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Interoperability", "CA1416:Provjera kompatibilnosti platforme", Justification = "<Nedovršeno>")]
    public class CustomMapRenderer : Xamarin.Forms.Maps.Android.MapRenderer, global::Android.Gms.Maps.GoogleMap.IInfoWindowAdapter, IOnMapReadyCallback, GoogleMap.IOnMapLoadedCallback
	{
		/// <summary>
		/// Set once Dispose has run, so a second call returns before touching handlers or the base
		/// again.
		/// </summary>
		bool _disposed;
		/// <summary>
		/// The map this renderer has wired handlers onto. It is null until OnMapReady, and again
		/// after the element changes or is disposed, which lets OnMapReady tell a first call from a
		/// repeat.
		/// </summary>
		GoogleMap _nativeMap;
		/// <summary>
		/// The element cast to the app's map type; null for any other Map, in which case pin and
		/// route hooks are skipped.
		/// </summary>
		NorneVia.ViewControls.Tordenia.CustomMap.TordeniaCustomMap _customMap;
		/// <summary>
		/// Becomes true in OnMapLoaded. Route changes that arrive earlier are not drawn, because
		/// OnMapLoaded draws the current routes itself.
		/// </summary>
		bool _isMapLoaded;
		/// <summary>
		/// Source for the redraw in progress; starting a new redraw cancels it first.
		/// </summary>
		System.Threading.CancellationTokenSource cancellationTokenSource;

		/// <summary>
		/// Detaches every handler added in OnElementChanged and OnMapReady before dropping
		/// references, so the map and the control stop calling into this renderer.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (_disposed)
				return;

			if (_nativeMap != null)
			{
				_nativeMap.InfoWindowClick -= MapOnInfoWindowClick;
				_nativeMap.MarkerClick -= HandleMarkerClick;
				_nativeMap.PolylineClick -= OnPolylineClick;
			}

			if (_customMap != null)
			{
				if (_customMap.Pins != null)
					((global::System.Collections.ObjectModel.ObservableCollection<Xamarin.Forms.Maps.Pin>)_customMap.Pins).CollectionChanged -= OnPinCollectionChanged;
				_customMap.RoutesChanged -= OnRoutesChanged;
			}

			_customMap = null;
			_nativeMap = null;

			_disposed = true;
			base.Dispose(disposing);
		}

		/// <summary>
		/// The polyline currently drawn wider as selected; it is restored when another polyline is
		/// tapped.
		/// </summary>
		global::Android.Gms.Maps.Model.Polyline _selectedPolyline;

		/// <summary>
		/// A single invisible marker reused for every route info window; it is created on the first
		/// polyline tap.
		/// </summary>
		global::Android.Gms.Maps.Model.Marker _markerForInfoWindow;

        /// <summary>
        /// Native polyline id to route, used by polyline taps and by the info-window marker's Tag.
        /// </summary>
        private Dictionary<string,NorneVia.Models.Route> _routes = new Dictionary<string, NorneVia.Models.Route>();
		/// <summary>
		/// Route id to native polyline, kept in step with _routes, so every add or remove touches
		/// both.
		/// </summary>
		private Dictionary<int, global::Android.Gms.Maps.Model.Polyline> _polylines = new Dictionary<int, global::Android.Gms.Maps.Model.Polyline>();

        /// <summary>
        /// Route palette, indexed by the route's position in Routes; see DrawPolylines.
        /// </summary>
        int[] colors = new int[] { global::Android.Graphics.Color.Violet.ToArgb(), global::Android.Graphics.Color.Blue.ToArgb(), 
            global::Android.Graphics.Color.Brown.ToArgb(), global::Android.Graphics.Color.Purple.ToArgb(), 
            global::Android.Graphics.Color.DarkBlue.ToArgb(), global::Android.Graphics.Color.Coral.ToArgb(),
            global::Android.Graphics.Color.Teal.ToArgb(), global::Android.Graphics.Color.Crimson.ToArgb(),
            global::Android.Graphics.Color.Orange.ToArgb() };

        public CustomMapRenderer(global::Android.Content.Context context) : base(context)
		{
		}

		/// <summary>
		/// Handlers on the old native map are removed here; the new map is wired when GetMapAsync
		/// calls OnMapReady.
		/// </summary>
		protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.Maps.Map> e)
		{
			base.OnElementChanged(e);

			if (e.OldElement != null)
			{
				if (NativeMap != null)
				{
					NativeMap.InfoWindowClick -= MapOnInfoWindowClick;
					NativeMap.MarkerClick -= HandleMarkerClick;
					NativeMap.PolylineClick -= OnPolylineClick;
				}
				// The map handed over for the new element is wired up again.
				_nativeMap = null;
			}

			if (e.NewElement != null)
			{
				Control.GetMapAsync(this);
				_customMap = e.NewElement as NorneVia.ViewControls.Tordenia.CustomMap.TordeniaCustomMap;
				if (_customMap != null)
				{
					// The cast requires Pins to be an ObservableCollection of Pin; any other
					// non-null collection type throws InvalidCastException here.
					var observableCollection = (System.Collections.ObjectModel.ObservableCollection<Xamarin.Forms.Maps.Pin>)_customMap.Pins;
					if (observableCollection != null)
						observableCollection.CollectionChanged += OnPinCollectionChanged;
					_customMap.RoutesChanged += OnRoutesChanged;
				}
			}
		}

		protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			base.OnElementPropertyChanged(sender, e);
		}

		protected override void OnMapReady(GoogleMap googleMap)
		{
			// Only the first ready map for an element is wired up, so the event handlers are never
			// attached twice.
			if (_nativeMap != null) { return; }

			// Also sets the base renderer's NativeMap property to the same map.
			NativeMap = googleMap;
			_nativeMap = googleMap;

			_nativeMap.SetInfoWindowAdapter(this);
			_nativeMap.InfoWindowClick += MapOnInfoWindowClick;
			_nativeMap.MarkerClick += HandleMarkerClick;
			_nativeMap.PolylineClick += OnPolylineClick;

			try
			{
				_nativeMap.MyLocationEnabled = _customMap.IsShowingUser;
			}
			catch (System.Exception)
			{
				//We can not change mylocation property until before permissions are requested, 
				//so throw exception is expected
			}

			// Drawing waits for OnMapLoaded, which fires once the map has finished loading.
			_nativeMap.SetOnMapLoadedCallback(this);
		}

		void GoogleMap.IOnMapLoadedCallback.OnMapLoaded()
		{
			_isMapLoaded = true;
			DrawPolylines();
		}

		void OnPinCollectionChanged(object sender,
										System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			UpdatePins();
		}

		void UpdatePins()
		{
			if (_nativeMap == null)
			{
				return;
			}
			
			if (_customMap == null) { return; }
		}

		private static int GetPinIcon()
		{
			return Resource.Drawable.cyclingIcon;
		}

		/// <summary>
		/// Toggles the tapped marker's info window, then records the POI whose name matches the
		/// marker title and whose coordinates equal its position exactly, or null when none does.
		/// </summary>
		void HandleMarkerClick(object sender, global::Android.Gms.Maps.GoogleMap.MarkerClickEventArgs e)
		{
			var marker = e.Marker;

			if (marker.IsInfoWindowShown == true)
				marker.HideInfoWindow();
			else
				marker.ShowInfoWindow();

			if(_customMap != null && _customMap.Pois != null)
				_customMap.SelectedPoi = _customMap.Pois.Where(x => x.PoiName == marker.Title && x.Longitude == marker.Position.Longitude && x.Latitude == marker.Position.Latitude).FirstOrDefault();
		}

        /// <summary>
        /// A selected POI takes precedence. Otherwise the marker Tag, set to a polyline id in
        /// OnPolylineClick, picks the route passed to RouteClicked.
        /// </summary>
        void MapOnInfoWindowClick(object sender, global::Android.Gms.Maps.GoogleMap.InfoWindowClickEventArgs e)
        {
            var marker = e.Marker;
            NorneVia.Models.Route route = null;

			if(_customMap != null && _customMap.SelectedPoi != null)
			{
				_customMap.PoiClicked?.Execute(_customMap.SelectedPoi);
			}else if (marker.Tag != null && _routes.TryGetValue(marker.Tag.ToString(), out route))
            {
                _customMap.RouteClicked?.Execute(route);
            }
        }

		public global::Android.Views.View GetInfoContents(global::Android.Gms.Maps.Model.Marker marker)
		{
			return null;
		}

		/// <summary>
		/// Because both adapter methods return null, Google Maps shows its default info window with
		/// the marker title.
		/// </summary>
		public global::Android.Views.View GetInfoWindow(global::Android.Gms.Maps.Model.Marker marker)
		{
			return null;
		}

		/// <summary>
		/// Ignores changes until the map has loaded; drawing reads the control's Routes property.
		/// </summary>
		private void OnRoutesChanged(IList<NorneVia.Models.Route> routes)
		{
			if(_isMapLoaded)
				DrawPolylines();
		}

		/// <summary>
		/// Cancels any earlier redraw, runs a new one with its own token source, and logs failures
		/// so they do not escape this async void method.
		/// </summary>
		private async void DrawPolylines()
        {
			if (cancellationTokenSource != null)
			{
				cancellationTokenSource.Cancel();
			}
			var tokenSource = new System.Threading.CancellationTokenSource();
			cancellationTokenSource = tokenSource;
			try
			{
				// The using disposes this source once this redraw finishes, even if a newer redraw
				// has since replaced it in the field.
				using (tokenSource)
				{
					await DrawPolylines(tokenSource.Token);
				}
			}
			catch (System.OperationCanceledException)
			{
			}
			catch (System.Exception ex)
			{
				NorneVia.Helpers.Logger.Instance.Error(ex, "Exception occured while drawing route polylines");
			}
			finally
			{
				// Only the redraw that still owns the source clears it, so a newer redraw stays
				// cancellable.
				if (cancellationTokenSource == tokenSource)
				{
					cancellationTokenSource = null;
				}
			}
		}

		/// <summary>
		/// Works in two passes. It first removes polylines whose route id is no longer among the
		/// control's routes, then adds a polyline for each new drawable route and recolors the
		/// existing ones.
		/// </summary>
		private async System.Threading.Tasks.Task DrawPolylines(System.Threading.CancellationToken cancellationToken)
		{
			if(_polylines != null)
			{
				// Iterates over a snapshot of the keys, because entries are removed from the
				// dictionary inside the loop.
				foreach (var routeId in _polylines.Keys.ToList())
				{
					var polyline = _polylines[routeId];
					if (polyline == null) 
					{ 
						_polylines.Remove(routeId);
						continue; 
					}
					if (_customMap.Routes == null || !_customMap.Routes.Any(x => x != null && x.RouteId == routeId))
					{
						polyline.Remove();
						_polylines.Remove(routeId);
						_routes.Remove(polyline.Id);
					}
				}
			}

			// The removal pass above runs even without a native map; adding polylines needs one.
			if (_nativeMap == null)
			{
				return;
			}
			
			if (_customMap == null) { return; }
			if(_customMap.Routes != null)
			{
				for (int i = 0; i < _customMap.Routes.Count(); i++)
				{
					// Cancellation is checked only between routes; the caller drops it quietly
					// and logs any other error.
					if (cancellationToken.IsCancellationRequested)
					{
						throw new System.Threading.Tasks.TaskCanceledException();
					}
					var route = _customMap.Routes[i];
					// Routes without points, or marked as fake, get no polyline.
					if (route != null && route.RoutePoints != null && !route.IsFakeRoute)
					{
						global::Android.Gms.Maps.Model.Polyline nativePolyline = null;
						if (_polylines.TryGetValue(route.RouteId, out nativePolyline))
						{
							// The color follows the route's index: with nine colors the divisor is
							// 8, so i = 10 gives 10 % 8 = 2, which is Brown.
							nativePolyline.Color = colors[i % (colors.Length - 1)];
						}
						else
						{
							var polyOpt = new global::Android.Gms.Maps.Model.PolylineOptions();
							foreach (var coordinate in route.RoutePoints)
							{
								polyOpt.Add(new global::Android.Gms.Maps.Model.LatLng(coordinate.Latitude, coordinate.Longitude));
							}
							polyOpt.Clickable(true);

							nativePolyline = _nativeMap.AddPolyline(polyOpt);
							// Routes share z-index 1000; OnPolylineClick raises the selected one
							// to 1001.
							nativePolyline.ZIndex = 1000f;
							nativePolyline.Color = colors[i % (colors.Length - 1)];
							nativePolyline.Width = 10f;
							nativePolyline.Clickable = true;
							_polylines.Add(route.RouteId, nativePolyline);
							_routes.Add(nativePolyline.Id, route);
							// Pauses 50 ms after adding the routes at indices 0, 8, 16 and so on;
							// cancellation is noticed only at the next loop check.
							if (i % 8 == 0)
							{
								await System.Threading.Tasks.Task.Delay(50);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Acts only when RouteClicked is set. It halves the previous selection's width back and
		/// resets its z-index, doubles the tapped line's width (10 to 20) and raises it to 1001,
		/// then moves the hidden marker to show the route name.
		/// </summary>
		private void OnPolylineClick(object sender, GoogleMap.PolylineClickEventArgs e)
		{
			if (_routes == null || _customMap.RouteClicked == null)
				return;

			if (_selectedPolyline != null)
			{
				_selectedPolyline.Width = _selectedPolyline.Width / 2;
				_selectedPolyline.ZIndex = 1000;
			}

			e.Polyline.Width = e.Polyline.Width * 2;
			e.Polyline.ZIndex = 1001f;
			_selectedPolyline = e.Polyline;

            NorneVia.Models.Route route = null;

            if(_routes.TryGetValue(e.Polyline.Id, out route))
            {
                var area = _nativeMap.Projection.VisibleRegion.LatLngBounds;
                var north = area.Northeast.Latitude;
                var center = area.Center.Latitude;

                // Caps the info-window latitude at three quarters of the way from the visible
                // center to the north edge. For example, north 60 and center 58 give 60 - 2/4 =
                // 59.5, and a route whose top is 59 uses 59.
                var centerByNorthSouth = north - (north - center) / 4;


                var polNorth =  e.Polyline.Points.Max(x => x.Latitude);
                var polWest = e.Polyline.Points.Min(x => x.Longitude);
                var polEast = e.Polyline.Points.Max(x => x.Longitude);
                // The longitude is the midpoint of the polyline's west and east extent.
                var polCenterWestEast = polWest + (polEast - polWest) / 2;

                var pointNS = polNorth > centerByNorthSouth ? centerByNorthSouth : polNorth;

                var infoWindowPosition = new global::Android.Gms.Maps.Model.LatLng(pointNS, polCenterWestEast);

                // The marker is fully transparent and only carries the info window; it is created
                // once, then moved and retitled on each tap.
                if(_markerForInfoWindow == null)
                    _markerForInfoWindow = _nativeMap.AddMarker(new global::Android.Gms.Maps.Model.MarkerOptions().SetAlpha(0f)
                        .InfoWindowAnchor(0.6f, 1f).SetPosition(infoWindowPosition).SetTitle(route.RouteName));
                // The Tag holds the polyline id, so MapOnInfoWindowClick can find the route.
                _markerForInfoWindow.Tag = e.Polyline.Id;
                _markerForInfoWindow.Position = infoWindowPosition;
                _markerForInfoWindow.Title = route.RouteName;

                if (_markerForInfoWindow.IsInfoWindowShown == false)
                    _markerForInfoWindow.ShowInfoWindow();
            }
        }
	}
}
