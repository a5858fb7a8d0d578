/*
 * Shows routes on a map control (`map`) and adds a location button, with five bindable properties
 * whose change callbacks pass values straight to that map. Route, Routes and RouteSelected reach
 * the map only while this view is visible. Every MeasureInvalidated event copies the current
 * values again, so values set while the view was hidden arrive after a layout pass. A single Route
 * takes precedence over Routes and is wrapped in a one-item collection, because the map only
 * accepts a collection. The location button asks a RoutesPageViewModel binding context for the
 * last position and pans the map to it.
 */
using NorneVia.ViewControls.Tordenia.CustomMap;
using NorneVia.Models;
using NorneVia.ViewModels;
using Prism.Commands;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NorneVia.ViewControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RoutesMapView : ContentView
    {

        /// <summary>
        /// Command the inner map runs when a route is tapped; it defaults to null, so taps do
        /// nothing until it is bound.
        /// </summary>
        public static readonly BindableProperty RouteSelectedProperty = BindableProperty.Create("RouteSelected", typeof(DelegateCommand<Models.Route>), typeof(RoutesMapView), null,
          BindingMode.TwoWay,
          null, new BindableProperty.BindingPropertyChangedDelegate(RouteSelectedPropertyChanged));

        public DelegateCommand<Models.Route> RouteSelected
        {
            get { return (DelegateCommand<Models.Route>)GetValue(RouteSelectedProperty); }
            set { SetValue(RouteSelectedProperty, value); }
        }

        static void RouteSelectedPropertyChanged(BindableObject bindable, object oldValue, object newValue) 
        {
            var view = (RoutesMapView)bindable;
            // While hidden, the command is not forwarded; RoutesMapView_MeasureInvalidated hands
            // it over once the view is visible again.
            if (view.IsVisible)
                view.map.RouteClicked = newValue as DelegateCommand<Models.Route>;
        }

        public static readonly BindableProperty RouteProperty = BindableProperty.Create("Route", typeof(Models.Route), typeof(RoutesMapView), null,
         BindingMode.TwoWay,
         null, new BindableProperty.BindingPropertyChangedDelegate(RoutePropertyChanged));

        public Models.Route Route
        {
            get { return (Models.Route)GetValue(RouteProperty); }
            set { SetValue(RouteProperty, value); }
        }

        /// <summary>
        /// A null route is ignored here and leaves the map's routes as they are; only the measure
        /// handler falls back to Routes when Route is null.
        /// </summary>
        static void RoutePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var v = bindable as RoutesMapView;
            if (v == null)
                return;
            
            var val = newValue as Route;
            if (val != null && v.IsVisible)
                v.map.Routes = new Helpers.ObservableRangeCollection<Route>() { val };
        }


        public static readonly BindableProperty RoutesProperty = BindableProperty.Create("Routes", typeof(Helpers.ObservableRangeCollection<Models.Route>), typeof(RoutesMapView), null,
         BindingMode.TwoWay,
         null, new BindableProperty.BindingPropertyChangedDelegate(RoutesPropertyChanged));

        public Helpers.ObservableRangeCollection<Models.Route> Routes
        {
            get { return (Helpers.ObservableRangeCollection<Models.Route>)GetValue(RoutesProperty); }
            set { SetValue(RoutesProperty, value); }
        }

        /// <summary>
        /// Unlike Route, null is passed on as well, so clearing the binding also clears the map's
        /// routes while visible.
        /// </summary>
        static void RoutesPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var v = bindable as RoutesMapView;
            if (v == null)
                return;

            if (v.IsVisible)
                v.map.Routes = newValue as Helpers.ObservableRangeCollection<Models.Route>;
        }


        /// <summary>
        /// Default 0.9; unlike the route properties, this one reaches the map even when the view is
        /// hidden, and it recentres the map at once.
        /// </summary>
        public static readonly BindableProperty ZoomLevelProperty = BindableProperty.Create("ZoomLevel", typeof(double), typeof(RoutesMapView), 0.9,
          BindingMode.TwoWay,
          null, new BindableProperty.BindingPropertyChangedDelegate(ZoomLevelPropertyChanged));

        public double ZoomLevel
        {
            get { return (double)GetValue(ZoomLevelProperty); }
            set { SetValue(ZoomLevelProperty, value); }
        }

        static void ZoomLevelPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var v = bindable as RoutesMapView;
            if (v == null)
                return;

            // The new value arrives as a boxed double, so the `as double?` conversion yields that
            // value rather than null.
            v.map.ZoomLevel = newValue as double?;
            v.map.CenterMap();
        }

        public static readonly BindableProperty ShowUserLocationProperty = BindableProperty.Create("ShowUserLocation", typeof(bool), typeof(RoutesMapView), false,
          BindingMode.TwoWay,
          null, new BindableProperty.BindingPropertyChangedDelegate(ShowUserLocationPropertyChanged));

        public bool ShowUserLocation
        {
            get { return (bool)GetValue(ShowUserLocationProperty); }
            set { SetValue(ShowUserLocationProperty, value); }
        }

        /// <summary>
        /// The button is shown only on platforms other than Android, and only when the value is
        /// true; a failing cast is caught and leaves the button as it was.
        /// </summary>
        static void ShowUserLocationPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var v = bindable as RoutesMapView;
            if (v == null)
                return;

            try
            {
                bool val = (bool)newValue;

                if (v.IsVisible)
                    v.myLocationButton.IsVisible = (Device.RuntimePlatform != "Android" && val);
            }
            catch (Exception) { }
        }

        public RoutesMapView()
        {
            InitializeComponent();
            MeasureInvalidated += RoutesMapView_MeasureInvalidated;

            // ShowUserLocation still holds its default of false here, so the button starts hidden
            // until the property is set.
            myLocationButton.IsVisible = (Device.RuntimePlatform != "Android" && ShowUserLocation);
        }

        /// <summary>
        /// Does nothing when the binding context is not a RoutesPageViewModel or no last position
        /// is known; otherwise it centres on that position with a 0.2-mile radius.
        /// </summary>
        async void LocationBtnClicked(object sender, EventArgs e)
        {
            var vm = BindingContext as RoutesPageViewModel;
            if (vm == null)
                return;

            GeographicLocation coord = await vm?.GetLastPosition();
            if (coord == null)
                return;

            map.MoveToRegion(Xamarin.Forms.Maps.MapSpan.FromCenterAndRadius(
                new Xamarin.Forms.Maps.Position(coord.Latitude, coord.Longitude), Xamarin.Forms.Maps.Distance.FromMiles(0.2)));
        }

        /// <summary>
        /// Re-syncs the map after layout changes. Route wins over Routes, and hiding the view
        /// clears the tap command.
        /// </summary>
        private void RoutesMapView_MeasureInvalidated(object sender, EventArgs e)
        {
            //populating map
            if (IsVisible)
            {
                map.RouteClicked = RouteSelected;
                if (Route != null)
                {
                    map.Routes = new Helpers.ObservableRangeCollection<Route>() { Route };
                }
                else
                {
                    map.Routes = Routes;
                }
            }
            else
            {
                // Removing the command means taps on a hidden map run nothing.
                map.RouteClicked = null;
            }         
        }

        internal void CenterMap() => map.CenterMap();
    }
}
