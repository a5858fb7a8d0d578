/*
 * Code-behind for the news feed details page: it hides the navigation bar and applies the iOS page
 * adjustment.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NorneVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewsFeedDetailsPage : ContentPage
    {
        public NewsFeedDetailsPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, after the base handler.
            App.AdjustPageForIOS(this);
        }
    }
}
