using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Prism.Mvvm;
using NorneVia.Localization;
using NorneVia.ViewControls;

namespace NorneVia.Views
{
	public partial class AboutPage : ContentPage
	{
		/// <summary>
		/// Hides the navigation bar; the MenuBarView in the XAML sits at the top of the page.
		/// </summary>
		public AboutPage()
		{
			InitializeComponent();
			NavigationPage.SetHasNavigationBar(this, false);
			
			// On Device Rotate
			SizeChanged += AboutPage_SizeChanged;
		}

		#region OnAppearing
		protected override void OnAppearing()
		{
			base.OnAppearing();
			//	On iOS, all of our content is offset to accommodate for the status bar. On Android, this is dealt with natively.
			App.AdjustPageForIOS(this);

			// Attached again after a return, once only.
			SizeChanged -= AboutPage_SizeChanged;
			SizeChanged += AboutPage_SizeChanged;
		}
		#endregion

		#region On Device Rotate
		private void AboutPage_SizeChanged(object sender, EventArgs e)
		{
			// Set Logo widthRequest to 1/2.8 of the actual width
			logo.WidthRequest = this.Width / 2.8;
			// Height follows width so the logo box stays square, e.g. a 364-unit-wide page gives a
			// 130 by 130 logo, the XAML default.
			logo.HeightRequest = logo.WidthRequest;
		}
		#endregion

		#region OnDisappearing
		/// <summary>
		/// The handler is detached while the page is hidden and attached again when it appears.
		/// </summary>
		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			
			//	Unregister!
			SizeChanged -= AboutPage_SizeChanged;
		}
		#endregion
	}
}
