/*
 * Shows one news item as a tappable card whose image keeps its source aspect ratio at the card's
 * full width. The constructor binds the item and hooks two image events: a successful load stores
 * the image's height-to-width ratio, and each measure invalidation turns that ratio into width and
 * height requests. A tap raises an event carrying the bound item.
 */
using NorneVia.Helpers;
using NorneVia.Models;
using System;
using FFImageLoading.Args;
using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NorneVia.ViewControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewsFeedCardView : ContentView
    {
        public NewsFeedCardView(NewsFeed newsFeed)
        {
            InitializeComponent();
            BindingContext = newsFeed;
            cardImage.Success += cardImageSuccess;
            cardImage.MeasureInvalidated += CardImage_MeasureInvalidated;
        }

        /// <summary>
        /// Source height divided by source width; it stays 0 until the first successful load, so
        /// the resize step asks for no size before then.
        /// </summary>
        private double imageRatio;
        public event NewsFeedSelectedEventHandler NewsFeedCardSelected;

        private void CardImage_MeasureInvalidated(object sender, EventArgs e)
        {
            // Before layout Width is 0 or less, so the parent's width stands in (none without a
            // parent); the image always spans the card's full width.
            double newImageWidth = Width <= 0 ? (Parent as View)?.Width ?? 0 : Width;
            // Example: a card 360 wide with a 400x300 source (ratio 0.75) gives a height of 270.
            double newImageHeight = newImageWidth * imageRatio;

            // Only a width mismatch leads to new requests; a changed height at the same width
            // leaves the requests as they are.
            if (newImageWidth > 0 && newImageHeight > 0 && (cardImage.Width != newImageWidth
                || cardImage.WidthRequest != newImageWidth))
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
                imageRatio = (double)e.ImageInformation.OriginalHeight / e.ImageInformation.OriginalWidth;
            }
            catch (Exception exception)
            {
                Logger.Instance.Warn(exception, "Exception occured while adjusting width and height of news card for downsampling.");
            }
        }

        private void OnTapped(object sender, EventArgs args)
        {
            // The argument is null when the binding context is not a NewsFeed.
            NewsFeedCardSelected?.Invoke(BindingContext as NewsFeed);
        }
    }
}
