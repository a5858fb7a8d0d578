/*
 * Shows a point of interest as a card with two tap targets and a full-width picture sized to the
 * source's aspect ratio. The constructor binds the item and hooks two picture events: a successful
 * load records the height-to-width ratio, and each measure invalidation turns it into size
 * requests. Tapping the picture or the location image raises separate events, and each event
 * carries the bound item.
 */
using NorneVia.Helpers;
using NorneVia.Models;
using FFImageLoading.Args;
using FFImageLoading.Forms;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NorneVia.ViewControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PoiCardView : ContentView
    {
        public PoiCardView(Poi poi)
        {
            InitializeComponent();
            BindingContext = poi;
            cardImage.Success += cardImageSuccess;
            cardImage.MeasureInvalidated += CardImage_MeasureInvalidated;
        }

        /// <summary>
        /// Source height over source width; it stays 0 until a load succeeds, so no size is
        /// requested before then.
        /// </summary>
        private double imageRatio;
        public event PoiSelectedEventHandler PoiCardSelected;
        public event PoiSelectedEventHandler PoiLocationSelected;

        private void CardImage_MeasureInvalidated(object sender, EventArgs e)
        {
            // Before layout Width is 0 or less, so the parent's width stands in (none without a
            // parent); the picture always spans the card's full width.
            double newImageWidth = Width <= 0 ? (Parent as View)?.Width ?? 0 : Width;
            double newImageHeight = newImageWidth * imageRatio;

            // Unlike a width-only check, a mismatch in width or height triggers new requests; at
            // ratio 0.75, a width of 360 needs a height of 270.
            if (newImageWidth > 0 && newImageHeight > 0 && (cardImage.Width != newImageWidth
                || cardImage.WidthRequest != newImageWidth || cardImage.Height != newImageHeight || cardImage.HeightRequest != newImageHeight))
            {
                cardImage.WidthRequest = newImageWidth;
                cardImage.HeightRequest = newImageHeight;
                cardImage.DownsampleToViewSize = true;
            }
        }

        private void cardImageSuccess(object sender, CachedImageEvents.SuccessEventArgs e)
        {
            try
            {
                // If this throws, the warning is logged and the previous ratio stays in effect.
                imageRatio = (double)e.ImageInformation.OriginalHeight / e.ImageInformation.OriginalWidth;
            }
            catch (Exception exception)
            {
                Logger.Instance.Warn(exception, "Exception occured while adjusting width and height of poi card for downsampling.");
            }
        }

        private void cardImage_Tapped(object sender, EventArgs args)
        {
            // The argument is null when the binding context is not a Poi; the same holds for the
            // location event.
            PoiCardSelected?.Invoke(BindingContext as Poi);
        }

        private void locationImage_Tapped(object sender, EventArgs args)
        {
            PoiLocationSelected?.Invoke(BindingContext as Poi);
        }
    }
}
