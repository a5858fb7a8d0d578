/*
 * Backs the main menu page. When the page is shown, it fills in the version label, loads the app
 * customer once, decides which menu links to show from repository counts and the selected region,
 * and then swaps in localized customer URLs when the language differs. Menu entries are
 * DelegateCommands built in property getters and routed through the Prism navigation service, and
 * some of them pass the customer or its partners URL as navigation parameters. The language
 * command changes the resource culture, and on iOS and Android also the device locale, and then
 * invalidates the translator. Customer is shared state: OnNavigatedTo loads it, and Translate and
 * the news feed and partners commands read it.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using NorneVia.Data.Abstractions.RepositoryInterfaces;
using NorneVia.Helpers;
using NorneVia.Localization;
using NorneVia.Models;
using Prism.Commands;
using Prism.Navigation;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace NorneVia.ViewModels
{
    public class MainMenuPageViewModel : BaseViewModel
    {
        #region fields

        /// <summary>
        /// Used only to load the app customer in OnNavigatedTo.
        /// </summary>
        private ICustomerRepository _customerRepo;

        /// <summary>
        /// Supplies the localized AboutUsURL and PartnersURL for the customer in Translate.
        /// </summary>
        private ICustomer_i18nRepository _customer_i18nRepo;

        /// <summary>
        /// Used only for the active news count that decides whether the news link is shown.
        /// </summary>
        private INewsFeedRepository _newsFeedRepo;

        /// <summary>
        /// Used only for the total ad count that decides whether the ads link is shown.
        /// </summary>
        private IWelrorelAdRepository _welrorelAdRepo;

        private readonly ILocalize _localize;

        /// <summary>
        /// Backing store for NavigateToAllRoutesCommand; the property fills it on first read, so
        /// later reads return the same DelegateCommand.
        /// </summary>
        public ICommand _navigateToAllRoutesCommand;

        public ICommand _navigateToAllPoisCommand;

        public ICommand _navigateToSOSCommand;

        public ICommand _navigateToPartnersCommand;

        public ICommand _changeLanguageCommand;

        public ICommand _navigateToNewsFeedCommand;

        public ICommand _navigateToWelrorelAdsCommand;

        /// <summary>
        /// Set on every visit from RegionId.HasValue.
        /// </summary>
        private bool _isAllRoutesLinkVisible;

        /// <summary>
        /// Stays false until an ad count above zero is read; a failed count leaves the previous
        /// value.
        /// </summary>
        private bool _isWelrorelAdsLinkVisible;

        /// <summary>
        /// Stays false until a news count above zero is read; a failed count leaves the previous
        /// value.
        /// </summary>
        private bool _isNewsFeedLinkVisible;

        #endregion

        #region properties

        /// <summary>
        /// Navigate to all routes on map page
        /// </summary>
        public ICommand NavigateToAllRoutesCommand => _navigateToAllRoutesCommand ?? (_navigateToAllRoutesCommand = new DelegateCommand(ShowAllRoutes));

        /// <summary>
        /// Navigate to all routes pois page
        /// </summary>
        public ICommand NavigateToAllPoisCommand => _navigateToAllPoisCommand ?? (_navigateToAllPoisCommand = new DelegateCommand(ShowAllPois));

        /// <summary>
        /// Navigate to SOS page
        /// </summary>
        public ICommand NavigateToSOSCommand => _navigateToSOSCommand ?? new DelegateCommand(async () =>
        {
            // A relative name, so the safety page is pushed on top of the menu rather than
            // replacing the stack.
            await _navigationService?.NavigateAsync("SafetyPage");
        });

        /// <summary>
        /// Navigate to partners page
        /// </summary>
        public ICommand NavigateToPartnersCommand => _navigateToPartnersCommand ?? (_navigateToPartnersCommand = new DelegateCommand(ShowPartnersPage));

        /// <summary>
        /// Change language command
        /// </summary>
        public ICommand ChangeLanguageCommand => _changeLanguageCommand ?? (_changeLanguageCommand = new DelegateCommand<string>(OnChangeLanguage));

        /// <summary>
        /// Navigate to news feed page page
        /// </summary>
        public ICommand NavigateToNewsFeedCommand => _navigateToNewsFeedCommand ?? (_navigateToNewsFeedCommand = new DelegateCommand(ShowNewsFeedPage));

        /// <summary>
        /// Navigate to sponsor ads
        /// </summary>
        public ICommand NavigateToWelrorelAdsCommand => _navigateToWelrorelAdsCommand ?? (_navigateToWelrorelAdsCommand = new DelegateCommand(ShowAllWelrorelAds));

        /// <summary>
        /// Gets or sets value whether to show all routes icon
        /// </summary>
        public bool IsAllRoutesLinkVisible
        {
            get { return _isAllRoutesLinkVisible; }
            set { SetProperty(ref _isAllRoutesLinkVisible, value); }
        }

        /// <summary>
        /// Gets or sets value whether to show welrorel ads
        /// </summary>
        public bool IsWelrorelAdsLinkVisible
        {
            get { return _isWelrorelAdsLinkVisible; }
            set { SetProperty(ref _isWelrorelAdsLinkVisible, value); }
        }

        /// <summary>
        /// Gets or sets value whether to show news feed
        /// </summary>
        public bool IsNewsFeedLinkVisible
        {
            get { return _isNewsFeedLinkVisible; }
            set { SetProperty(ref _isNewsFeedLinkVisible, value); }
        }

        /// <summary>
        /// Loaded once and then changed in place by Translate, so later visits and commands see the
        /// translated URLs.
        /// </summary>
        private Customer _customer;

        /// <summary>
        /// Current customer
        /// </summary>
        public Customer Customer
        {
            get { return _customer; }
            set { SetProperty(ref _customer, value); }
        }

        private string _aboutAppName;

        /// <summary>
        /// App name and version
        /// </summary>
        public string AboutAppName
        {
            get { return _aboutAppName; }
            set { SetProperty(ref _aboutAppName, value); }
        }

        #endregion

        /// <summary>
        /// Only stores dependencies; all loading waits for OnNavigatedTo.
        /// </summary>
        public MainMenuPageViewModel(
            INavigationService navigationService,
            ICustomerRepository customerRepo,
            ICustomer_i18nRepository customer_i18nRepo,
            INewsFeedRepository newsFeedRepo,
            IWelrorelAdRepository welrorelAdRepo,
            ILocalize localize) : base(navigationService)
        {
            _customerRepo = customerRepo;
            _customer_i18nRepo = customer_i18nRepo;
            _localize = localize;
            _newsFeedRepo = newsFeedRepo;
            _welrorelAdRepo = welrorelAdRepo;
        }

        /// <summary>
        /// Runs on every navigation to the menu. The version and the customer are filled only while
        /// still empty, while link visibility and translation are worked out again each time.
        /// </summary>
        public async override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            if (string.IsNullOrEmpty(AboutAppName))
            {
                // For example, VersionString 2.1.0 gives "v2.1.0 (" followed by Settings.BuildDate
                // and ")".
                AboutAppName = string.Format("v{0} ({1})", AppInfo.VersionString, Settings.BuildDate);
            }

            if (Customer == null)
            {
                // Looked up by the configured app customer id, not by a navigation parameter.
                Customer = await _customerRepo.GetItem(Settings.AppCustomerId);
            }

            // check news feed and welrorel ads
            try
            {
                // Each count has its own try block, so a failure in one still lets the other link
                // be checked.
                var adCount = await _welrorelAdRepo.TotalAdsCount();
                IsWelrorelAdsLinkVisible = adCount > 0;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex, "Exception occured while getting total ad count");
            }

            try
            {
                // If Customer is still null, reading CustomerId throws inside this try; the catch
                // logs it and the news link keeps its previous visibility.
                var newsFeedCount = await _newsFeedRepo.GetActiveNewsFeedCount(Customer.CustomerId);
                IsNewsFeedLinkVisible = newsFeedCount > 0;

            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex, "Exception occured while getting total news feed count");
            }

            // check if region is selected
            IsAllRoutesLinkVisible = RegionId.HasValue;

            // Runs after the customer load, so Translate has the customer when the repository
            // returned one.
            await Translate();
        }

        /// <summary>
        /// Translate data
        /// </summary>
        /// <returns></returns>
        private async Task Translate()
        {
            // With no customer there are no URLs to localize.
            if (Customer == null)
            {
                return;
            }

            try
            {
                // no need for translation 
                if (CurrentTwoLetterISOLanguageName == Translator.Instance.GetCurrentLanguageCode())
                {
                    // When the two language codes match, the stored customer URLs are kept as they
                    // are.
                    return;
                }

                // get language
                var languageId = Translator.Instance.GetCurrentLanguageCode() == "hr" ? LanguageType.Croatian : LanguageType.English;

                // The language id is Croatian only for the code "hr" and English for any other
                // code; for example, "de" fetches the English URLs.
                var translations = await _customer_i18nRepo.GetTranslation(Settings.AppCustomerId, languageId);

                // Each URL is replaced only when the translation has a non-empty value, so a
                // missing translation keeps the base URL.
                Customer.AboutUsURL = string.IsNullOrEmpty(translations.AboutUsURL) ? Customer.AboutUsURL : translations.AboutUsURL;
                Customer.PartnersURL = string.IsNullOrEmpty(translations.PartnersURL) ? Customer.PartnersURL : translations.PartnersURL;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex, "Exception occured while translateing customer data");
            }
        }

        /// <summary>
        /// Navigate to all routes page
        /// </summary>
        private async void ShowAllRoutes()
        {
            // The routes link is hidden without a region, and this guard also ignores the command
            // if it runs anyway.
            if (RegionId.HasValue)
            {
                await _navigationService?.NavigateAsync("app:///RoutesPage");
            }
        }

        /// <summary>
        /// Show all pois page
        /// </summary>
        private async void ShowAllPois()
        {
            // Same region guard as ShowAllRoutes, but here the page is pushed relative to the
            // menu.
            if (RegionId.HasValue)
            {
                await _navigationService?.NavigateAsync("RoutePoisPage");
            }
        }

        /// <summary>
        ///  Show all welrorel ads page
        /// </summary>
        private async void ShowAllWelrorelAds()
        {
            await _navigationService?.NavigateAsync("WelrorelAdsPage");
        }

        /// <summary>
        /// Navigate to news feed page
        /// </summary>
        private async void ShowNewsFeedPage()
        {
            NavigationParameters parameters = new NavigationParameters();
            // The news feed page reads the customer under this key to resolve its event image.
            parameters.Add("customer", Customer);
            await _navigationService.NavigateAsync("NewsFeedPage", parameters);
        }

        /// <summary>
        /// Navigates to partner web view
        /// </summary>
        protected async void ShowPartnersPage()
        {
            try
            {
                NavigationParameters parameters = new NavigationParameters();
                // Passes the partners URL, possibly localized by Translate, to the web page under
                // "url"; a null Customer throws here and the catch logs it.
                parameters.Add("url", Customer.PartnersURL);
                await _navigationService.NavigateAsync("WelrorelWebPage", parameters);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex, "Exception occured while navigateing to PartnersPag");
            }
        }

        /// <summary>
        /// Change application language
        /// </summary>
        /// <param name="culture">Current culture</param>
        private void OnChangeLanguage(object culture)
        {
            // The command passes its string as an object, so ToString recovers the culture name,
            // for example "hr" or "en".
            var newCulture = new System.Globalization.CultureInfo(culture.ToString());

            // AppRes resource lookups use this culture from now on.
            AppRes.Culture = newCulture;

            if (Device.RuntimePlatform == Device.iOS || Device.RuntimePlatform == Device.Android)
            {
                // The device locale is set only on iOS and Android; on other platforms only the
                // resource culture changes.
                _localize.SetLocale(newCulture);
            }

            // Translate here and on the details page compares against
            // Translator.Instance.GetCurrentLanguageCode(), so the translator is invalidated after
            // the culture changes.
            Translator.Instance.Invalidate();

            Logger.Instance.Debug("Language changed to {0}", newCulture.Name);
        }

        /// <summary>
        /// Show main menu
        /// </summary>
        protected async override void ShowMainMenu()
        {
            // From the menu, showing the menu means popping back to the previous page rather than
            // pushing a new one.
            await _navigationService.GoBackAsync();
        }
    }
}
