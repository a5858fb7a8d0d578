/*
 * Shows a bound collection of routes as cards split across two columns, and rebuilds those cards
 * on the main thread whenever the collection is replaced or reports a change. Setting Items moves
 * the change subscription from the old collection to the new one and then triggers a rebuild. Each
 * card's selection is forwarded to Command together with its route. Cards alternate between the
 * columns by position, and their handlers are detached before the columns are cleared.
 */
using NorneVia.Helpers;
using NorneVia.Models;
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NorneVia.ViewControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RoutesCardView : ContentView
    {
        /// <summary>
        /// Command receives the Route that a card reports as selected; while it is unset,
        /// selections are ignored.
        /// </summary>
        public static readonly BindableProperty CommandProperty = BindableProperty.Create("Command", typeof(ICommand),
            typeof(RoutesCardView));

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public static readonly BindableProperty ItemsProperty = BindableProperty.Create("Items",
            typeof(ObservableRangeCollection<Route>), typeof(RoutesCardView), propertyChanged: OnItemsPropertyChanged);

        public ObservableRangeCollection<Route> Items
        {
            get => (ObservableRangeCollection<Route>)GetValue(ItemsProperty);
            set => SetValue(ItemsProperty, value);
        }

        /// <summary>
        /// Runs only when Items itself is replaced, not when its contents change; unhooking the old
        /// collection stops a discarded collection from rebuilding this view.
        /// </summary>
        private static void OnItemsPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var list = bindable as RoutesCardView;
            if (list == null)
            {
                return;
            }

            if (oldValue is ObservableRangeCollection<Route> oldCollection)
            {
                oldCollection.CollectionChanged -= list.Routes_CollectionChanged;
            }

            if (newValue is ObservableRangeCollection<Route> newCollection)
            {
                newCollection.CollectionChanged += list.Routes_CollectionChanged;
            }
            // A null collection rebuilds too, which clears the old cards.
            list.BindRoutes();
        }

        public RoutesCardView()
        {
            InitializeComponent();
        }

        private void Routes_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            BindRoutes();
        }

        private void BindRoutes()
        {
            // The rebuild is posted to the main thread, so child views are touched on the UI
            // thread whichever thread raised the change.
            Device.BeginInvokeOnMainThread(() =>
            {
                // Skips the rebuild when the card count matches Items and the cards' routes equal
                // Items ignoring order; a null Items makes this comparison false, so the code
                // falls through and clears the columns.
                if (Items?.Count == detailsCol1.Children.Count() + detailsCol2.Children.Count())
                {
                    try
                    {
                        // In case of route renamed from outside we need to update card
                        var cardsRoutes = detailsCol1.Children.Select(x => x.BindingContext as Route);
                        cardsRoutes = cardsRoutes.Union(detailsCol2.Children.Select(x => x.BindingContext as Route));
                        if (Items.UnorderedEqual(cardsRoutes))
                        {
                            return;
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failed comparison is only logged, and the code goes on to a full
                        // rebuild.
                        Logger.Instance.Error("Error occured while checking if card list needs to be reconstructed", ex);
                    }
                }

                // Detaching handlers before the columns are cleared keeps removed cards from
                // invoking Command.
                foreach (var item in detailsCol1.Children)
                {
                    if (item is RouteCardView card)
                    {
                        card.RouteSelected -= RouteSelected;
                    }
                }

                foreach (var item in detailsCol2.Children)
                {
                    if (item is RouteCardView card)
                    {
                        card.RouteSelected -= RouteSelected;
                    }
                }

                // Rebuild all children
                detailsCol1.Children.Clear();
                detailsCol2.Children.Clear();

                if (Items == null)
                {
                    return;
                }

                // i counts only non-null routes, so for A, null, B, C the first column gets A and
                // C and the second gets B, keeping reading order row by row.
                var i = 0;
                foreach (var item in Items)
                {
                    if (item == null)
                    {
                        continue;
                    }
                    var card = new RouteCardView(item);
                    card.RouteSelected += RouteSelected;
                    if (i++ % 2 == 0)
                    {
                        detailsCol1.Children.Add(card);
                    }
                    else
                    {
                        detailsCol2.Children.Add(card);
                    }
                }
            });
        }

        /// <summary>
        /// Bridges a card's RouteSelected event to the bound Command.
        /// </summary>
        private void RouteSelected(Route route)
        {
            Command?.Execute(route);
        }
    }
}
