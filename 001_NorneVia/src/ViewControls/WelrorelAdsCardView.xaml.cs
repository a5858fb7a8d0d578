/*
 * Lays out a collection of ads as cards in two columns and forwards the ad of a tapped card to the
 * bound WelrorelAdSelected command. Setting Items moves the CollectionChanged subscription from
 * the old collection to the new one and triggers a rebuild. Any later change to the collection
 * triggers another rebuild. A rebuild runs on the main thread: it detaches this view from the old
 * cards, empties both columns, shows the empty label when there is nothing to show, and deals new
 * cards alternately into the columns.
 */
using NorneVia.Helpers;
using NorneVia.Models;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NorneVia.ViewControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WelrorelAdsCardView : ContentView
    {
        /// <summary>
        /// The command is executed with the tapped ad as its parameter. Its default is null, and
        /// then taps do nothing.
        /// </summary>
        public static readonly BindableProperty WelrorelAdSelectedProperty =
            BindableProperty.Create(nameof(WelrorelAdSelected), typeof(ICommand), typeof(WelrorelAdsCardView), null, BindingMode.OneWay);

        public ICommand WelrorelAdSelected
        {
            get { return (ICommand)GetValue(WelrorelAdSelectedProperty); }
            set { SetValue(WelrorelAdSelectedProperty, value); }
        }

        /// <summary>
        /// OnItemsPropertyChanged runs on each assignment, so replacing the collection moves the
        /// subscription and redraws the cards.
        /// </summary>
        public static readonly BindableProperty ItemsProperty =
            BindableProperty.Create(nameof(Items), typeof(ObservableRangeCollection<WelrorelAd>), typeof(WelrorelAdsCardView), null, BindingMode.OneWay, null, OnItemsPropertyChanged);

        private static void OnItemsPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var that = bindable as WelrorelAdsCardView;

            if (that == null) return;

            if (oldValue is ObservableRangeCollection<WelrorelAd> oldObservableCollection)
            {
                // Without this, a replaced collection would still rebuild this view when it
                // changes.
                oldObservableCollection.CollectionChanged -= that.WelrorelAds_CollectionChanged;
            }

            if (newValue is ObservableRangeCollection<WelrorelAd> newObservableCollection)
            {
                newObservableCollection.CollectionChanged += that.WelrorelAds_CollectionChanged;

                that.BindWelrorelAds();
            }
        }

        public ObservableRangeCollection<WelrorelAd> Items
        {
            get { return (ObservableRangeCollection<WelrorelAd>)GetValue(ItemsProperty); }
            set { SetValue(ItemsProperty, value); }
        }

        public WelrorelAdsCardView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Every kind of change, whether add, remove, reset or range, rebuilds all cards rather
        /// than updating them one at a time.
        /// </summary>
        private void WelrorelAds_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            BindWelrorelAds();
        }

        private void BindWelrorelAds()
        {
            // Children are touched only on the UI thread. Because the work is queued, Items is
            // read when the action runs, not when the change was raised.
            Device.BeginInvokeOnMainThread(() =>
            {
                // Removed cards would otherwise keep a handler pointing at this view.
                foreach (var cardView1 in detailsCol1.Children)
                {
                    if (cardView1 is WelrorelAdCardView card) card.WelrorelAdCardSelected -= OnWelrorelAdCardSelected;
                }
                foreach (var cardView2 in detailsCol2.Children)
                {
                    if (cardView2 is WelrorelAdCardView card) card.WelrorelAdCardSelected -= OnWelrorelAdCardSelected;
                }
                detailsCol1.Children.Clear();
                detailsCol2.Children.Clear();

                // A null Items makes the comparison null, which counts as false, so the label
                // shows for both null and empty collections.
                lblNoWelrorelAds.IsVisible = !(Items?.Count > 0);

                if (Items == null) return;

                // The counter advances only for non-null ads, so null entries leave no gaps. For
                // A, null, B, C the result is A and C in the first column and B in the second.
                var counter = 0;
                foreach (var c in Items)
                {
                    if (c != null)
                    {
                        var card = new WelrorelAdCardView(c);
                        card.WelrorelAdCardSelected += OnWelrorelAdCardSelected;

                        if (counter++ % 2 == 0) detailsCol1.Children.Add(card);
                        else detailsCol2.Children.Add(card);
                    }
                }
            });
        }

        private void OnWelrorelAdCardSelected(WelrorelAd welrorelAd)
        {
            WelrorelAdSelected?.Execute(welrorelAd);
        }
    }
}
