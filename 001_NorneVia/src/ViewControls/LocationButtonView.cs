/*
 * Re-raises the tap handled by OnTapped as the Clicked event, passing the original sender and
 * arguments through, so pages subscribe to Clicked.
 */
using System;
using NorneVia.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NorneVia.ViewControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LocationButtonView : ContentView
    {
        public event EventHandler Clicked;
        public LocationButtonView()
        {
            InitializeComponent();   
        }

        private void OnTapped(object sender, EventArgs args)
        {
            Clicked?.Invoke(sender, args);
        }
    }
}
