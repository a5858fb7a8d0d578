/*
 * Sizes the region list so its rows fill the page height, showing a multi-row list when there are
 * several regions and a single full-height view otherwise. The view model is read from the
 * XAML-set BindingContext in the constructor. OnAppearing sizes once and then subscribes so that
 * later changes to Regions re-run the sizing, and OnDisappearing removes that handler. Tapping a
 * row hands the item to the view model's selection command.
 */
using NorneVia.Models;
using NorneVia.ViewModels;
using System.ComponentModel;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Region = NorneVia.Models.Region;
using Xamarin.Forms.Xaml;

namespace NorneVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegionsPage : ContentPage
    {
        private RegionsPageViewModel _regionsPageViewModel;
        /// <summary>
        /// Set only in the multi-region case, as a fraction of the row height.
        /// </summary>
        public static readonly BindableProperty MiniMapDimensionProperty =
            BindableProperty.Create(
                propertyName: "MiniMapDimension",
                returnType: typeof(double),
                declaringType: typeof(RegionsPage),
                defaultValue: null,
                defaultBindingMode: BindingMode.OneWay,
                propertyChanged: null);

        public double MiniMapDimension
        {
            get => (double)GetValue(MiniMapDimensionProperty);
            set => SetValue(MiniMapDimensionProperty, value);
        }

        public RegionsPage()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);
            _regionsPageViewModel = BindingContext as RegionsPageViewModel;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            App.AdjustPageForIOS(this);

            ResizeRegionListItems();
            _regionsPageViewModel.PropertyChanged += RegionsPageViewModel_PropertyChanged;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            _regionsPageViewModel.PropertyChanged -= RegionsPageViewModel_PropertyChanged;
        }

        private void RegionsPageViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(_regionsPageViewModel.Regions))
            {
                ResizeRegionListItems();
            }
        }

        private void ResizeRegionListItems()
        {
            // A null count (no view model or no Regions) skips sizing entirely, while zero falls
            // through to the single-region branch.
            var count = _regionsPageViewModel?.Regions?.Count();
            if (count == null)
            {
                return;
            }

            // Before layout the container height is not yet positive, so the screen's pixel height
            // divided by density gives device-independent units instead.
            var heightDP = mainContainer.Height > 0
                ? mainContainer.Height
                : DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Density;

            if (count > 1)
            {
                // One ninth of the height is held back and the rest is split into three rows, e.g.
                // 720 gives (720 - 80) / 3 = 213, and MiniMapDimension becomes 213 / 2.2, about
                // 96.8.
                var listItemDP = (int)((heightDP - heightDP / 9) / 3);

                listRegions.IsVisible = true;
                listRegions.RowHeight = listItemDP;
                singleRegionContainer.IsVisible = false;
                singleRegionBackImage.IsVisible = false;

                MiniMapDimension = listItemDP / 2.2;
            }
            else
            {
                listRegions.IsVisible = false;
                singleRegionContainer.IsVisible = true;
                singleRegionBackImage.IsVisible = true;
                singleRegionContainer.RowHeight = (int)heightDP;
            }
        }

        private void OnItemTapped(object sender, ItemTappedEventArgs args)
        {
            (BindingContext as RegionsPageViewModel)?.RegionSelectedCommand?.Execute((Region)args.Item);

            if (sender is ListView lv)
            {
                // Clearing the selection keeps the tapped row from staying highlighted.
                lv.SelectedItem = null;
            }
        }
    }
}
