/*
 * Supplies the state and behaviour that the page view models derive from: busy and title
 * properties for binding, lazily built navigation commands, and region and sync tracking that
 * travel with navigation. On arrival it marks the page as shown, copies the sync status and, when
 * an event aggregator was given, subscribes to the sync-complete event. On leaving it undoes those
 * steps and writes the current region id into the outgoing parameters, so the next page can read
 * it back in its own OnNavigatedTo. When a sync finishes, the overridable RefreshData runs on the
 * main thread.
 */
using NorneVia.APIService;
using NorneVia.Helpers;
using NorneVia.Models;
using NorneVia.Views;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Essentials;

namespace NorneVia.ViewModels
{
	public class BaseViewModel : BindableBase, INavigationAware
	{
		/// <summary>
		/// Region the page is scoped to. It is null on the regions page and is otherwise carried
		/// from page to page in the "regionId" navigation parameter.
		/// </summary>
		protected int? RegionId { get; set; }
		/// <summary>
		/// True from OnNavigatedTo until OnNavigatedFrom, so work awaited on arrival can tell that
		/// the page has been left in the meantime.
		/// </summary>
		protected bool IsNavigatedTo { get; private set; }
		protected string CurrentTwoLetterISOLanguageName { get; set; }

		protected INavigationService _navigationService { get; }
		protected IEventAggregator _eventAggregator { get; }
		public IEventAggregator EventAggregator
		{
			get { return _eventAggregator; }
		}

		/// <summary>
		/// Each command below is created the first time its property is read and then reused, so
		/// every binding gets the same instance.
		/// </summary>
		private ICommand _showMainMenuCommand;
		public ICommand ShowMainMenuCommand
		{
			get
			{
				if (_showMainMenuCommand == null)
				{
					_showMainMenuCommand = new DelegateCommand(ShowMainMenu);
				}
				return _showMainMenuCommand;
			}
		}

		private ICommand _navigateToRegionsCommand;
		public ICommand NavigateToRegionsCommand
		{
			get
			{
				if (_navigateToRegionsCommand == null)
				{
					_navigateToRegionsCommand = new DelegateCommand(async () =>
					{
						await ShowRootPage();
					});
				}
				return _navigateToRegionsCommand;
			}
		}

		private async Task ShowRootPage()
		{
			await _navigationService?.NavigateAsync("app:///RegionsPage");
		}

		private ICommand _navigateToLogMessagesCommand;
		public ICommand NavigateToLogMessagesCommand
		{
			get
			{
				if (_navigateToLogMessagesCommand == null)
				{
					_navigateToLogMessagesCommand = new DelegateCommand(async () =>
					{
						await _navigationService?.NavigateAsync("LogMessagesPage");
					});
				}
				return _navigateToLogMessagesCommand;
			}
		}

		private ICommand _navigateToAboutUsCommand;
		public ICommand NavigateToAboutUsCommand
		{
			get
			{
				if (_navigateToAboutUsCommand == null)
				{
					_navigateToAboutUsCommand = new DelegateCommand(ShowAboutUs);
				}
				return _navigateToAboutUsCommand;
			}
		}

		private ICommand _navigateToAboutWELRORELCommand;
		public ICommand NavigateToAboutWELRORELCommand
		{
			get
			{
				if (_navigateToAboutWELRORELCommand == null)
				{
					_navigateToAboutWELRORELCommand = new DelegateCommand(ShowAboutWELROREL);
				}
				return _navigateToAboutWELRORELCommand;
			}
		}

		private ICommand _backButtonCommand;
		public ICommand BackButtonCommand
		{
			get
			{
				if (_backButtonCommand == null)
				{
					_backButtonCommand = new DelegateCommand(GoBack);
				}
				return _backButtonCommand;
			}
		}

		private bool _isBackButtonVisible;
		public bool IsBackButtonVisible
		{
			get
			{
				// Computed on every read, not from the backing field: true only on iOS when the
				// current navigation path does not end in RegionsPage. For example, a path ending
				// in /RegionsPage/AboutPage gives true on iOS and false on Android.
				return Device.RuntimePlatform == Device.iOS && !_navigationService.GetNavigationUriPath().EndsWith("RegionsPage");
			}
			set
			{
				SetProperty(ref _isBackButtonVisible, value);
			}
		}

		private bool _isSyncInProgress;
		public bool IsSyncInProgress
		{
			get { return _isSyncInProgress; }
			set { SetProperty(ref _isSyncInProgress, value); }
		}

		private string _title;
		public string Title
		{
			get { return _title; }
			set { SetProperty(ref _title, value); }
		}

		private bool _isBusy;
		public bool IsBusy
		{
			get { return _isBusy; }
			set
			{
				// The callback runs only when the value really changes, so IsNotBusy is announced
				// together with IsBusy for bindings that use the negated form.
				SetProperty(ref _isBusy, value, () =>
				{
					RaisePropertyChanged(nameof(IsNotBusy));
				});
			}
		}

		public bool IsNotBusy => !IsBusy;

		public BaseViewModel(INavigationService navigationService)
		{
			_navigationService = navigationService;
		}

		public BaseViewModel(INavigationService navigationService, IEventAggregator eventAggregator)
			: this(navigationService)
		{
			_eventAggregator = eventAggregator;
		}

		protected virtual async void ShowMainMenu()
		{
			await _navigationService.NavigateAsync($"{nameof(MainMenuPage)}", null, useModalNavigation: true);
		}

		protected virtual async void ShowAboutUs()
		{
			// Needs a customer record with a non-blank AboutUsURL. If the customer is null or the
			// URL is null or whitespace, the command does nothing.
			var customer = await ServiceLocator.Instance.GetCustomer();
			if (string.IsNullOrWhiteSpace(customer?.AboutUsURL))
			{
				return;
			}

			var navParams = new NavigationParameters();
			navParams.Add("url", customer.AboutUsURL);
			// WelrorelWebPageViewModel reads this "url" parameter into its WebViewSource.
			await _navigationService?.NavigateAsync("WelrorelWebPage", navParams);
		}

		protected virtual async void ShowAboutWELROREL()
		{
			await _navigationService?.NavigateAsync("AboutPage");
		}

		public virtual void OnNavigatedFrom(INavigationParameters parameters)
		{
			IsNavigatedTo = false;
			IsSyncInProgress = false;

			if (_eventAggregator != null)
			{
				try
				{
					// Pairs with the Subscribe call in OnNavigatedTo. A failure is logged so that
					// it cannot stop the page from being left.
					_eventAggregator.GetEvent<SyncCompleteEvent>().Unsubscribe(SyncComplete);
				}
				catch (Exception ex)
				{
					Logger.Instance.Error(ex, "Failed to unsubscribe from SyncCompleteEvent");
				}
			}

			// A "regionId" that the caller already set is kept. Otherwise this page's RegionId,
			// which may be null, is passed on.
			if (!parameters.ContainsKey("regionId"))
			{
				parameters.Add("regionId", RegionId);
			}
		}

		public virtual void OnNavigatedTo(INavigationParameters parameters)
		{
			IsNavigatedTo = true;
			// Starts from the global sync state; SyncComplete keeps the value current while the
			// subscription is active.
			IsSyncInProgress = !SyncManager.IsSyncComplete;

			if (_eventAggregator != null)
			{
				_eventAggregator.GetEvent<SyncCompleteEvent>().Subscribe(SyncComplete);
			}

			// Arriving at RegionsPage clears the region. Any other page takes "regionId" when it
			// is present and keeps its previous value when it is absent. A value that is not an
			// int becomes null through the as cast.
			if (_navigationService?.GetNavigationUriPath().EndsWith("RegionsPage") == true)
			{
				RegionId = null;
			}
			else
			{
				if (parameters.ContainsKey("regionId"))
				{
					RegionId = parameters["regionId"] as int?;
				}
			}
		}

		public virtual void OnNavigatingTo(INavigationParameters parameters)
		{
		}

		/// <summary>
		/// The default does nothing. SyncComplete calls this after a sync, so overriding pages can
		/// reload their data.
		/// </summary>
		protected virtual Task RefreshData() => Task.FromResult(true);

		private async void GoBack()
		{
			// If going back fails, for example because nothing is left on the stack, the app
			// resets to the regions page instead.
			var navResult = await _navigationService?.GoBackAsync();
			if (!navResult.Success)
			{
				await ShowRootPage();
			}
		}

		/// <summary>
		/// Both branches switch to the main thread before they change a bound property.
		/// </summary>
		private void SyncComplete(bool isSyncComplete)
		{
			if (isSyncComplete)
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					IsSyncInProgress = false;
					RefreshData();
				});
			}
			else
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					IsSyncInProgress = true;
				});
			}
		}
	}
}
