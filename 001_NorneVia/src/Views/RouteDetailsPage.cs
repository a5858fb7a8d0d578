/*
 * Code-behind for a route details page that hides the navigation bar and, while the page is shown,
 * listens to its view model so that each Route change resizes three surface bars (macadam,
 * asphalt, single track) in proportion to the route's percentages, with square spike markers shown
 * only for nonzero shares. It also rescales numeric chart axis labels by dividing by 1000.
 */
using System;
using Syncfusion.SfChart.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CarouselView.FormsPlugin.Abstractions;
using NorneVia.Models;
using NorneVia.ViewModels;
using NorneVia.ViewControls;

namespace NorneVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RouteDetailsPage : ContentPage
    {
        /// <summary>
        /// The view model currently subscribed to, kept so the handler can be detached on
        /// disappearing or rebinding.
        /// </summary>
        RouteDetailsPageViewModel _routeDetailsPageViewModel;
        public RouteDetailsPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            App.AdjustPageForIOS(this);
            // Detaching first keeps repeated appearances from attaching the handler more than
            // once.
            if (_routeDetailsPageViewModel != null)
            {
                _routeDetailsPageViewModel.PropertyChanged -= RouteDetailsPageViewModel_PropertyChanged;
            }
            _routeDetailsPageViewModel = BindingContext as RouteDetailsPageViewModel;
            _routeDetailsPageViewModel.PropertyChanged += RouteDetailsPageViewModel_PropertyChanged;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if (_routeDetailsPageViewModel != null)
            {
                _routeDetailsPageViewModel.PropertyChanged -= RouteDetailsPageViewModel_PropertyChanged;
            }
        }

        private void RouteDetailsPageViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only a Route change triggers resizing.
            if (e.PropertyName == "Route")
            {
                AnimateRouteStats();
            }
        }

        private void AnimateRouteStats()
        {
            try
            {
                Route route = _routeDetailsPageViewModel?.Route;
                if (route == null)
                {
                    return;
                }
                // Each spike is made square, with its side equal to its bar's current rendered
                // height.
                spikeMacadam.WidthRequest = spikeMacadam.HeightRequest = macadam.Height;
                spikeAsfalt.WidthRequest = spikeAsfalt.HeightRequest = asfalt.Height;
                spikeSingleTrack.WidthRequest = spikeSingleTrack.HeightRequest = singleTrack.Height;

                spikeMacadam.IsVisible = route.Macadam > 0;
                spikeAsfalt.IsVisible = route.Asfalt > 0;
                spikeSingleTrack.IsVisible = route.SingleTrack > 0;

                // Bar space is the dummy width minus the spike side and a 5-unit gap; with width
                // 305 and height 20 this gives 280, so Macadam 50 yields a 140-wide bar.
                double maxWidth = dummy.Width - macadam.Height - 5;
                // A null percentage is treated as 0, giving a zero-width bar.
                macadam.WidthRequest = (route.Macadam ?? 0) / 100d * maxWidth;
                asfalt.WidthRequest = (route.Asfalt ?? 0) / 100d * maxWidth;
                singleTrack.WidthRequest = (route.SingleTrack ?? 0) / 100d * maxWidth;
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, leaving the bars at their previous sizes.
                Helpers.Logger.Instance.Error(ex, "Exception occured while animateing route stats");
            }
        }

        private void NumericalAxis_LabelCreated(object sender, ChartAxisLabelEventArgs e)
        {
            if (double.TryParse(e.LabelContent, out double val))
            {
                // The cast truncates, so a label of 2500 becomes "2".
                e.LabelContent = ((int)(val / 1000)).ToString();
            }
        }
    }
}
