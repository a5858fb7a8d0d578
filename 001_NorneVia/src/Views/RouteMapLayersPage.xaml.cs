/*
 * Code-behind for a page that hides its navigation bar, runs the app's iOS adjustment each time it
 * appears, and passes a picked map layer type to the bound view model's command.
 */
using NorneVia.Models;
using NorneVia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NorneVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RouteMapLayersPage : ContentPage
    {
        public RouteMapLayersPage()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            App.AdjustPageForIOS(this);
        }

        void mapLayouts_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var item = e.SelectedItem as MapLayerType;
            // Deselection or a non-MapLayerType item gives null here and is ignored. The
            // null-conditionals skip the call if the binding context or its command is missing.
            if (item != null)
            {
                (BindingContext as RouteMapLayersPageViewModel)?.MapLayerSelectedCommand?.Execute(item);
            }
        }
    }
}
