using NorneVia.Helpers;
using NorneVia.Models;
using FFImageLoading.Forms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NorneVia.ViewControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RouteCardView : ContentView
    {
        public int EntityId { get; private set; }
        private double imageRatio;

        public RouteCardView(Route route)
        {
            // Named elements such as cardImage and routeCard exist only after this call.
            InitializeComponent();

            BindingContext = route;

            // Kept separately so callers can identify the card without reading BindingContext.
            EntityId = route.EntityId;

            // do not display difficulty and distance if fake route
            routeInfo.IsVisible = !route.IsFakeRoute;

            // do not display information about values if fake route
            routeInfoTopLine.IsVisible = !route.IsFakeRoute;

            cardImage.Success += cardImageSuccess;
            // The image is resized from here, once both a ratio and a width are known.
            cardImage.MeasureInvalidated += CardImage_MeasureInvalidated;

            // if news
            if (route.NewsFeed != null)
            {
                // The margin lets the card colour show as a frame around the image.
                cardImage.Margin = 2;
                routeCard.BackgroundColor = Color.FromHex("#1eb4aa");
            }
            // if welrorel ad
            else if (route.WelrorelAd != null)
            {
                cardImage.Margin = 2;
                routeCard.BackgroundColor = Color.FromHex("#e18728");
            }
            else
            {
                routeCard.BackgroundColor = Color.FromHex("#F0F9FD");
            }
        }

        /// <summary>
        /// Used to set correct ratio for downsampling. It's important to correctly adjust so that the image don't
        /// jump after list is scrolled down and then scrolled up
        /// </summary>
        private void CardImage_MeasureInvalidated(object sender, System.EventArgs e)
        {
            // Without a parent there is no width to fall back on.
            if(Parent == null)
            {
                return;

            }

            double cardImageWidth = Width;
            if(cardImageWidth <= 0)
            {
                // Width is not positive before this view has been laid out, so the parent's width
                // is used instead.
                cardImageWidth = (Parent as View).Width;
            }

            // imageRatio stays 0 until an image has loaded, so the height is 0 and no size is set
            // yet. For example, width 360 with ratio 0.75 gives height 270.
            double cardImageHeight = cardImageWidth * imageRatio;

            // Adjust size only if width and height are valid
            if (cardImageWidth > 0 && cardImageHeight > 0)
            {
                // Adjust only if values changed, otherwise this forces measurement invalidation and thus
                // causing loop
                if(cardImage.Width != cardImageWidth ||
                    cardImage.WidthRequest != cardImageWidth ||
                    cardImage.Height != cardImageHeight ||
                    cardImage.HeightRequest != cardImageHeight)
                {
                    cardImage.WidthRequest = cardImageWidth;
                    cardImage.HeightRequest = cardImageHeight;

                    // Downsample image to size of container
                    cardImage.DownsampleToViewSize = true;
                }
            }
        }

        /// <summary>
        /// Called when image has loaded. We calculate its original ratio so we can adjust width and height for
        /// correct downsampling (it avoids loss of quality). In addition, we adjust the height so there is
        /// no visual jump of data after CardImage_MeasureInvalidated is called again.
        /// </summary>
        private void cardImageSuccess(object sender, FFImageLoading.Forms.CachedImageEvents.SuccessEventArgs e)
        {
            try
            {
                // The ratio is height over width, so an 800×600 original gives 0.75. If this
                // throws, the previous ratio is kept.
                imageRatio = (double)e.ImageInformation.OriginalHeight / e.ImageInformation.OriginalWidth;
            }
            catch (System.Exception ex)
            {
                Logger.Instance.Warn(ex, "Exception occured while adjusting width and height of route card for downsampling.");
               
            }
        }

        private void OnTapped(object sender, System.EventArgs args)
        {
            // Handlers receive the Route set as BindingContext in the constructor.
            RouteSelected?.Invoke(BindingContext as Route);
        }

        public event RouteSelectedEventHandler RouteSelected;
    }
}
