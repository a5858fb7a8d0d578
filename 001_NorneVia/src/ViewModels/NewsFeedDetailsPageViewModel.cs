/*
 * Shows one news item. OnNavigatedTo takes the item from the "newsFeed" parameter or loads it by
 * "newsFeedId", goes back if neither gives one, and otherwise runs three loaders at once. Those
 * loaders fill the main image URL, the localized texts with a date fallback for the schedule, and
 * the HasImages flag, all by changing the same NewsFeed instance. The images command fetches the
 * item's image ids and opens the photo gallery with them under "images".
 */
using NorneVia.Data.Abstractions.RepositoryInterfaces;
using NorneVia.Helpers;
using NorneVia.Localization;
using NorneVia.Models;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace NorneVia.ViewModels
{
    public class NewsFeedDetailsPageViewModel : BaseViewModel
    {
        #region fields

        /// <summary>
        /// Supplies the item by id, its image count and its image id list.
        /// </summary>
        private INewsFeedRepository _newsFeedRepo;

        private IImageRepository _imageRepo;

        private INewsFeed_i18nRepository _newsFeed_i18nRepo;

        #endregion

        #region properties

        /// <summary>
        /// Show news feed images
        /// </summary>
        public ICommand ShowNewsFeedImagesCommand { get; private set; }

        private NewsFeed _newsFeed;

        /// <summary>
        /// News feed to show
        /// </summary>
        public NewsFeed NewsFeed
        {
            get { return _newsFeed; }
            set { SetProperty(ref _newsFeed, value); }
        }

        #endregion

        public NewsFeedDetailsPageViewModel(INavigationService navigationService,
            INewsFeedRepository newsFeedRepo,
            INewsFeed_i18nRepository newsFeed_i18nRepo,
            IImageRepository imageRepo) : base(navigationService)
        {
            _newsFeedRepo = newsFeedRepo;
            _newsFeed_i18nRepo = newsFeed_i18nRepo;
            _imageRepo = imageRepo;
            ShowNewsFeedImagesCommand = new DelegateCommand(OnShowNewsFeedImagesExecute);
        }

        public async override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // try to get news feed
            if (parameters.ContainsKey("newsFeed"))
            {
                // An object under this key wins; "as" yields null for any other type, which lets
                // the id path below run.
                NewsFeed = parameters["newsFeed"] as NewsFeed;
            }

            // The id is parsed from the value's string form, so an int or a numeric string both
            // work; for example, "42" loads item 42.
            if (NewsFeed == null && parameters.ContainsKey("newsFeedId") && int.TryParse(parameters["newsFeedId"].ToString(), out int newsFeedId))
            {
                NewsFeed = await _newsFeedRepo.GetItem(newsFeedId);
            }

            if (NewsFeed == null)
            {
                // Nothing to display, so the page is left at once.
                await _navigationService.GoBackAsync();
                return;
            }

            // The three loaders run at once and write different NewsFeed members; each catches its
            // own repository errors, so one failing does not cancel the others.
            await Task.WhenAll(
                LoadNewsFeedImage(),
                Translate(),
                LoadImages());
        }

        /// <summary>
        /// Adds nothing to the base behavior.
        /// </summary>
        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);
        }

        /// <summary>
        /// Show news feed images
        /// </summary>
        private async void OnShowNewsFeedImagesExecute()
        {
            if (NewsFeed == null)
            {
                return;
            }

            try
            {
                var images = await _newsFeedRepo.GetNewsFeedImageIds(NewsFeed.NewsFeedID);
                // With no ids the gallery would be empty, so no navigation happens.
                if (images == null || images.Count() == 0)
                {
                    return;
                }

                NavigationParameters parameters = new NavigationParameters();
                // PhotosPageViewModel reads this key as a sequence of int ids.
                parameters.Add("images", images);
                await _navigationService.NavigateAsync("PhotosPage", parameters);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex, "Exception occured while getting news feed images");
            }
        }

        /// <summary>
        /// Loads main news feed image
        /// </summary>
        /// <returns></returns>
        private async Task LoadNewsFeedImage()
        {
            if (NewsFeed == null)
            {
                return;
            }

            // Skipped when MainImage is already set, for example when the item came from the list
            // page, which resolves it for each entry.
            if (NewsFeed.MainImageID.HasValue && NewsFeed.MainImage == null)
            {
                try
                {
                    // bind image
                    NewsFeed.MainImage = await _imageRepo.GetImageUrl(NewsFeed.MainImageID.Value);
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(ex, "Exception occured while binding route image {0}", NewsFeed.MainImageID);
                }
            }
        }

        /// <summary>
        /// Translate data
        /// </summary>
        /// <returns></returns>
        public async Task Translate()
        {
            if (NewsFeed == null)
            {
                return;
            }

            try
            {
                // no need for translation, unless the schedule still needs the date below
                if (CurrentTwoLetterISOLanguageName == Translator.Instance.GetCurrentLanguageCode() && !string.IsNullOrWhiteSpace(NewsFeed.ScheduleDescription))
                {
                    // Returns early only when the language matches and a schedule text already
                    // exists; an empty schedule still falls through so the date fallback below can
                    // fill it.
                    return;
                }

                // get language
                var languageId = Translator.Instance.GetCurrentLanguageCode() == "hr" ? LanguageType.Croatian : LanguageType.English;

                // get translated news feed
                var translations = await _newsFeed_i18nRepo.GetTranslation(NewsFeed.NewsFeedID, languageId);

                // get translation
                if (translations != null)
                {
                    // Each field takes the translation only when it is non-empty; a null
                    // translation record leaves all three fields unchanged.
                    NewsFeed.Title = string.IsNullOrEmpty(translations.Title) ? NewsFeed.Title : translations.Title;
                    NewsFeed.Description = string.IsNullOrEmpty(translations.Description) ? NewsFeed.Description : translations.Description;
                    NewsFeed.ScheduleDescription = string.IsNullOrEmpty(translations.ScheduleDescription) ? NewsFeed.ScheduleDescription : translations.ScheduleDescription;
                }

                // check
                if (string.IsNullOrWhiteSpace(NewsFeed.ScheduleDescription))
                {
                    // With no schedule text, NewsDate is shown as two-digit day, two-digit month
                    // and four-digit year joined by dots; with no date the schedule stays empty.
                    if (NewsFeed.NewsDate.HasValue)
                    {
                        NewsFeed.ScheduleDescription = NewsFeed.NewsDate.Value.ToString("dd.MM.yyyy");
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex, "Exception occured while translateing news feed data");
            }
        }

        /// <summary>
        /// Loads images availability
        /// </summary>
        /// <returns></returns>
        private async Task LoadImages()
        {
            try
            {
                // Only the count is fetched here; the ids themselves are fetched when the images
                // command runs.
                NewsFeed.HasImages = await _newsFeedRepo.GetNewsFeedImageCount(NewsFeed.NewsFeedID) > 0;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex, "Exception occured while getting news feed image count for news feed {0}", NewsFeed.NewsFeedID);
            }
        }
    }
}
