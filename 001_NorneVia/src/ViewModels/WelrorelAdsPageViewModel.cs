/*
 * Lists the active welrorel ads and opens the details page for a tapped ad, passing the ad object
 * itself so that page needs no second lookup. Arrival and each completed sync run RefreshData.
 * RefreshData fetches ads only while the list is null or empty, then loads any missing image URLs.
 */
using System;
using System.Threading.Tasks;
using NorneVia.Data.Abstractions.RepositoryInterfaces;
using NorneVia.Helpers;
using NorneVia.Models;
using NorneVia.Views;
using Prism.Commands;
using Prism.Navigation;

namespace NorneVia.ViewModels
{
	public class WelrorelAdsPageViewModel : BaseViewModel
	{
		private readonly IWelrorelAdRepository _welrorelAdRepo;
		private readonly IImageRepository _imageRepo;
		private ObservableRangeCollection<WelrorelAd> _welrorelAds;
		private DelegateCommand<WelrorelAd> _welrorelAdSelectedCommand;

		public ObservableRangeCollection<WelrorelAd> WelrorelAds
		{
			get { return _welrorelAds; }
			set { SetProperty(ref _welrorelAds, value); }
		}

		public DelegateCommand<WelrorelAd> WelrorelAdSelectedCommand => _welrorelAdSelectedCommand ?? (_welrorelAdSelectedCommand = new DelegateCommand<WelrorelAd>(OnWelrorelAdSelected));

		public WelrorelAdsPageViewModel(INavigationService navigationService, IWelrorelAdRepository welrorelAdRepo, IImageRepository imageRepo)
			: base(navigationService)
		{
			_welrorelAdRepo = welrorelAdRepo;
			_imageRepo = imageRepo;
		}

		public override async void OnNavigatedTo(INavigationParameters parameters)
		{
			base.OnNavigatedTo(parameters);

			if (parameters.ContainsKey("regionId"))
			{
				RegionId = parameters["regionId"] as int?;
			}

			await RefreshData();
		}

		public override void OnNavigatedFrom(INavigationParameters parameters)
		{
			base.OnNavigatedFrom(parameters);
		}

		private async void OnWelrorelAdSelected(WelrorelAd welrorelAd)
		{
			if (welrorelAd == null)
			{
				return;
			}

			try
			{
				var navigationParams = new NavigationParameters();
				navigationParams.Add("welrorelAd", welrorelAd);
				await _navigationService.NavigateAsync(nameof(WelrorelAdDetailsPage), navigationParams);
			}
			catch (Exception ex)
			{
				Logger.Instance.Error(ex, "Exception occured while trying to open welrorel ad details page");
			}
		}

		protected override async Task RefreshData()
		{
			// The repository is queried only when nothing is loaded. A list filled on an earlier
			// visit or sync is kept as it is, and only its missing images are tried again.
			if (WelrorelAds == null || WelrorelAds.Count == 0)
			{
				var welrorelAds = await _welrorelAdRepo.GetAllActiveAds();
				WelrorelAds = new ObservableRangeCollection<WelrorelAd>(welrorelAds);
			}

			await LoadImages();
		}

		private async Task LoadImages()
		{
			if (WelrorelAds == null)
			{
				return;
			}

			// Images are fetched one at a time in list order. An ad whose fetch fails keeps a null
			// MainImage and is tried again on the next RefreshData, while the rest of the list
			// carries on.
			for (int i = 0; i < WelrorelAds.Count; i++)
			{
				var welrorelAd = WelrorelAds[i];
				if (welrorelAd == null)
				{
					continue;
				}

				if (welrorelAd.ImageId.HasValue && welrorelAd.MainImage == null)
				{
					try
					{
						welrorelAd.MainImage = await _imageRepo.GetImageUrl(welrorelAd.ImageId.Value);
					}
					catch (Exception ex)
					{
						Logger.Instance.Error(ex, "Exception occured while binding add image {0}", welrorelAd.ImageId.Value);
					}
				}
			}
		}
	}
}
