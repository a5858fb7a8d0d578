/*
 * Drives the photo gallery. On navigation it turns the image ids passed under "images" into URLs
 * and wraps each URL in an FFImageLoading CachedImage view. When the page is left, it removes each
 * shown image URL from FFImageLoading's memory cache and drops the collection.
 */
using NorneVia.Data.Abstractions.RepositoryInterfaces;
using NorneVia.Helpers;
using FFImageLoading;
using FFImageLoading.Forms;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace NorneVia.ViewModels
{
    public class PhotosPageViewModel : BaseViewModel
    {
        #region fields

        private IImageRepository _imageRepo;

        #endregion

        #region properties

        private ObservableCollection<View> _photos;

        /// <summary>
        /// Images to show
        /// </summary>
        public ObservableCollection<View> Photos
        {
            get { return _photos; }
            set { SetProperty(ref _photos, value); }
        }

        private bool _showIndicators;

        /// <summary>
        /// Show cirlce indicators
        /// </summary>
        public bool ShowIndicators
        {
            get { return _showIndicators; }
            set { SetProperty(ref _showIndicators, value); }
        }

        #endregion

        public PhotosPageViewModel(INavigationService navigationService,IImageRepository imageRepo) : base (navigationService)
        {
            _imageRepo = imageRepo;
            // Starts empty so bindings have a collection before the images load.
            Photos = new ObservableCollection<View>();
        }

        public async override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // get images
            if (parameters.ContainsKey("images"))
            {
                // "as" gives null for any other type, and LoadImages treats null as nothing to
                // show.
                var images = parameters["images"] as IEnumerable<int>;

                await LoadImages(images);
            }
        }

        public async override void OnNavigatedFrom(INavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);

            try
            {
                if (Photos != null)
                {
                    foreach (var photo in Photos)
                    {
                        // Only CachedImage views with a UriImageSource have a cache entry to
                        // remove; any other view is skipped.
                        CachedImage img = photo as CachedImage;

                        UriImageSource imgSource = img?.Source as UriImageSource;

                        if (imgSource == null)
                            continue;

                        // Only the memory cache entry is invalidated; other cache types are left
                        // as they are.
                        if (imgSource.Uri?.OriginalString != null)
                            await ImageService.Instance.InvalidateCacheEntryAsync(imgSource.Uri.OriginalString, FFImageLoading.Cache.CacheType.Memory);
                    }

                    // Dropping the collection releases the views; a later visit gets a new
                    // collection from LoadImages.
                    Photos = null;
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error("Exception occured while clearing images from Photos page", ex);
            }
        }

        /// <summary>
        /// Loads images
        /// </summary>
        /// <param name="images">Image ids to load</param>
        /// <returns></returns>
        private async Task LoadImages(IEnumerable<int> images)
        {
            try 
            { 
                if (images == null)
                {
                    return;
                }

                // get image urls
                var imageUrls = await _imageRepo.GetImageUrls(images);

                // The indicators show only for fewer than 15 images: 14 images show them, 15 do
                // not.
                ShowIndicators = imageUrls.Count() < 15;

                // bind
                Photos = new ObservableCollection<View>(imageUrls.Select(x => new CachedImage()
                {
                    Source = x,
                    Aspect = Aspect.AspectFit
                }));
            }
            catch (Exception ex)
            {
                // A failed URL lookup leaves Photos as it was, so the gallery stays empty on a
                // first visit.
                Logger.Instance.Error("Exception occured while loading images", ex);
            }
        }
    }
}
