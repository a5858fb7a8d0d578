/*
 * Shows a bound collection of points of interest as cards laid out across two columns, and passes
 * card actions on to bindable commands. Setting Items moves the change subscription from the old
 * collection to the new one and rebuilds the cards. Every later change to the collection rebuilds
 * all cards again on the main thread. Each card's selection and location events are relayed as the
 * tapped Poi to the PoiSelected and PoiLocationSelected commands.
 */
using NorneVia.Helpers;
using NorneVia.Models;
using System.Windows;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NorneVia.ViewControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PoisCardView : ContentView
    {
        /// <summary>
        /// Command executed with the selected Poi when a card raises PoiCardSelected; when unset,
        /// selections do nothing.
        /// </summary>
        public static readonly BindableProperty PoiSelectedProperty = BindableProperty.Create("PoiSelected",
                                                                      typeof(System.Windows.Input.ICommand),
                                                                      typeof(PoisCardView));
        public System.Windows.Input.ICommand PoiSelected
        {
            get => (System.Windows.Input.ICommand)GetValue(PoiSelectedProperty);
            set => SetValue(PoiSelectedProperty, value);
        }

        /// <summary>
        /// Command executed with the Poi when a card raises its location event.
        /// </summary>
        public static readonly BindableProperty PoiLocationSelectedProperty = BindableProperty.Create("PoiLocationSelected",
                                                                      typeof(System.Windows.Input.ICommand),
                                                                      typeof(PoisCardView));
        public System.Windows.Input.ICommand PoiLocationSelected
        {
            get => (System.Windows.Input.ICommand)GetValue(PoiLocationSelectedProperty);
            set => SetValue(PoiLocationSelectedProperty, value);
        }

        /// <summary>
        /// The change callback keeps the collection subscription in step with whichever collection
        /// is currently bound.
        /// </summary>
        public static readonly BindableProperty ItemsProperty = BindableProperty.Create("Items",
                                                                      typeof(ObservableRangeCollection<Poi>),
                                                                      typeof(PoisCardView),
                                                                      propertyChanged: OnItemsPropertyChanged);
        public ObservableRangeCollection<Poi> Items
        {
            get => (ObservableRangeCollection<Poi>)GetValue(ItemsProperty);
            set => SetValue(ItemsProperty, value);
        }


        public PoisCardView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Unsubscribes from the previous collection so it no longer triggers rebuilds of this
        /// view. A null new value only unsubscribes and does not call BindPois.
        /// </summary>
        static void OnItemsPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = bindable as PoisCardView;
            if (view == null)
                return;

            var observableOld = oldValue as ObservableRangeCollection<Poi>;
            if (observableOld != null)
                observableOld.CollectionChanged -= view.Pois_CollectionChanged;

            var observableNew = newValue as ObservableRangeCollection<Poi>;
            if (observableNew != null)
            {
                observableNew.CollectionChanged += view.Pois_CollectionChanged;
                view.BindPois();
            }
        }

        void Pois_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            BindPois();
        }

        void BindPois()
        {

            // The rebuild is posted to the main thread, so it runs after the triggering event
            // returns rather than inside it.
            Device.BeginInvokeOnMainThread(() =>
            {              
                // Handlers are detached from the current cards before they are cleared, so
                // discarded cards no longer call back into this view.
                foreach (var item in detailsCol1.Children)
                {
                    if (item is PoiCardView c)
                    {
                        c.PoiCardSelected -= OnPoiCardSelected;
                        c.PoiLocationSelected -= OnPoiLocationSelected;
                    }
                }
                foreach (var item in detailsCol2.Children)
                {
                    if (item is PoiCardView c)
                    {
                        c.PoiCardSelected -= OnPoiCardSelected;
                        c.PoiLocationSelected -= OnPoiLocationSelected;
                    }
                }

                detailsCol1.Children.Clear();
                detailsCol2.Children.Clear();
                // For null Items, `Items?.Count > 0` is false, so the empty label shows for both
                // null and empty collections.
                lblNoPois.IsVisible = !(Items?.Count > 0);
                if (Items == null)
                    return;
                var count = 0;
                foreach (var item in Items)
                {
                    if (item is Poi poi)
                    {
                        var card = new PoiCardView(poi);
                        card.PoiCardSelected += OnPoiCardSelected;
                        card.PoiLocationSelected += OnPoiLocationSelected;

                        // Cards alternate between columns. For five POIs, items 0, 2 and 4 go to
                        // column 1 and items 1 and 3 to column 2. Only Poi items advance the
                        // counter.
                        if (count++ % 2 == 0)
                        {
                            detailsCol1.Children.Add(card);
                        }
                        else
                        {
                            detailsCol2.Children.Add(card);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Null-conditional call: nothing runs when no command is bound.
        /// </summary>
        void OnPoiCardSelected(Poi poi)
        {
            PoiSelected?.Execute(poi);
        }

        void OnPoiLocationSelected(Poi poi)
        {
            PoiLocationSelected?.Execute(poi);
        }

    }
}
