/*
 * Code-behind for a page that switches between a card view and a map view and decides what a back
 * press does. A back press first returns from the map to the card view; with both navigation
 * stacks empty it runs the view model's regions command; otherwise the default handling applies.
 */
using NorneVia.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NorneVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RoutesPage
    {
        public RoutesPage()
        {
            InitializeComponent();
            // The navigation bar is hidden, so the page's own back button drives BackButtonTapped.
            NavigationPage.SetHasNavigationBar(this, false);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            App.AdjustPageForIOS(this);
        }

        private void BackButtonTapped(object sender, EventArgs args)
        {
            OnBackButtonPressed();
        }

        protected override bool OnBackButtonPressed()
        {
            if (mapViewContainer.IsVisible)
            {
                // Leaving the map view consumes the back press by returning true.
                OnCardViewTapped(null, null);
                return true;
            }

            if (Navigation.NavigationStack.Count == 0 && Navigation.ModalStack.Count == 0)
            {
                var viewModel = BindingContext as BaseViewModel;
                if (viewModel.NavigateToRegionsCommand != null)
                {
                    viewModel.NavigateToRegionsCommand.Execute(null);
                    return true;
                }
            }

            return base.OnBackButtonPressed();
        }

        private void OnCardViewTapped(object sender, EventArgs args)
        {
            // The card view gets a 20-unit top inset on iOS only; the map view resets padding to
            // zero.
            Padding = Device.RuntimePlatform == "iOS" ? new Thickness(0, 20, 0, 0) : new Thickness(0);
            mapViewContainer.IsVisible = false;
            cardViewContainer.IsVisible = true;
        }

        private void OnMapViewTapped(object sender, EventArgs args)
        {
            Padding = new Thickness(0);
            // The map view shows the back button only on iOS.
            backBtn.IsVisible = Device.RuntimePlatform == "iOS";
            mapViewContainer.IsVisible = true;
            cardViewContainer.IsVisible = false;
        }
    }
}
