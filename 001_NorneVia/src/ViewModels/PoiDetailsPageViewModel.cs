/*
 * Shows a single point of interest and links it to its photos and to the route map. On navigation
 * it takes the point from a "poi" object parameter, or failing that loads it from the repository
 * by a "poiId" parameter, and goes back if neither yields one. An optional "route" parameter is
 * kept only so it can be forwarded to the map. It then loads the details image, the image count
 * and a translated name and description at the same time. The two commands read the resolved Poi
 * and pass its image ids to "PhotosPage", or its route, id and coordinates to "RouteMapPage".
 */
using Prism.Commands;
using Prism.Navigation;
using NorneVia.Data.Abstractions.RepositoryInterfaces;
using NorneVia.Helpers;
using NorneVia.Models;
using NorneVia.Localization;
using NorneVia.ViewControls.Tordenia.CustomMap;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Linq;

namespace NorneVia.ViewModels
{
    public class PoiDetailsPageViewModel : BaseViewModel
    {
        #region Fields
        IPoiRepository _poiRepo;
        IPoi_i18nRepository _poi_i18nRepo;
        IPoiImageRepository _poiImageRepo;
        IImageRepository _imageRepo;

        Poi _poi;
        /// <summary>
        /// Set only from the "route" navigation parameter and forwarded unchanged to the map page,
        /// so it may stay null.
        /// </summary>
        Route _route;
        #endregion

        #region Commands
        public ICommand ShowPoiImagesCommand { get; private set; }
        public ICommand ShowMapCommand { get; private set; }
        #endregion

        #region BindingProperties
        public Poi Poi
        {
            get => _poi;
            set => SetProperty(ref _poi, value);
        }
        #endregion

        #region Constructor
        public PoiDetailsPageViewModel(
            INavigationService navigationService,
            IPoiRepository poiRepo,
            IPoi_i18nRepository poi_i18nRepo,
            IPoiImageRepository poiImageRepo,
            IImageRepository imageRepo) : base(navigationService)
        {
            _poiRepo = poiRepo;
            _poi_i18nRepo = poi_i18nRepo;
            _poiImageRepo = poiImageRepo;
            _imageRepo = imageRepo;

            ShowPoiImagesCommand = new DelegateCommand(OnShowPoiImagesExecute);
            ShowMapCommand = new DelegateCommand(OnShowMapExecute);
        }
        #endregion

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            if (parameters.ContainsKey("poi"))
            {
                Poi = parameters["poi"] as Poi;
            }
            int id;
            // The id lookup runs only when no object was passed; the value goes through ToString,
            // so both 42 and "42" parse to 42, while an unparseable value skips the lookup and the
            // page goes back.
            if (Poi == null && parameters.ContainsKey("poiId") && int.TryParse(parameters["poiId"].ToString(), out id))
            {
                Poi = await _poiRepo.GetItem(id);
            }
            if (Poi == null)
            {
                await _navigationService.GoBackAsync();
                return;
            }
            if (parameters.ContainsKey("route"))
            {
                _route = parameters["route"] as Route;
            }

            // Both loads run concurrently on the same Poi object but write different properties,
            // and each returns early if Poi is null, so they must come after Poi is resolved.
            await Task.WhenAll(LoadPoiImage(), Translate());
        }


        #region CommandExecutes

        async void OnShowPoiImagesExecute()
        {
            if (Poi == null)
            {
                return;
            }

            var poiImages = await _poiImageRepo.GetPoiImages(Poi.PoiId);
            // A null result from the repository becomes an empty id list, so the photos page
            // always receives an "images" parameter.
            var poiIds = poiImages?.Select(x => x.ImageId) ?? new List<int>();

            var parameters = new NavigationParameters();
            parameters.Add("images", poiIds);
            await _navigationService.NavigateAsync("PhotosPage", parameters);
        }

        async void OnShowMapExecute()
        {
            if (Poi == null)
            {
                return;
            }

            var parameters = new NavigationParameters();
            parameters.Add("route", _route);
            // Poi was checked for null above, so this passes the same id as Poi.PoiId.
            parameters.Add("poiId", _poi?.PoiId);
            parameters.Add("startPosition", new GeographicLocation(Poi.Latitude, Poi.Longitude));
            await _navigationService.NavigateAsync("RouteMapPage", parameters);
        }

        #endregion

        async Task LoadPoiImage()
        {
            if (Poi == null)
            {
                return;
            }

            // The URL is fetched only when an id exists and no image is set yet, so a passed-in
            // Poi that already carries its image makes no request.
            if (Poi.DetailsImageId.HasValue && Poi.DetailsImage == null)
            {
                try
                {
                    Poi.DetailsImage = await _imageRepo.GetImageUrl(Poi.DetailsImageId.Value);
                }
                catch (Exception ex)
                {
                    // The failure is only logged, and the image count below is still requested.
                    Logger.Instance.Error(ex, "Exception occured while binding Poi image {0}", Poi.DetailsImageId);
                }
            }

            try
            {
                // On failure HasImages keeps whatever value it already had.
                Poi.HasImages = (await _poiImageRepo.GetPoiImageCount(Poi.PoiId)) > 0;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex, "Exception occured while getting route image count for poi {0}", Poi.PoiId);
            }
        }

        public async Task Translate()
        {
            if (Poi == null)
            {
                return;
            }

            try
            {
                // When the two language codes match, no repository lookup is made and the stored
                // name and description stay as they are.
                if (CurrentTwoLetterISOLanguageName == Translator.Instance.GetCurrentLanguageCode())
                {
                    return;
                }

                // Any code other than "hr" maps to English, so "de" gives Language.ENG.
                int lang = Translator.Instance.GetCurrentLanguageCode() == "hr" ? (int)Language.HR : (int)Language.ENG;

                var translation = await _poi_i18nRepo.GetTranslation(Poi.PoiId, lang);

                if (translation != null)
                {
                    // Empty translated fields fall back to the current text, so a translation with
                    // only a name replaces just the name.
                    Poi.PoiName = string.IsNullOrEmpty(translation.Name) ? Poi.PoiName : translation.Name;
                    Poi.PoiDescription = string.IsNullOrEmpty(translation.Description) ? Poi.PoiDescription : translation.Description;
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex, "Exception occured while translateing poi data");
            }
        }
    }
}
