/*
 * Lists the active news items and opens the details page for the one selected. On the first visit
 * it takes the customer passed by the menu and resolves the customer's event image. It then loads
 * the active items for the configured app customer and resolves each item's main image URL one by
 * one after the list is already bound. Selection passes the item object itself, so the details
 * page reuses the image and text already loaded.
 */
using NorneVia.Data.Abstractions.RepositoryInterfaces;
using NorneVia.Models;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using NorneVia.Helpers;

namespace NorneVia.ViewModels
{
    public class NewsFeedPageViewModel : BaseViewModel
    {
        #region fields

        private INewsFeedRepository _newsFeedRepo;

        private IImageRepository _imageRepo;

        #endregion

        #region properties

        /// <summary>
        /// Set from the "customer" parameter; only its event image is used here.
        /// </summary>
        private Customer _customer;

        /// <summary>
        /// Customer
        /// </summary>
        public Customer Customer
        {
            get { return _customer; }
            set { SetProperty(ref _customer, value); }
        }

        /// <summary>
        /// Select new feed command
        /// </summary>
        public DelegateCommand<NewsFeed> NewsFeedSelectedCommand { get; private set; }

        private ObservableCollection<NewsFeed> _newsFeeds;

        /// <summary>
        /// News feeds
        /// </summary>
        public ObservableCollection<NewsFeed> NewsFeeds
        {
            get { return _newsFeeds; }
            set { SetProperty(ref _newsFeeds, value); }
        }

        #endregion

        public NewsFeedPageViewModel(
            INavigationService navigationService,
            INewsFeedRepository newsFeedRepo,
            IImageRepository imageRepo,
            IEventAggregator eventAggregator) : base(navigationService, eventAggregator)
        {
            _newsFeedRepo = newsFeedRepo;
            _imageRepo = imageRepo;
            NewsFeedSelectedCommand = new DelegateCommand<NewsFeed>(NewsFeedSelected);
        }

        /// <summary>
        /// Navigate to news feed details page with selected news feed
        /// </summary>
        /// <param name="newsFeed"></param>
        private async void NewsFeedSelected(NewsFeed newsFeed)
        {
            // A null selection, such as a cleared selection, is ignored.
            if (newsFeed == null)
            {
                return;
            }

            NavigationParameters parameters = new NavigationParameters();
            // Passing the object rather than its id lets the details page skip its repository
            // lookup.
            parameters.Add("newsFeed", newsFeed);
            await _navigationService.NavigateAsync("NewsFeedDetailsPage", parameters);
        }

        public async override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            if (parameters.ContainsKey("customer"))
            {
                Customer = parameters["customer"] as Customer;
            }

            // Loaded only once, so returning from the details page keeps the existing list.
            if (NewsFeeds == null)
            {
                await RefreshData();
            }
        }

        /// <summary>
        /// Load data
        /// </summary>
        /// <returns></returns>
        protected override async Task RefreshData()
        {
            try
            {
                if (Customer != null)
                {
                    // bind customer event image
                    if (Customer.EventImageId.HasValue)
                    {
                        // Resolved only when a customer was passed and it has an event image id.
                        Customer.EventImage = await _imageRepo.GetImageUrl(Customer.EventImageId.Value);
                    }
                }

                // get all news feed
                var items = await _newsFeedRepo.GetActiveNewsFeed(Settings.AppCustomerId);

                // The collection is bound before any image URL is fetched, so the list can show
                // first while MainImage is filled in afterwards.
                NewsFeeds = new ObservableCollection<NewsFeed>(items);

                // lazy loading for cell images
                foreach (var f in NewsFeeds)
                {
                    if (f != null)
                    {
                        if (f.MainImageID.HasValue)
                        {
                            // URLs are fetched one at a time; an exception on any item ends the
                            // loop in the catch, and the remaining items keep no image.
                            f.MainImage = await _imageRepo.GetImageUrl(f.MainImageID.Value);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex, "Exception occured while getting active news feed");
            }

        }
    }
}
