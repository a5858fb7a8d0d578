/*
 * Code-behind for a route map page. It hides the navigation bar and shows a my-location button
 * except on Android. It recenters the map on the view model's position, shortens chart axis
 * labels, and animates a height chart open or closed. Each toggle grows or shrinks the container
 * by the chart's HeightRequest while fading the chart and turning an arrow, and a busy flag stops
 * taps from overlapping.
 */
using NorneVia.Helpers;
using NorneVia.ViewModels;
using Syncfusion.SfChart.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using System.Threading.Tasks;

namespace NorneVia.Views
{
	public partial class RouteMapPage : ContentPage
	{
		/// <summary>
		/// Set during a toggle animation so that taps arriving before it finishes are ignored.
		/// </summary>
		private bool isBusy;

		public RouteMapPage()
		{
			InitializeComponent();

			NavigationPage.SetHasNavigationBar(this, false);
			myLocationButton.IsVisible = Device.RuntimePlatform != Device.Android;
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			// Each appearance starts collapsed, matching the unrotated arrow; a chart left open is
			// put back as the hide does, so the next show raises the container only once.
			if (chart.IsVisible)
			{
				chartContainer.Layout(new Rectangle(chartContainer.X, chartContainer.Y + chart.HeightRequest, chartContainer.Width, chartContainer.Height - chart.HeightRequest));
				imgToggleHeightChart.Rotation = 0;
			}
			chart.IsVisible = false;
		}

		private void BackButtonTapped(object sender, System.EventArgs args)
		{
			// Runs the page's own back handling first, then the bound view model's
			// BackButtonCommand if one is set.
			OnBackButtonPressed();

			var viewModel = BindingContext as BaseViewModel;
			if (viewModel.BackButtonCommand != null)
			{
				viewModel.BackButtonCommand.Execute(null);
			}
		}

		private void LocationBtnClicked(object sender, System.EventArgs e)
		{
			RouteMapPageViewModel viewModel = BindingContext as RouteMapPageViewModel;

			Logger.Instance.Debug($"Route map page OnLocationButtonClicked..");

			if (viewModel != null && viewModel.CurrentPosition != null)
			{
				// Centers on the current position with a 0.2-mile radius.
				map.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(viewModel.CurrentPosition.Latitude, viewModel.CurrentPosition.Longitude), Distance.FromMiles(0.2)));
			}
		}

		private void NumericalAxis_LabelCreated(object sender, ChartAxisLabelEventArgs e)
		{
			if (double.TryParse(e.LabelContent, out var result))
			{
				// Divides by 1000 and truncates, so "2500" becomes "2"; labels that don't parse
				// are left unchanged.
				e.LabelContent = ((int)(result / 1000)).ToString();
			}
		}

		private async void ToggleHeightChart_Tapped(object sender, System.EventArgs e)
		{
			if (isBusy)
			{
				return;
			}

			isBusy = true;

			if (chart.IsVisible)
			{
				// Resumes after whichever comes first, 500 ms or all three animations, so a
				// stalled animation can't hold the busy flag.
				await Task.WhenAny(Task.Delay(500), Task.WhenAll(
					chartContainer.LayoutTo(new Rectangle(chartContainer.X, chartContainer.Y + chart.HeightRequest, chartContainer.Width, chartContainer.Height - chart.HeightRequest), 400, Easing.SinIn),
					chart.FadeTo(0, 500, Easing.Linear),
					imgToggleHeightChart.RelRotateTo(180, 400, Easing.SinIn)));

				chart.IsVisible = false;
				// Clears the 180-degree relative turn so that the next toggle starts from the
				// unrotated arrow.
				imgToggleHeightChart.Rotation = 0;
			}
			else
			{
				// Made visible before animating so the fade-in and container growth can be seen.
				chart.IsVisible = true;

				await Task.WhenAny(Task.Delay(500), Task.WhenAll(
					chartContainer.LayoutTo(new Rectangle(chartContainer.X, chartContainer.Y - chart.HeightRequest, chartContainer.Width, chartContainer.Height + chart.HeightRequest), 400, Easing.SinIn),
					chart.FadeTo(0.8, 500, Easing.Linear),
					imgToggleHeightChart.RelRotateTo(180, 400, Easing.SinIn)));

				(BindingContext as RouteMapPageViewModel)?.ToggleHeightChartCommand?.Execute(null);
			}

			isBusy = false;
		}
	}
}
