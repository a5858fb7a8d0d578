/*
 * Shows a list of routes and hands taps on it to commands that a parent binds through the two
 * bindable properties. A row tap runs Command with the selected Route and then clears the
 * selection. A separate tap handler runs CheckRouteCommand with the Route carried in the tap's
 * parameter. CalculatedHeight derives the list's total height from row height and item count.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using NorneVia.Models;
using System.Windows.Input;

namespace NorneVia.ViewControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RoutesListView : ContentView
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(RoutesListView), default(ICommand));

        public static readonly BindableProperty CheckRouteCommandProperty = BindableProperty.Create(nameof(CheckRouteCommand), typeof(ICommand), typeof(RoutesListView), default(ICommand));

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public ICommand CheckRouteCommand
        {
            get { return (ICommand)GetValue(CheckRouteCommandProperty); }
            set { SetValue(CheckRouteCommandProperty, value); }
        }

        public double? CalculatedHeight
        {
            get
            {
                int? listRowHeight = listView?.RowHeight;
                int? listRows = (listView.ItemsSource as System.Collections.IList)?.Count;

                if (listRowHeight.HasValue && listRows.HasValue)
                {
                    // Height is row height times row count, so 4 items at a row height of 60 give
                    // 240; it is null when ItemsSource is not an IList.
                    return listRowHeight.Value * listRows.Value;
                }

                return null;
            }
        }

        public RoutesListView()
        {
            InitializeComponent();
        }

        private void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e == null) return;

            // The row's Route is read before the next line clears the selection, and that clearing
            // lets the same row be tapped again.
            Command?.Execute(listView.SelectedItem as Route);
            (sender as ListView).SelectedItem = null;
        }

        private void CheckRoute_Tapped(object sender, EventArgs e)
        {
            // Only a Route passed as the tap event's parameter reaches the command; any other
            // parameter is ignored.
            var selectedRoute = (e as TappedEventArgs)?.Parameter as Route;
            if(selectedRoute != null)
            {
                CheckRouteCommand?.Execute(selectedRoute);
            }
        }
    }
}
