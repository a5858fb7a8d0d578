/*
 * Shows the app version and a contact email on the about page, and opens the website or a new mail
 * message through the device when either bound command runs. The version text and the email are
 * filled in on each arrival at the page. The email command builds its mailto address from whatever
 * AboutEmail holds at that moment. An exception from opening either address is logged and not
 * rethrown.
 */
using System;
using System.Windows.Input;
using NorneVia.Helpers;
using Prism.Commands;
using Prism.Navigation;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace NorneVia.ViewModels
{
	public class AboutPageViewModel : BaseViewModel
	{
		private string _aboutAppName;
		public string AboutAppName
		{
			get { return _aboutAppName; }
			set { SetProperty(ref _aboutAppName, value); }
		}

		private string _aboutEmail;
		public string AboutEmail
		{
			get { return _aboutEmail; }
			set { SetProperty(ref _aboutEmail, value); }
		}

		public ICommand AboutLinkCommand { get; private set; }
		public ICommand AboutEmailCommand { get; private set; }

		public AboutPageViewModel(INavigationService navigationService)
			: base(navigationService)
		{
			AboutLinkCommand = new DelegateCommand(OnAboutLinkExecute);
			AboutEmailCommand = new DelegateCommand(OnAboutEmailExecute);
		}

		public override void OnNavigatedTo(INavigationParameters parameters)
		{
			base.OnNavigatedTo(parameters);
			// Prefixes the platform version string with "v", so a version string of 2.3.1 is shown
			// as v2.3.1.
			AboutAppName = "v" + AppInfo.VersionString;
			AboutEmail = "info@cycling-app.example";
		}

		private void OnAboutLinkExecute()
		{
			try
			{
				Device.OpenUri(new Uri("http://www.cycling-app.example"));
			}
			catch (Exception ex)
			{
				Logger.Instance.Error(ex, "Exception occured while trying to open welrorel link");
			}
		}

		private void OnAboutEmailExecute()
		{
			try
			{
				// AboutEmail stays null until OnNavigatedTo has run, and concatenating null leaves
				// only the "mailto:" scheme.
				Device.OpenUri(new Uri("mailto:" + AboutEmail));
			}
			catch (Exception ex)
			{
				Logger.Instance.Error(ex, "Exception occured while trying to open welrorel link");
			}
		}
	}
}
