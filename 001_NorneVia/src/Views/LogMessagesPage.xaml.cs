/*
 * Builds a Xamarin.Forms page from its XAML and hides its navigation bar.
 */
using Prism.Mvvm;
using System.Diagnostics;

using Xamarin.Forms;  


namespace NorneVia.Views
{
	public partial class LogMessagesPage : ContentPage
	{
		
		public LogMessagesPage()
		{
			try
			{
				InitializeComponent ();
				NavigationPage.SetHasNavigationBar(this, false);
			}
			catch (System.Exception ex)
			{
				// Errors are only logged, so a failed load still returns a page, and the bar stays
				// shown.
				Debug.WriteLine("InitializeComponent Page - "+this.GetType().Name+", " + ex.ToString());
			}
		}
	}
}
