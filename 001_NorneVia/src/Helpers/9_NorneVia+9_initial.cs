namespace NorneVia.Helpers {
	public class ServiceLocator: IServiceLocator {
		private NorneVia.Models.Customer _customer;
		private string _aboutUsURL, _partnersURL;
		private Prism.Events.IEventAggregator _eventAggregator;
		private NorneVia.Data.Abstractions.RepositoryInterfaces.ICustomerRepository _customerRepo;
		private NorneVia.Data.Abstractions.RepositoryInterfaces.ICustomer_i18nRepository _customer_i18nRepo;
		private static ServiceLocator _serviceLocator;
		/// <summary>
		/// Lazily resolved from the Prism container. The result stays null, and is looked up again
		/// on the next access, if the app or container is not ready or the registration is a
		/// different type.
		/// </summary>
		public static ServiceLocator Instance {
			get {
				if (_serviceLocator == null) {
					_serviceLocator = App.Current?.PrismContainer?.Resolve(typeof(IServiceLocator)) as ServiceLocator;
				}
				return _serviceLocator;
			}
		}
		public ServiceLocator (Prism.Events.IEventAggregator eventAggregator, NorneVia.Data.Abstractions.RepositoryInterfaces.ICustomerRepository customerRepo, NorneVia.Data.Abstractions.RepositoryInterfaces.ICustomer_i18nRepository customer_i18nRepo) {
			_eventAggregator = eventAggregator;
			_customerRepo = customerRepo;
			_customer_i18nRepo = customer_i18nRepo;
		}
		public async System.Threading.Tasks.Task<NorneVia.Models.Customer> GetCustomer () {
			if (_customer == null) {
				try {
					// A failed load leaves _customer null, so the next call retries the repository
					// instead of caching the failure.
					_customer = await _customerRepo.GetItem(Settings.AppCustomerId);
					_aboutUsURL = _customer?.AboutUsURL;
					_partnersURL = _customer?.PartnersURL;
				} catch (System.Exception ex) {
					Logger.Instance.Error("Exception occure while getting customer in service locator", ex);
				}
			}
			// Translate runs on every call, not only on the first load, so the links follow the
			// current language even when the customer is cached.
			await Translate();
			return _customer;
		}
		private async System.Threading.Tasks.Task Translate () {
			if (_customer == null) {
				return;
			}
			try {
				// Only the language code "hr" maps to language id 1; every other language,
				// including unknown ones, falls back to id 2.
				int langId = NorneVia.Localization.Translator.Instance.GetCurrentLangId() == "hr" ? 1 : 2;
				NorneVia.Models.Customer_i18n translation = await _customer_i18nRepo.GetTranslation(Settings.AppCustomerId, langId);
				// A blank translated link takes the base profile's value as loaded, so a partial
				// translation never erases a working URL nor keeps another language's.
				_customer.AboutUsURL = string.IsNullOrEmpty(translation.AboutUsURL) ? _aboutUsURL : translation.AboutUsURL;
				_customer.PartnersURL = string.IsNullOrEmpty(translation.PartnersURL) ? _partnersURL : translation.PartnersURL;
			} catch (System.Exception ex) {
				Logger.Instance.Error(ex, "Exception occured while translateing customer data");
			}
		}
	}
}
namespace NorneVia.Helpers {
	public static class Settings {
		public const string DBFileName = "NorneVia.db";
		public const long DBVersion = 185L;
		public const string DbVersionFile = "DbVersion.txt";
		public static NorneVia.Common.ModelContracts.MessageType MinLogLevel = default(NorneVia.Common.ModelContracts.MessageType);
		public static bool LogToDB = false;
		public static bool ShowLogNotifications = false;
		public static bool ShowMemoryView = false;
		public static bool IsDebugMode = false;
		public static int AppCustomerId = 5;
		public static string RestApiKey = "YOUR_REST_API_KEY";
		public static string AppCenterAndroidAppSecret = "YOUR_APPCENTER_ANDROID_SECRET";
		public static string AppCenterIOSAppSecret = "";
		public static string BuildDate = "10.07.2019 16:09";
		public static class AppCustomers {
			public static int JALVITO = 1;
			public static int ObdeTo = 2;
			public static int TELLEVO = 3;
			public static int TORDENIA = 4;
			public static int BelmeTra = 5;
			public static int NorriTix = 7;
		}
		public static class RowState {
			public static int ACTIVE = 1;
			public static int SUSSPENDED = 2;
			public static int DELETED = 3;
		}
		public static class AppPages {
			public static int Regions = 1;
			public static int Routes = 2;
			public static int Pois = 3;
			public static int Newsfeeds = 4;
		}
		public static class PushDataKeys {
			public static string RouteId = "routeId";
			public static string PoiId = "poiId";
			public static string NewsFeedId = "newsFeedId";
			public static string WelrorelAdId = "welrorelAdId";
			public static string Message = "message";
			public static string Title = "title";
		}
		public static class WelrorelAdAssociations {
			public static int Route = 1;
			public static int Poi = 2;
			public static int Newsfeed = 3;
		}
	}
}
namespace NorneVia.DeviceManagers {
	public static class LocationExtensions {
		/// <summary>
		/// A null position maps to null, so callers can chain this method after lookups that may
		/// find nothing.
		/// </summary>
		public static NorneVia.ViewControls.Tordenia.CustomMap.GeographicLocation ToGeographicLocation (this Plugin.Geolocator.Abstractions.Position position) {
			if (position == null) {
				return null;
			}
			return new NorneVia.ViewControls.Tordenia.CustomMap.GeographicLocation(position.Latitude, position.Longitude) { Timestamp = position.Timestamp };
		}
	}
}
namespace NorneVia.DeviceManagers {
	public class LocationTracker: ILocationTracker {
		private bool _haveRequestedPermissionInThisSession;
		private Prism.Services.IPageDialogService _dialogService;
		private Plugin.Geolocator.Abstractions.Position _lastPosition;
		public event System.EventHandler<NorneVia.ViewControls.Tordenia.CustomMap.GeographicLocation> PositionChanged;
		public event System.EventHandler<string> PositionError;
		public LocationTracker (Prism.Services.IPageDialogService dialogService) {
			_dialogService = dialogService;
		}
		/// <summary>
		/// This is async void, so callers cannot await it. Exceptions from the two helpers are
		/// caught inside them.
		/// </summary>
		public async void RequestLocationPermissionAsync () {
			if (!Plugin.Geolocator.CrossGeolocator.IsSupported) {
				return;
			}
			if (!await HavePermission()) {
				await RequestPermission();
			}
		}
		private async System.Threading.Tasks.Task<bool> HavePermission () {
			try {
				return await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Location) == Plugin.Permissions.Abstractions.PermissionStatus.Granted;
			} catch (System.Exception ex) {
				NorneVia.Helpers.Logger.Instance.Error(ex.Message);
				return false;
			}
		}
		private async System.Threading.Tasks.Task<bool> RequestPermission () {
			try {
				// The system prompt is shown at most once per app session. Later calls report "not
				// granted" without asking again.
				if (_haveRequestedPermissionInThisSession) {
					return false;
				}
				_haveRequestedPermissionInThisSession = true;
				Plugin.Permissions.Abstractions.PermissionStatus status = Plugin.Permissions.Abstractions.PermissionStatus.Unknown;
				bool shownRequestPermissionRationale = false;
				if (await Plugin.Permissions.CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Plugin.Permissions.Abstractions.Permission.Location)) {
					shownRequestPermissionRationale = true;
					await _dialogService.DisplayAlertAsync("Location", "In order to show your location on route, application needs permisson to access it.", "OK");
				}
				var results = await Plugin.Permissions.CrossPermissions.Current.RequestPermissionsAsync(Plugin.Permissions.Abstractions.Permission.Location);
				if (results.ContainsKey(Plugin.Permissions.Abstractions.Permission.Location)) {
					status = results[Plugin.Permissions.Abstractions.Permission.Location];
				}
				if (status == Plugin.Permissions.Abstractions.PermissionStatus.Granted) {
					return true;
				}
				// The follow-up alert appears only when the user actually answered and no
				// rationale was shown before. An Unknown status, which also covers a missing
				// result entry, stays silent.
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
		public async System.Threading.Tasks.Task<NorneVia.ViewControls.Tordenia.CustomMap.GeographicLocation> GetCurrentLocation () {
			Plugin.Geolocator.Abstractions.Position position = null;
			try {
				if (!IsLocationAvailable()) {
					return null;
				}
				var locator = Plugin.Geolocator.CrossGeolocator.Current;
				// While listening, the last position from the listener is fresher than the
				// platform's last known fix, so it is returned without a new request.
				if (locator.IsListening && _lastPosition != null) {
					return _lastPosition.ToGeographicLocation();
				}
				position = await locator.GetLastKnownLocationAsync();
				if (position != null) {
					return position.ToGeographicLocation();
				}
				// With no cached fix and GPS switched off, a position request could not succeed,
				// so the error is raised and the method returns at once.
				if (!locator.IsGeolocationEnabled) {
					PositionError?.Invoke(this, "GPS is disabled, to get location updates please enable it.");
					return null;
				}
				locator.DesiredAccuracy = 100;
				// This is a one-off fix with a 20 second timeout at 100 m accuracy, looser than
				// the 50 m used while listening, so it can return sooner.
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
			if (locator == null || locator.IsListening) {
				return;
			}
			// Handlers are attached even when starting fails, and the error is only logged.
			try {
				locator.DesiredAccuracy = 50;
				// Updates are requested every 5 seconds or every 20 metres. The deferral settings
				// use the same values.
				await locator.StartListeningAsync(System.TimeSpan.FromSeconds(5), 20, false, new Plugin.Geolocator.Abstractions.ListenerSettings {
					DeferralDistanceMeters = 20,
					DeferralTime = System.TimeSpan.FromSeconds(5)
				});
			} catch (System.Exception ex) {
				NorneVia.Helpers.Logger.Instance.Error(ex, "Exception occured while attempting to start listening with geolocator");
			}
			// Removing the handlers before adding them keeps repeated starts from attaching them
			// twice, which would fire every event twice.
			locator.PositionChanged -= GeoPositionChanged;
			locator.PositionError -= GeoPositionError;
			locator.PositionChanged += GeoPositionChanged;
			locator.PositionError += GeoPositionError;
			// Listening can start while GPS is disabled, so the rider is told that no updates will
			// arrive.
			if (!locator.IsGeolocationEnabled) {
				PositionError?.Invoke(this, "GPS is disabled, to get location updates please enable it.");
			}
		}
		public async System.Threading.Tasks.Task StopListening () {
			if (!Plugin.Geolocator.CrossGeolocator.IsSupported) {
				return;
			}
			var locator = Plugin.Geolocator.CrossGeolocator.Current;
			// Stopping when not listening does nothing, so the handlers stay attached only while a
			// listener is running.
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
			// Consecutive readings at exactly the same latitude and longitude are dropped, so
			// subscribers only hear about real moves. A null position skips the comparison and is
			// still stored and forwarded.
			if (position != null && _lastPosition != null && position.Latitude == _lastPosition.Latitude && position.Longitude == _lastPosition.Longitude) {
				return;
			}
			_lastPosition = position;
			PositionChanged?.Invoke(this, position.ToGeographicLocation());
		}
		private void GeoPositionError (object sender, Plugin.Geolocator.Abstractions.PositionErrorEventArgs e) {
			NorneVia.Helpers.Logger.Instance.Error("ERROR: IGeolocator {0}", e.Error);
			PositionError?.Invoke(this, e.Error.ToString());
		}
	}
}
namespace NorneVia.Data.SqLiteRepositories {
	public class WelrorelAdAppPageSQLiteRepository: NorneVia.Data.Abstractions.SQLiteDataRepositoryBase<NorneVia.Models.WelrorelAdAppPage>, NorneVia.Data.Abstractions.RepositoryInterfaces.IWelrorelAdAppPageRepository, NorneVia.Data.Abstractions.IDataRepository<NorneVia.Models.WelrorelAdAppPage>, NorneVia.Data.Abstractions.IDataRepository {
		public WelrorelAdAppPageSQLiteRepository (NorneVia.DeviceManagers.ISQLite sqLite) : base(sqLite) {
		}
	}
}
