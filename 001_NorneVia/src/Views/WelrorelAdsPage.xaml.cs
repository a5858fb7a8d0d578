using NorneVia.Services;
using NorneVia.ViewControls;

using Plugin.Connectivity;

using Prism.Mvvm;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NorneVia.Views
{
    /// <summary>
    /// This page shows list of WELROREL Ads.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WelrorelAdsPage : ContentPage
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public WelrorelAdsPage()
        {
            InitializeComponent();
            // The page draws its own menu bar, so the navigation bar is hidden to avoid showing
            // two bars.
            NavigationPage.SetHasNavigationBar(this, false);
        }

        /// <summary>
        /// Will be launched once page has appeared.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            App.AdjustPageForIOS(this);
        }

        /// <summary>
        /// Method is called before backbutton is pressed or if gesture for "take a step backward" is initiated.
        /// </summary>
        /// <returns>
        /// True if the back navigation was handled by the page.
        /// </returns>
        protected override bool OnBackButtonPressed()
        {
            // Only when this page is the root with nothing pushed or modal does back leave the
            // regions list; otherwise default back handling applies.
            if (this.Navigation.NavigationStack.Count == 0 && this.Navigation.ModalStack.Count == 0)
            {
                var vm = this.BindingContext as ViewModels.BaseViewModel;
                // Assumes the binding context is a BaseViewModel; any other type leaves vm null
                // here.
                if (vm.NavigateToRegionsCommand != null)
                {
                    vm.NavigateToRegionsCommand.Execute(null);
                    // Returning true stops the platform from closing the app or popping the page
                    // itself.
                    return true;
                }
            }
            return base.OnBackButtonPressed();
        }
    }
}
