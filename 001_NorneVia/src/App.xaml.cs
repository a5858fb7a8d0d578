/*
 * Configures the Prism container and starts the Xamarin.Forms app. Prism calls RegisterTypes,
 * which fills the container with repositories, services and navigable pages, before it calls
 * OnInitialized. OnInitialized then sets the UI culture and navigates to the first page. OnStart
 * starts App Center with push and asks for location permission. Incoming pushes either navigate to
 * a details page through the shared NavigationService or show an alert on MainPage.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using TaskScheduler = System.Threading.Tasks.TaskScheduler;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Prism;
using Prism.Ioc;
using NorneVia.Views;
using NorneVia.Data.Abstractions.RepositoryInterfaces;
using NorneVia.Data.SqLiteRepositories;
using NorneVia.DeviceManagers;
using NorneVia.Services;
using NorneVia.Localization;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Push;
using Prism.Navigation;
using NorneVia.Helpers;
using Prism.Unity;
using NorneVia.Data.FileRepositories;

namespace NorneVia
{
    public partial class App : PrismApplication
    {
        /// <summary>
        /// Returns the container Prism built, so anything resolved through it sees both the
        /// registrations from RegisterTypes and those added by the platform initializer.
        /// </summary>
        public IContainerProvider PrismContainer //so I can override IPlatformInitializer in platform-specific classes and register dependencies in plaform-specific classes
        {
            get { return Container; }
        }

        /// <summary>
        /// App instance as singleton;
        /// </summary>
        public static App Current
        {
            // The `as` cast yields null instead of throwing when the running application is not
            // this App type.
            get { return Xamarin.Forms.Application.Current as App; }
        }

        /// <summary>
        /// Passing a null initializer means no platform-specific types are registered through this
        /// constructor.
        /// </summary>
        public App() : this(null) { }

        public App(IPlatformInitializer initializer) : base(initializer)
        {
        }

        /// <summary>
        /// Because this is async void, nothing outside can observe its exceptions, so both stages
        /// catch everything themselves. InitializeComponent loads the XAML resources before any
        /// page is shown.
        /// </summary>
        protected override async void OnInitialized()
        {
            InitializeComponent();

            ILocalize localize = null;
            // Only iOS and Android resolve ILocalize. On other platforms nothing throws, so
            // AppRes.Culture keeps its default and the Croatian fallback is not used.
            try
            {
                //Current culture:
                if (Device.RuntimePlatform == "iOS" || Device.RuntimePlatform == "Android")
                {
                    localize = PrismContainer.Resolve<ILocalize>();
                    CultureInfo culture = localize.GetCurrentCultureInfo();

                    // AppRes.Culture decides which language the resource strings resolve to.
                    // SetLocale hands the same culture to the platform service so both sides
                    // agree.
                    AppRes.Culture = culture;
                    localize.SetLocale(culture);
                }
            }
            catch
            {
                // If resolving or reading the device culture throws, Croatian is used as the
                // fallback language; the locale is set only through a service that resolved.
                CultureInfo culture = new CultureInfo("hr");
                AppRes.Culture = culture;
                localize?.SetLocale(culture);
            }

            // The handler is attached on every call to OnInitialized. The navigation URI makes
            // NavigationPage the root and pushes RegionsPage into it, so both must be registered
            // for navigation in RegisterTypes or the navigation fails and only its message is
            // logged.
            try
            {

                //Error Handling:
                TaskScheduler.UnobservedTaskException +=
                    (sender, e) =>
                    {
                        // Logs the whole exception text, stack trace included, for faulted tasks
                        // that no one awaited; the handler does not mark them as observed.
                        Helpers.Logger.Instance.Error(e.Exception.ToString());
                    };


                //Main page:
                await NavigationService.NavigateAsync($"NavigationPage/{nameof(RegionsPage)}");
            }
            catch (Exception ex)
            {
                Helpers.Logger.Instance.Error(ex.Message);
            }
        }

        /// <summary>
        /// Registers the repositories, the web-API client, the sync, the app's services and every
        /// page reachable by navigation; the platform's own services are registered before this.
        /// </summary>
        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Repositories are registered first; every registration must exist before a page or
            // service that needs it is first resolved.
            RegisterDataRepositories(containerRegistry);
            containerRegistry.Register<IMapTileRepository, MapTileSQLiteRepository>();

            // One instance is built here, at registration time, from the customer id, API key and
            // logger in Settings; every resolve of ICBRService returns that same object.
            containerRegistry.RegisterInstance<ICBRService>(new WELRORELService(Settings.AppCustomerId, Settings.RestApiKey, Logger.Instance));
            // These three are singletons: each is created on its first resolve and then shared by
            // every consumer.
            containerRegistry.RegisterSingleton<APIService.SyncManager>();
            containerRegistry.RegisterSingleton<IServiceLocator, ServiceLocator>();
            containerRegistry.RegisterSingleton<ILocationTracker, LocationTracker>();

            // Registering NavigationPage lets the "NavigationPage/..." segment in the startup URI
            // be resolved.
            containerRegistry.RegisterForNavigation<Xamarin.Forms.NavigationPage>();
            containerRegistry.RegisterForNavigation<RegionsPage>();
            containerRegistry.RegisterForNavigation<RoutesPage>();
            containerRegistry.RegisterForNavigation<RouteDetailsPage>();
            containerRegistry.RegisterForNavigation<RoutePoisPage>();
            containerRegistry.RegisterForNavigation<PoiDetailsPage>();
            containerRegistry.RegisterForNavigation<RouteMapPage>();
            containerRegistry.RegisterForNavigation<RouteMapLayersPage>();
            containerRegistry.RegisterForNavigation<FilterPage>();
            containerRegistry.RegisterForNavigation<PhotosPage>();
            containerRegistry.RegisterForNavigation<NewsFeedPage>();
            containerRegistry.RegisterForNavigation<NewsFeedDetailsPage>();
            containerRegistry.RegisterForNavigation<WelrorelAdsPage>();
            containerRegistry.RegisterForNavigation<WelrorelAdDetailsPage>();
            containerRegistry.RegisterForNavigation<WelrorelWebPage>();
            containerRegistry.RegisterForNavigation<SafetyPage>();
            containerRegistry.RegisterForNavigation<AboutPage>();
            containerRegistry.RegisterForNavigation<LogMessagesPage>();
            containerRegistry.RegisterForNavigation<MainMenuPage>();
        }

        /// <summary>
        /// These are transient registrations, so each resolve returns a new repository instance,
        /// except user route data: it is stored in one file and kept in memory, so every caller
        /// shares one instance. Everything else uses SQLite.
        /// </summary>
        private void RegisterDataRepositories(IContainerRegistry containerRegistry)
        {
            containerRegistry.Register<IDbIniRepository, DbIniSQLiteRepository>();
            containerRegistry.Register<ICustomerRepository, CustomerSQLiteRepository>();
            containerRegistry.Register<ICustomerRegionRepository, CustomerRegionSQLiteRepository>();

            containerRegistry.Register<IImageRepository, ImageSQLiteRepository>();
            containerRegistry.Register<IRegionRepository, RegionSQLiteRepository>();
            containerRegistry.Register<IRegionRouteRepository, RegionRouteSQLiteRepository>();
            containerRegistry.Register<IPoiRepository, PoiSQLiteRepository>();
            containerRegistry.Register<IPoiImageRepository, PoiImageSQLiteRepository>();
            containerRegistry.Register<IPoiPoiTypeRepository, PoiPoiTypeSQLiteRepository>();
            containerRegistry.Register<IRouteRepository, RouteSQLiteRepository>();
            containerRegistry.Register<IRouteImageRepository, RouteImageSQLiteRepository>();
            containerRegistry.Register<IRoutePointRepository, RoutePointSQLiteRepository>();
            containerRegistry.Register<IRouteSourceRepository, RouteSourceSQLiteRepository>();
            containerRegistry.Register<IRegionRoutePoiRepository, RegionRoutePoiSQLiteRepository>();
            containerRegistry.Register<INewsFeedRepository, NewsFeedSQLiteRepository>();
            containerRegistry.Register<INewsFeedImageRepository, NewsFeedImageSQLiteRepository>();

            containerRegistry.Register<IRoute_i18nRepository, Route_i18nSQLiteRepository>();
            containerRegistry.Register<ICustomer_i18nRepository, Customer_i18nSQLiteRepository>();
            containerRegistry.Register<IPoi_i18nRepository, Poi_i18nSQLiteRepository>();
            containerRegistry.Register<INewsFeed_i18nRepository, NewsFeed_i18nSQLiteRepository>();

            containerRegistry.RegisterSingleton<IUserRouteDataRepository, UserRouteDataFileRepo>();

            containerRegistry.Register<ILogMessageRepository, LogMessageSQLiteRepository>();
            containerRegistry.Register<ICustomerRegionNewsFeedRepository, CustomerRegionNewsFeedSQLiteRepository>();
            containerRegistry.Register<IWelrorelAdRepository, WelrorelAdSQLiteRepository>();
            containerRegistry.Register<IWelrorelAdAppPageRepository, WelrorelAdAppPageSQLiteRepository>();

        }

        protected override void OnStart()
        {
            // App Center starts only when the Android secret is non-blank, and this check applies
            // on iOS too; when it is blank, no push handler is attached at all.
            if (!String.IsNullOrWhiteSpace(Settings.AppCenterAndroidAppSecret))
            {
                if (!AppCenter.Configured)
                {
                    // Removing the handler before adding it keeps exactly one subscription. The
                    // block is skipped once App Center reports itself configured.
                    Push.PushNotificationReceived -= Push_PushNotificationReceived;
                    Push.PushNotificationReceived += Push_PushNotificationReceived;
                }

                // The secret string carries one entry per platform, with uwp left empty; passing
                // typeof(Push) starts the push module together with App Center.
                AppCenter.Start($"ios={Settings.AppCenterIOSAppSecret};android={Settings.AppCenterAndroidAppSecret};uwp=", typeof(Push));
            }

            try
            {
                ILocationTracker locationTracker = PrismContainer.Resolve<ILocationTracker>();
                if (locationTracker != null)
                {
                    // The returned task is not awaited, so the catch below only sees exceptions
                    // thrown before its first await.
                    locationTracker.RequestLocationPermissionAsync();
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// Pushes whose CustomData is null are ignored entirely, even when they carry a title and
        /// message. Any exception, including a failed navigation or alert, is logged rather than
        /// rethrown.
        /// </summary>
        async void Push_PushNotificationReceived(object sender, PushNotificationReceivedEventArgs e)
        {
            try
            {
                string title = e.Title;
                string message = e.Message;
                IDictionary<string, string> customData = e.CustomData;

                if (e.CustomData != null)
                {
                    // Blank payload fields fall back to custom data. For example, an empty message
                    // with data Message="Trail closed" and RouteId="42" fills in the message and
                    // leads to RouteDetailsPage with routeId "42".
                    if (string.IsNullOrWhiteSpace(title) && e.CustomData.ContainsKey(Settings.PushDataKeys.Title))
                    {
                        title = e.CustomData[Settings.PushDataKeys.Title];
                    }
                    if (string.IsNullOrWhiteSpace(message) && e.CustomData.ContainsKey(Settings.PushDataKeys.Message))
                    {
                        message = e.CustomData[Settings.PushDataKeys.Message];
                    }

                    NavigationParameters parameters = new NavigationParameters();
                    string page = null;

                    // Keys are checked in a fixed order: route, POI, news feed, then ad. The first
                    // match wins and only its id is passed, so a push with both RouteId and PoiId
                    // opens the route.
                    if (customData.ContainsKey(Settings.PushDataKeys.RouteId))
                    {
                        parameters.Add("routeId", customData[Settings.PushDataKeys.RouteId]);
                        page = nameof(RouteDetailsPage);
                    }
                    else if (customData.ContainsKey(Settings.PushDataKeys.PoiId))
                    {
                        parameters.Add("poiId", e.CustomData[Settings.PushDataKeys.PoiId]);
                        page = nameof(PoiDetailsPage);
                    }
                    else if (customData.ContainsKey(Settings.PushDataKeys.NewsFeedId))
                    {
                        parameters.Add("newsFeedId", e.CustomData[Settings.PushDataKeys.NewsFeedId]);
                        page = nameof(NewsFeedDetailsPage);
                    }
                    else if (customData.ContainsKey(Settings.PushDataKeys.WelrorelAdId))
                    {
                        parameters.Add("welrorelAdId", e.CustomData[Settings.PushDataKeys.WelrorelAdId]);
                        page = nameof(WelrorelAdDetailsPage);
                    }

                    // Navigation needs both a target page and a non-blank message; the title is
                    // not checked.
                    if (!String.IsNullOrWhiteSpace(page) && !string.IsNullOrWhiteSpace(message))
                    {
                        await NavigationService.NavigateAsync(page, parameters);
                    }
                    else if (!string.IsNullOrWhiteSpace(message))
                    {
                        // With no recognised id key but a message, an alert is shown on the
                        // current MainPage, and the title may be blank. When the message is blank
                        // in both payload and data, nothing happens.
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(title, message, AppRes.PushNotificationOk);
                    }
                }

            }
            catch (Exception ex)
            {
                // Exceptions in this async void handler would otherwise go unobserved, so they are
                // logged with a fixed description.
                Logger.Instance.Error(ex, "Exception occured while handling a push notification");
            }
        }

        protected override void OnSleep()
        {
            // Handle when your app sleeps
        }

        protected override void OnResume()
        {
            // Handle when your app resumes
        }


        //---------------------------------------------------------------------------------------------------
        public static void AdjustPageForIOS(ContentPage page)
        {
            // On iOS, safe-area layout is enabled first. The page background then changes only
            // when MainPage height is neither 896 nor 812: a height of 667 sets the color, 812
            // leaves it unchanged. A main page not yet laid out reports -1 and is colored as well.
            // Any exception, such as a null MainPage, is swallowed after the safe-area setting has
            // already been applied.
            try
            {
                if (Device.RuntimePlatform == "iOS")
                {
                    page.On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);

                    double height = Xamarin.Forms.Application.Current.MainPage.Height;

                    //This part is needed because of iPhone tabs. Only custom TabItemView height=28. ***iPhone***
                    if (height != 896 && height != 812)
                    {
                        page.BackgroundColor = Color.FromHex("#3399D1");
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
