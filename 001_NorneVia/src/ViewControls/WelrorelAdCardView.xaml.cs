/*
 * Shows one ad as a card whose image height follows the picture's aspect ratio at the card's
 * width. When the image loads, its height-to-width ratio is stored. Each later measure
 * invalidation turns the card width and that ratio into a size request for the image and enables
 * downsampling to that size. A tap raises WelrorelAdCardSelected with the bound ad.
 */
using NorneVia.Helpers;
using NorneVia.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FFImageLoading.Forms;
using System;

namespace NorneVia.ViewControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WelrorelAdCardView : ContentView
    {
        /// <summary>
        /// Original height divided by original width. It stays 0 until an image has loaded, which
        /// keeps cardHeight at 0 so no size is requested.
        /// </summary>
        private double imageRatio = 0;

        public event WelrorelAdSelectedEventHandler WelrorelAdCardSelected;

        public WelrorelAdCardView(WelrorelAd welrorelAd)
        {
            InitializeComponent();

            BindingContext = welrorelAd;

            cardImage.Success += cardImageSuccess;
            cardImage.MeasureInvalidated += CardImage_MeasureInvalidated;
        }

        private void CardImage_MeasureInvalidated(object sender, EventArgs e)
        {
            // Before the card is laid out its own Width is not positive, so the parent's width is
            // used instead; a card without a parent has no width yet.
            double cardWidth = Width;
            if (cardWidth <= 0) cardWidth = (Parent as View)?.Width ?? 0;
            var cardHeight = cardWidth * imageRatio;

            // For example, a width of 300 and a ratio of 1.5 request a 300 by 450 image. Values
            // are written only when they differ from the image's current size or requests.
            if (cardWidth > 0 && cardHeight > 0 
                && (cardImage.Width != cardWidth || cardImage.WidthRequest != cardWidth ||
                cardImage.Height != cardHeight || cardImage.HeightRequest != cardHeight))
            {
                cardImage.WidthRequest = cardWidth;
                cardImage.HeightRequest = cardHeight;
                cardImage.DownsampleToViewSize = true;
            }
        }
        
        private void cardImageSuccess(object sender, FFImageLoading.Forms.CachedImageEvents.SuccessEventArgs e)
        {
            try
            {
                // The ratio only takes effect at the next measure invalidation. A 400 wide, 600
                // high picture gives 1.5.
                imageRatio = (double)e.ImageInformation.OriginalHeight / e.ImageInformation.OriginalWidth;
            }
            catch (Exception ex)
            {
                // A failure such as missing image information leaves the previous ratio in place.
                Logger.Instance.Warn(ex, "Exception occured while adjusting width and height of welrorel ad card for downsampling.");
            }
        }
        
        private void cardImage_Tapped(object sender, EventArgs args)
        {
            // Handlers receive null if the binding context is not a WelrorelAd.
            WelrorelAdCardSelected?.Invoke(BindingContext as WelrorelAd);
        }
    }
}
