using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NorneVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RouteDetailsPage : ContentPage
    {
        /// <summary>
        /// InitializeComponent builds the XAML layout; Prism autowires the view model.
        /// </summary>
        public RouteDetailsPage() => InitializeComponent();
    }
}
