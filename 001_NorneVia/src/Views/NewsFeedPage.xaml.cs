/*
 * Shows news feed cards split across two columns, built from the collection held in the newsFeeds
 * element's BindingContext. The layout is rebuilt when the page appears and whenever that context
 * changes while the page is visible. Each card's selection is passed to the page view model's
 * command.
 */
using System;
using System.Collections.ObjectModel;

using NorneVia.Helpers;
using NorneVia.Models;
using NorneVia.ViewModels;
using Xamarin.Forms;

namespace NorneVia.Views
{
    public partial class NewsFeedPage : ContentPage
    {
        public NewsFeedPage() : base()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex, $"Exception occured while initializeing NewsFeedPage page");
                throw ex;
            }

            NavigationPage.SetHasNavigationBar(this, false);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            App.AdjustPageForIOS(this);

            // The handler is attached on each appearance and detached on disappearing, so the page
            // rebuilds only while visible and never holds two subscriptions; a collection set
            // while the page was hidden is shown now.
            newsFeeds.BindingContextChanged += NewsFeeds_BindingContextChanged;
            BindNewsFeeds();
        }

        private void NewsFeeds_BindingContextChanged(object sender, EventArgs e)
        {
            BindNewsFeeds();
        }

        private void BindNewsFeeds()
        {
            // The rebuild is queued on the main thread because it changes view children, and the
            // BindingContextChanged event that triggers it may fire outside the UI thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                // Both columns are cleared first so each rebuild replaces the earlier cards
                // instead of adding duplicates.
                newsCol1.Children.Clear();
                newsCol2.Children.Clear();

                ObservableCollection<NewsFeed> news = newsFeeds.BindingContext as ObservableCollection<NewsFeed>;
                // If the context is not an ObservableCollection<NewsFeed>, the columns stay empty.
                if (news == null)
                    return;

                int i = 0;
                foreach (NewsFeed newsFeed in news)
                {
                    if (newsFeed == null)
                        continue;

                    ViewControls.NewsFeedCardView newsFeedView = new ViewControls.NewsFeedCardView(newsFeed);

                    // The page's BindingContext is read when a card is selected, not when it is
                    // built, so a view model set later is still used. If there is no
                    // NewsFeedPageViewModel or no command, nothing happens.
                    newsFeedView.NewsFeedCardSelected += (selected) =>
                    {
                        (BindingContext as NewsFeedPageViewModel)?.NewsFeedSelectedCommand?.Execute(selected);
                    };

                    // Only non-null items advance i, so items alternate between the columns: for
                    // A, null, B, C, A and C go to newsCol1 and B goes to newsCol2.
                    if (i++ % 2 == 0)
                        newsCol1.Children.Add(newsFeedView);
                    else
                        newsCol2.Children.Add(newsFeedView);
                }
            });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            newsFeeds.BindingContextChanged -= NewsFeeds_BindingContextChanged;
        }
    }
}
