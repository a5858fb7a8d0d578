namespace NorneVia.DeviceManagers {
	public class LocationTracker: ILocationTracker {
		/// <summary>
		/// Set on the first RequestPermission call, so later calls on the same instance skip the
		/// prompt and return false.
		/// </summary>
		private bool _haveRequestedPermissionInThisSession;
		private Prism.Services.IPageDialogService _dialogService;
		/// <summary>
		/// Last position reported by the listener; GetCurrentLocation returns it while listening,
		/// and GeoPositionChanged compares against it to drop repeats.
		/// </summary>
		private Plugin.Geolocator.Abstractions.Position _lastPosition;
		public event System.EventHandler<NorneVia.ViewControls.Tordenia.CustomMap.GeographicLocation> PositionChanged;
		public event System.EventHandler<string> PositionError;
		public LocationTracker (Prism.Services.IPageDialogService dialogService) {
			_dialogService = dialogService;
		}
		public async void RequestLocationPermissionAsync () {
			if (!Plugin.Geolocator.CrossGeolocator.IsSupported) {
				return;
			}
			// Checks the current status first, so the system prompt is only requested when
			// location is not already granted.
			if (!await HavePermission()) {
				await RequestPermission();
			}
		}
		/// <summary>
		/// Any failure while checking is logged and treated as not granted, so the caller goes on
		/// to request permission.
		/// </summary>
		private async System.Threading.Tasks.Task<bool> HavePermission () {
			try {
				return await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Location) == Plugin.Permissions.Abstractions.PermissionStatus.Granted;
			} catch (System.Exception ex) {
				NorneVia.Helpers.Logger.Instance.Error(ex.Message);
				return false;
			}
		}
		/// <summary>
		/// Returns true only when the Location entry in the request results is Granted; every other
		/// path, exceptions included, returns false.
		/// </summary>
		private async System.Threading.Tasks.Task<bool> RequestPermission () {
			try {
				if (_haveRequestedPermissionInThisSession) {
					return false;
				}
				_haveRequestedPermissionInThisSession = true;
				Plugin.Permissions.Abstractions.PermissionStatus status = Plugin.Permissions.Abstractions.PermissionStatus.Unknown;
				bool shownRequestPermissionRationale = false;
				// When the platform says a rationale is due, an explanatory alert is shown before
				// the system prompt.
				if (await Plugin.Permissions.CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Plugin.Permissions.Abstractions.Permission.Location)) {
					shownRequestPermissionRationale = true;
					await _dialogService.DisplayAlertAsync("Location", "In order to show your location on route, application needs permisson to access it.", "OK");
				}
				var results = await Plugin.Permissions.CrossPermissions.Current.RequestPermissionsAsync(Plugin.Permissions.Abstractions.Permission.Location);
				// If the results have no Location entry the status stays Unknown, which also
				// suppresses the denial alert below.
				if (results.ContainsKey(Plugin.Permissions.Abstractions.Permission.Location)) {
					status = results[Plugin.Permissions.Abstractions.Permission.Location];
				}
				if (status == Plugin.Permissions.Abstractions.PermissionStatus.Granted) {
					return true;
				}
				// Denied after a rationale shows nothing more, while Denied without a rationale
				// shows this message, so the user sees at most one alert per request.
				if (status != Plugin.Permissions.Abstractions.PermissionStatus.Unknown && !shownRequestPermissionRationale) {
					await _dialogService.DisplayAlertAsync("Location", "Unable to get your location without location permission.", "OK");
				}
			} catch (System.Exception ex) {
				NorneVia.Helpers.Logger.Instance.Error(ex.Message);
			}
			return false;
		}
		private bool IsLocationAvailable () {
			if (!Plugin.Geolocator.CrossGeolocator.IsSupported) {
				return false;
			}
			return Plugin.Geolocator.CrossGeolocator.Current.IsGeolocationAvailable;
		}
		/// <summary>
		/// Tries cheaper sources first: the listener's cached position, then the last known fix,
		/// then a fresh fix with a 20 second timeout. Errors are raised through PositionError
		/// instead of being thrown, and null is returned when no position is obtained.
		/// </summary>
		public async System.Threading.Tasks.Task<NorneVia.ViewControls.Tordenia.CustomMap.GeographicLocation> GetCurrentLocation () {
			Plugin.Geolocator.Abstractions.Position position = null;
			try {
				if (!IsLocationAvailable()) {
					return null;
				}
				var locator = Plugin.Geolocator.CrossGeolocator.Current;
				// Both checks are needed because a listener may be running before its first update
				// arrives, leaving _lastPosition null.
				if (locator.IsListening && _lastPosition != null) {
					return _lastPosition.ToGeographicLocation();
				}
				position = await locator.GetLastKnownLocationAsync();
				if (position != null) {
					return position.ToGeographicLocation();
				}
				// Reported through PositionError so subscribers can tell the user why null came
				// back.
				if (!locator.IsGeolocationEnabled) {
					PositionError?.Invoke(this, "GPS is disabled, to get location updates please enable it.");
					return null;
				}
				// Coarser than the listener's 50 metres, since this is a one-shot fix.
				locator.DesiredAccuracy = 100;
				position = await locator.GetPositionAsync(System.TimeSpan.FromSeconds(20), null, false);
			} catch (System.Exception ex) {
				PositionError?.Invoke(this, ex?.Message);
			}
			return position?.ToGeographicLocation();
		}
		public async System.Threading.Tasks.Task StartListening () {
			if (!IsLocationAvailable()) {
				return;
			}
			var locator = Plugin.Geolocator.CrossGeolocator.Current;
			// Returns early when already listening, so repeated calls keep the existing settings.
			if (locator == null || locator.IsListening) {
				return;
			}
			try {
				locator.DesiredAccuracy = 50;
				// Requests updates at most every 5 seconds or 20 metres of movement, with matching
				// deferral values.
				await locator.StartListeningAsync(System.TimeSpan.FromSeconds(5), 20, false, new Plugin.Geolocator.Abstractions.ListenerSettings {
					DeferralDistanceMeters = 20,
					DeferralTime = System.TimeSpan.FromSeconds(5)
				});
			} catch (System.Exception ex) {
				NorneVia.Helpers.Logger.Instance.Error(ex, "Exception occured while attempting to start listening with geolocator");
			}
			// Removing before adding leaves exactly one subscription of each handler even if this
			// runs more than once.
			locator.PositionChanged -= GeoPositionChanged;
			locator.PositionError -= GeoPositionError;
			locator.PositionChanged += GeoPositionChanged;
			locator.PositionError += GeoPositionError;
			// Listening is still started when GPS is off; subscribers only receive this message.
			if (!locator.IsGeolocationEnabled) {
				PositionError?.Invoke(this, "GPS is disabled, to get location updates please enable it.");
			}
		}
		public async System.Threading.Tasks.Task StopListening () {
			if (!Plugin.Geolocator.CrossGeolocator.IsSupported) {
				return;
			}
			var locator = Plugin.Geolocator.CrossGeolocator.Current;
			// When not listening there is nothing to stop, and the handlers are left as they are.
			if (locator == null || !locator.IsListening) {
				return;
			}
			try {
				await locator.StopListeningAsync();
			} catch (System.Exception ex) {
				NorneVia.Helpers.Logger.Instance.Error(ex, "Exception occured while attempting to stop listening wirh geolocator");
			}
			locator.PositionChanged -= GeoPositionChanged;
			locator.PositionError -= GeoPositionError;
		}
		private void GeoPositionChanged (object sender, Plugin.Geolocator.Abstractions.PositionEventArgs e) {
			var position = e?.Position;
			// Drops an update whose latitude and longitude exactly equal the previous one, so
			// subscribers only see actual movement.
			if (position != null && _lastPosition != null && position.Latitude == _lastPosition.Latitude && position.Longitude == _lastPosition.Longitude) {
				return;
			}
			_lastPosition = position;
			PositionChanged?.Invoke(this, position.ToGeographicLocation());
		}
		private void GeoPositionError (object sender, Plugin.Geolocator.Abstractions.PositionErrorEventArgs e) {
			NorneVia.Helpers.Logger.Instance.Error("ERROR: IGeolocator {0}", e.Error);
			// Forwards the error value's text form as the message string.
			PositionError?.Invoke(this, e.Error.ToString());
		}
	}
}
