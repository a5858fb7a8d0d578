/*
 * Holds the address or markup for a web view page, taken from the "url" or "html" navigation
 * parameter. It turns the menu and about commands inherited from the base class into a plain step
 * back.
 */
using System;
using Prism.Navigation;

namespace NorneVia.ViewModels
{
	public class WelrorelWebPageViewModel : BaseViewModel
	{
		private string _webViewSource;
		public string WebViewSource
		{
			get { return _webViewSource; }
			set { SetProperty(ref _webViewSource, value); }
		}

		public WelrorelWebPageViewModel(INavigationService navigationService)
			: base(navigationService)
		{
		}

		public override void OnNavigatedTo(INavigationParameters parameters)
		{
			base.OnNavigatedTo(parameters);

			try
			{
				if (parameters.ContainsKey("url"))
				{
					WebViewSource = parameters["url"] as string;
				}

				// Read after "url", so when both parameters are passed the HTML wins.
				if (parameters.ContainsKey("html"))
				{
					WebViewSource = parameters["html"] as string;
				}
			}
			catch (Exception ex)
			{
				Helpers.Logger.Instance.Error(ex, "Exception occured while getting PageUrl");
			}
		}

		protected override async void ShowMainMenu()
		{
			await _navigationService.GoBackAsync();
		}

		protected override async void ShowAboutUs()
		{
			await _navigationService.GoBackAsync();
		}

		protected override async void ShowAboutWELROREL()
		{
			await _navigationService.GoBackAsync();
		}
	}
}
