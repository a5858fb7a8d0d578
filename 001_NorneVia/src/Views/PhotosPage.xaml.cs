/*
 * Shows a photos page with its navigation bar hidden and applies the app's iOS adjustment each
 * time it appears.
 */
using Xamarin.Forms;

namespace NorneVia.Views
{
    public partial class PhotosPage : ContentPage
    {
        public PhotosPage()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            App.AdjustPageForIOS(this);
        }
    }
}
