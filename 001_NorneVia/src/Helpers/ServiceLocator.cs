/*
 * Caches the app's customer, loaded from the customer repository. On every request it re-applies
 * the About-us and Partners links for the current language, falling back to the values first
 * loaded when a translated link is blank. The static Instance resolves the container's
 * IServiceLocator registration lazily.
 */
namespace NorneVia.Helpers {
	public class ServiceLocator: IServiceLocator {
		private NorneVia.Models.Customer _customer;
		/// <summary>
		/// The links as first loaded, kept so a later language switch can restore them after a
		/// translation replaced them.
		/// </summary>
		private string _aboutUsURL, _partnersURL;
		private Prism.Events.IEventAggregator _eventAggregator;
		private NorneVia.Data.Abstractions.RepositoryInterfaces.ICustomerRepository _customerRepo;
		private NorneVia.Data.Abstractions.RepositoryInterfaces.ICustomer_i18nRepository _customer_i18nRepo;
		private static ServiceLocator _serviceLocator;
		public static ServiceLocator Instance {
			get {
				if (_serviceLocator == null) {
					// Stays null, and is tried again on the next access, while App.Current or its
					// container is missing or the registration is not this class.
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
			// Loaded only once. If it throws, the error is logged, _customer stays null and the
			// next call tries again.
			if (_customer == null) {
				try {
					_customer = await _customerRepo.GetItem(Settings.AppCustomerId);
					_aboutUsURL = _customer?.AboutUsURL;
					_partnersURL = _customer?.PartnersURL;
				} catch (System.Exception ex) {
					Logger.Instance.Error("Exception occure while getting customer in service locator", ex);
				}
			}
			// Runs on every call, so a changed language is applied to the cached customer.
			await Translate();
			return _customer;
		}
		private async System.Threading.Tasks.Task Translate () {
			if (_customer == null) {
				return;
			}
			try {
				// Any language code other than "hr" maps to English.
				int langId = NorneVia.Localization.Translator.Instance.GetCurrentLanguageCode() == "hr" ? NorneVia.Localization.LanguageType.Croatian : NorneVia.Localization.LanguageType.English;
				// A null result throws at the property access below, which the catch logs, leaving
				// the links as they were.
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
