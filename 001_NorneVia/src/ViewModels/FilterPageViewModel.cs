/*
 * Lets the user pick one filter option from a list handed in by the previous page and sends the
 * choice back to that page. OnNavigatedTo takes the header image, header text, items and current
 * choice from the navigation parameters. Selecting an item returns it under "activeFilterItem"
 * through GoBackAsync, and the calling page reads it in its own OnNavigatedTo.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using NorneVia.Helpers;
using Prism.Commands;
using Prism.Navigation;
using Xamarin.Forms;

namespace NorneVia.ViewModels
{
	public class FilterPageViewModel : BaseViewModel
	{
		private ImageSource _headerImage;
		public ImageSource HeaderImage
		{
			get { return _headerImage; }
			set { SetProperty(ref _headerImage, value); }
		}

		private string _headerText;
		public string HeaderText
		{
			get { return _headerText; }
			set { SetProperty(ref _headerText, value); }
		}

		public ICommand ItemSelectedCommand { get; private set; }

		private ObservableCollection<FilterItem> _items;
		public ObservableCollection<FilterItem> Items
		{
			get { return _items; }
			set { SetProperty(ref _items, value); }
		}

		private FilterItem _selectedItem;
		public FilterItem SelectedItem
		{
			get { return _selectedItem; }
			set
			{
				// Keeps at most one IsSelected flag across Items: the first flagged item is
				// cleared before the new one is flagged. Re-selecting the same item therefore
				// clears its flag and sets it again. The flags change even when SetProperty finds
				// no change to raise.
				var previousItem = Items?.Where(x => x.IsSelected).FirstOrDefault();
				if (previousItem != null)
					previousItem.IsSelected = false;

				if (value != null)
					value.IsSelected = true;

				SetProperty(ref _selectedItem, value);
			}
		}

		public FilterPageViewModel(INavigationService navigationService)
			: base(navigationService)
		{
			ItemSelectedCommand = new DelegateCommand<FilterItem>(OnItemSelected);
		}

		public override void OnNavigatedTo(INavigationParameters parameters)
		{
			base.OnNavigatedTo(parameters);

			if (parameters.ContainsKey("headerImage"))
			{
				HeaderImage = parameters["headerImage"] as ImageSource;
			}

			if (parameters.ContainsKey("headerText"))
			{
				HeaderText = parameters["headerText"] as string;
			}

			if (parameters.ContainsKey("filterItems"))
			{
				Items = parameters["filterItems"] as ObservableCollection<FilterItem>;
			}

			// Set after Items, so the setter clears any item already flagged in the new list.
			if (parameters.ContainsKey("activeFilterItem"))
			{
				SelectedItem = parameters["activeFilterItem"] as FilterItem;
			}
		}

		private async void OnItemSelected(FilterItem item)
		{
			var navigatingParams = new NavigationParameters();
			navigatingParams.Add("activeFilterItem", item);
			await _navigationService.GoBackAsync(navigatingParams);
		}

		private async void ALLSelected(object sender, EventArgs e)
		{
			var navigatingParams = new NavigationParameters();
			navigatingParams.Add("activeFilterItem", new FilterItem { RouteFilterType = RouteFilterType.ALL, Value = null });
			await _navigationService.GoBackAsync(navigatingParams);
		}
	}
}
