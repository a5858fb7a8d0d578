/*
 * Sizes a filter list to fit its items and passes selections on to the view model's
 * ItemSelectedCommand. The constructor reads the view model once from the BindingContext that the
 * XAML sets. OnAppearing subscribes to its PropertyChanged and OnDisappearing unsubscribes, so the
 * list height is recomputed whenever Items changes while the page is showing.
 */
using NorneVia.Models;
using NorneVia.ViewModels;
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NorneVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FilterPage : ContentPage
    {
        FilterPageViewModel _filterPageViewModel;
        public FilterPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            // The starting height fits four rows plus 5 units of padding, before any items are
            // known.
            listView.HeightRequest = (listView.RowHeight * 4) + 5;
            _filterPageViewModel = BindingContext as FilterPageViewModel;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();            

            if (_filterPageViewModel != null)
            {
                // Removing the handler before adding it stops repeated appearances from attaching
                // it twice.
                _filterPageViewModel.PropertyChanged -= FilterPageViewModel_PropertyChanged;
                _filterPageViewModel.PropertyChanged += FilterPageViewModel_PropertyChanged;
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            if (_filterPageViewModel != null)
            {
                _filterPageViewModel.PropertyChanged -= FilterPageViewModel_PropertyChanged;
            }
        }

        private void FilterPageViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(_filterPageViewModel.Items))
            {
                ResizeFilterListItems();
            }
        }

        private void ResizeFilterListItems()
        {
            // A missing view model or list counts as five items. The height is capped at five
            // rows, so 3 items with RowHeight 40 give 40*3+5 = 125.
            int filterItemCount = _filterPageViewModel?.Items?.Count ?? 5;

            // set height on list
            listView.HeightRequest = (listView.RowHeight * (filterItemCount >= 5 ? 5 : filterItemCount)) + 5;
        }

        private void listView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            (BindingContext as FilterPageViewModel)?.ItemSelectedCommand.Execute(e.SelectedItem);
        }

        /// <summary>
        /// Passes null to the command in place of a selected item.
        /// </summary>
        private void ALL_Tapped(object sender, EventArgs e)
        {
            (BindingContext as FilterPageViewModel)?.ItemSelectedCommand.Execute(null);
        }
    }
}
