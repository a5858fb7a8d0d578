/*
 * Shows a route's points of interest under a row of six category filter icons. Tapping an icon
 * makes it the single active filter and passes its id, or null when it is cleared, to the view
 * model's filter command. Three dictionaries share the same id keys: one maps ids to the images on
 * the page, and the other two map ids to normal and selected icon files. The constructor sizes the
 * icon row from the screen width, and each appearance reapplies the view model's default filter.
 */
using System;
using System.Collections.Generic;
using NorneVia.ViewModels;
using FFImageLoading.Forms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NorneVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RoutePoisPage : ContentPage
    {
        #region Members

        /// <summary>
        /// Filled in the constructor after InitializeComponent has created the named images. Its
        /// keys must match both file-name dictionaries, or the lookups in the reset and selection
        /// code throw.
        /// </summary>
        private Dictionary<string, CachedImage> FilterImages;

        private Dictionary<string, string> FilterImagesNormal = new Dictionary<string, string>
        {
            { "1", "RESTORANI.png" },
            { "2", "SHOP_SERVCES.png" },
            { "3", "SIGHTS.png" },
            { "4", "HOTELI.png" },
            { "6", "AGROTURIZAM.png"},
            { "7", "BED_BIKE.png" }
        };

        private Dictionary<string, string> FilterImagesSelected = new Dictionary<string, string>
        {
            { "1", "RESTORANI_selected.png" },
            { "2", "SHOP_SERVCES_selected.png" },
            { "3", "SIGHTS_selected.png" },
            { "4", "HOTELI_selected.png" },
            { "6", "AGROTURIZAM_selected.png" },
            { "7", "BED_BIKE_selected.png" }
        };

        // Selected filter
        private string selectedFilterId;

        #endregion

        #region Constructors

        public RoutePoisPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            // Populate filter icons dictionary, needed to manipulate filter icons selection
            FilterImages = new Dictionary<string, CachedImage>
            {
                { "1", restorani },
                { "2", bikeshopAndServices },
                { "3", sights },
                { "4", hoteli },
                { "6", agroturizam},
                { "7", bedAndBike }
            };

            AdjustFilterIcons();
        }

        #endregion

        #region Overrides

        protected override void OnAppearing()
        {
            base.OnAppearing();
            App.AdjustPageForIOS(this);

            // Runs on every appearance, so coming back to the page drops the user's pick and
            // restores the default icon. It only changes the icons and does not run the filter
            // command.
            SetDefaultFilter();
        }

        protected override bool OnBackButtonPressed()
        {
            // Goes to the regions command only when both the navigation and modal stacks are
            // empty. Returning true marks the back press as handled.
            if (Navigation.NavigationStack.Count == 0 && Navigation.ModalStack.Count == 0)
            {
                var vm = (BindingContext as BaseViewModel);
                if (vm.NavigateToRegionsCommand != null)
                {
                    vm.NavigateToRegionsCommand.Execute(null);
                    return true;
                }
            }

            return base.OnBackButtonPressed();
        }

        #endregion

        #region Event handlers

        private void FilterPois_Tapped(object sender, EventArgs e)
        {
            var filter = sender as CachedImage;
            var filterId = (e as TappedEventArgs)?.Parameter?.ToString();

            // Reset all filters
            if (filterId != null && filter != null)
            {
                // Clearing every icon first keeps at most one selected. Tapping the active icon
                // again leaves all icons normal and sends null, so tapping "3" twice sends "3" and
                // then null.
                ResetAllImageFilters();

                // Set selected filter
                if (filterId != selectedFilterId)
                {
                    filter.Source = FilterImagesSelected[filterId];
                    selectedFilterId = filterId;
                }
                else
                {
                    selectedFilterId = null;
                }

                var vm = BindingContext as RoutePoisPageViewModel;
                vm?.FilterPoisCommand?.Execute(selectedFilterId);
            }
        }

        #endregion

        #region Private methods

        private void SetDefaultFilter()
        {
            var vm = BindingContext as RoutePoisPageViewModel;
            selectedFilterId = vm?.DefaultFilterId;
            ResetAllImageFilters();

            // Mark default filter icon as selected
            if (!string.IsNullOrWhiteSpace(selectedFilterId) && FilterImages.ContainsKey(selectedFilterId))
            {
                FilterImages[selectedFilterId].Source = FilterImagesSelected[selectedFilterId];
            }
        }

        private void AdjustFilterIcons()
        {
            try
            {
                var mainDisplayInfo = DeviceDisplay.MainDisplayInfo;
                // For example, 1080 px at density 3 gives 360 units. Subtracting margins of 10 and
                // 10 and five 4-unit gaps leaves 320, which divided by 6 is about 53.3, and
                // multiplied by 774/770 is about 53.6.
                var iconWidth = ((mainDisplayInfo.Width / mainDisplayInfo.Density) - poiFilers.Margin.Left -
                                 poiFilers.Margin.Right - 5 * poiFilers.ColumnSpacing) /
                                6 * 774 /
                                770;
                // Keeps the row at least 40 tall on narrow screens.
                poiFilers.HeightRequest = iconWidth < 40 ? 40 : iconWidth;
            }
            catch (Exception)
            {
                // Fixed height used when the display info or layout values cannot be read.
                poiFilers.HeightRequest = 50;
            }
        }

        private void ResetAllImageFilters()
        {
            foreach (var item in FilterImages)
            {
                item.Value.Source = FilterImagesNormal[item.Key];
            }
        }

        #endregion
    }
}
