/*
 * Page code-behind that hides the navigation bar, feeds the description WebView from the page's
 * binding context through a converter, and reapplies an app-level iOS adjustment whenever the page
 * appears.
 */
using NorneVia.ConvertersExtensions;
using NorneVia.ViewControls;
using Prism.Mvvm;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NorneVia.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PoiDetailsPage : ContentPage
	{
		public PoiDetailsPage ()
		{
			InitializeComponent ();

            NavigationPage.SetHasNavigationBar(this, false);

            // The "." path binds to the binding context object itself, so the converter receives
            // the whole context rather than one of its properties.
            poiDescription.SetBinding(WebView.SourceProperty, ".", converter: new HtmlWebViewSourceValueConverter());

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, not only the first, after the base handler.
            App.AdjustPageForIOS(this);
        }
    }
}
