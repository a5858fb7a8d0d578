using NorneVia.ViewControls;
using Prism.Mvvm;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using NorneVia.Services;
using Plugin.Geolocator;
using NorneVia.ViewModels;
using NorneVia.Helpers;

namespace NorneVia.Views
{
	/// <summary>
	/// Shows webpage using webview
	/// </summary>
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class WelrorelWebPage : ContentPage
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public WelrorelWebPage ()
		{
			InitializeComponent ();
            NavigationPage.SetHasNavigationBar(this, false);
        }

        /// <summary>
        /// Will be launched once page has appeared.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            App.AdjustPageForIOS(this);
            // Subscribed on every appearing and removed on disappearing, so the handler is
            // attached once per visible period and not stacked.
            webPage.Navigated += WebPage_Navigated;
        }

        /// <summary>
        /// Event is raised on web page navigation
        /// </summary>
        /// <param name="sender">
        /// Sender object.
        /// </param>
        /// <param name="e">
        /// EvenArgs for WebView.Navigated event.
        /// </param>
        private void WebPage_Navigated(object sender, WebNavigatedEventArgs e)
        {
            // Only failed loads are logged; successful navigations are ignored.
            if (e != null && e.Result != WebNavigationResult.Success)
            {
                try
                {
                    Logger.Instance.Error("Failed to navigate to {0}. Reason: {1}", e.Url, e.Result);
                }
                catch
                {
                    // Just ignore log failure.
                }
            }
        }

        /// <summary>
        /// Will be launched once page is disappearing.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Unsubscribing keeps a hidden page from logging and avoids duplicate handlers when it
            // appears again.
            webPage.Navigated -= WebPage_Navigated;
        }
    }
}
