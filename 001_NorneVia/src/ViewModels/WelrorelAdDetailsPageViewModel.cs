/*
 * Shows one welrorel ad, with an optional link to the route, point of interest or news feed entry
 * it is associated with. The ad arrives as an object in the "welrorelAd" parameter or is loaded by
 * "welrorelAdId"; with neither, the page navigates straight back. Setting WelrorelAd decides
 * whether a link exists and which icon it uses. The main image and link text are then filled in,
 * and the association command opens the matching details page with the reference id.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using NorneVia.Data.Abstractions.RepositoryInterfaces;
using NorneVia.Helpers;
using NorneVia.Localization;
using NorneVia.Models;
using NorneVia.Views;
using Prism.Commands;
using Prism.Navigation;

namespace NorneVia.ViewModels
{
	public class WelrorelAdDetailsPageViewModel : BaseViewModel
	{
		private readonly IWelrorelAdRepository _welrorelAdRepo;
		private readonly IImageRepository _imageRepo;

		public ICommand ShowWelrorelAdAssociation { get; private set; }

		private WelrorelAd _welrorelAd;
		public WelrorelAd WelrorelAd
		{
			get { return _welrorelAd; }
			set
			{
				SetProperty(ref _welrorelAd, value);
				// AssociationRefId alone decides whether the link is shown, and AssociationId
				// alone picks the icon. A null ad or an AssociationId matching none of the three
				// kinds leaves AssociationImage at its previous value.
				WelrorelAdHasAssociation = _welrorelAd?.AssociationRefId != null;

				if (_welrorelAd?.AssociationId != null)
				{
					if (_welrorelAd.AssociationId == Settings.WelrorelAdAssociations.Route)
					{
						AssociationImage = "assocRoute.png";
					}
					else if (_welrorelAd.AssociationId == Settings.WelrorelAdAssociations.Poi)
					{
						AssociationImage = "assocPOI.png";
					}
					else if (_welrorelAd.AssociationId == Settings.WelrorelAdAssociations.Newsfeed)
					{
						AssociationImage = "assocEvent.png";
					}
				}
			}
		}

		private bool _welrorelAdHasAssociation;
		public bool WelrorelAdHasAssociation
		{
			get { return _welrorelAdHasAssociation; }
			set { SetProperty(ref _welrorelAdHasAssociation, value); }
		}

		private string _goToAssociationText;
		public string GoToAssociationText
		{
			get { return _goToAssociationText; }
			set { SetProperty(ref _goToAssociationText, value); }
		}

		private string _associationImage;
		public string AssociationImage
		{
			get { return _associationImage; }
			set { SetProperty(ref _associationImage, value); }
		}

		public WelrorelAdDetailsPageViewModel(INavigationService navigationService, IWelrorelAdRepository welrorelAdRepo, IImageRepository imageRepo)
			: base(navigationService)
		{
			_welrorelAdRepo = welrorelAdRepo;
			_imageRepo = imageRepo;
			ShowWelrorelAdAssociation = new DelegateCommand(OnShowWelrorelAdAssociation);
		}

		public override async void OnNavigatedTo(INavigationParameters parameters)
		{
			base.OnNavigatedTo(parameters);

			if (parameters.ContainsKey("welrorelAd"))
			{
				WelrorelAd = parameters["welrorelAd"] as WelrorelAd;
			}

			// The id is parsed from the parameter's string form, so both an int 42 and the string
			// "42" work. This lookup is skipped whenever an ad object was passed in.
			if (WelrorelAd == null && parameters.ContainsKey("welrorelAdId") && int.TryParse(parameters["welrorelAdId"].ToString(), out int welrorelAdId))
			{
				WelrorelAd = await _welrorelAdRepo.GetItem(welrorelAdId);
			}

			if (WelrorelAd == null)
			{
				await _navigationService.GoBackAsync();
				return;
			}

			// The image load and the label text run together. Both need WelrorelAd to be non-null,
			// which the check above ensures.
			await Task.WhenAll(LoadMainImage(), Translate());
		}

		private async Task Translate()
		{
			// Cleared first, so an AssociationId matching none of the three kinds gives an empty
			// label, not text left over from an earlier ad.
			GoToAssociationText = string.Empty;

			if (WelrorelAd.AssociationId == Settings.WelrorelAdAssociations.Route)
			{
				GoToAssociationText = AppRes.WelrorelAdAssocViewRoute;
			}
			else if (WelrorelAd.AssociationId == Settings.WelrorelAdAssociations.Poi)
			{
				GoToAssociationText = AppRes.WelrorelAdAssocViewPoi;
			}
			else if (WelrorelAd.AssociationId == Settings.WelrorelAdAssociations.Newsfeed)
			{
				GoToAssociationText = AppRes.WelrorelAdAssocViewNewsFeed;
			}
		}

		public override void OnNavigatedFrom(INavigationParameters parameters)
		{
			base.OnNavigatedFrom(parameters);
		}

		private async Task LoadMainImage()
		{
			if (WelrorelAd == null)
			{
				return;
			}

			// Fetches the URL only when the ad has an image id and no image is loaded yet. An ad
			// passed in from the list page with its image already set is therefore not fetched
			// again.
			if (WelrorelAd.ImageId.HasValue && WelrorelAd.MainImage == null)
			{
				try
				{
					WelrorelAd.MainImage = await _imageRepo.GetImageUrl(WelrorelAd.ImageId.Value);
				}
				catch (Exception ex)
				{
					Logger.Instance.Error(ex, "Exception occured while binding route image {0}", WelrorelAd.ImageId);
				}
			}
		}

		private async void OnShowWelrorelAdAssociation()
		{
			if (WelrorelAd == null)
			{
				return;
			}

			// A null or whitespace reference id leaves nothing to navigate to.
			if (string.IsNullOrWhiteSpace(WelrorelAd.AssociationRefId))
			{
				return;
			}

			try
			{
				// Each kind passes AssociationRefId as a string under its own parameter key. An
				// AssociationId matching none of them does nothing.
				if (WelrorelAd.AssociationId == Settings.WelrorelAdAssociations.Route)
				{
					var navigationParams = new NavigationParameters();
					navigationParams.Add("routeId", WelrorelAd.AssociationRefId);
					await _navigationService.NavigateAsync(nameof(RouteDetailsPage), navigationParams);
				}
				else if (WelrorelAd.AssociationId == Settings.WelrorelAdAssociations.Poi)
				{
					var navigationParams = new NavigationParameters();
					navigationParams.Add("poiId", WelrorelAd.AssociationRefId);
					await _navigationService.NavigateAsync(nameof(PoiDetailsPage), navigationParams);
				}
				else if (WelrorelAd.AssociationId == Settings.WelrorelAdAssociations.Newsfeed)
				{
					var navigationParams = new NavigationParameters();
					navigationParams.Add("newsFeedId", WelrorelAd.AssociationRefId);
					await _navigationService.NavigateAsync(nameof(NewsFeedDetailsPage), navigationParams);
				}
			}
			catch (Exception ex)
			{
				Logger.Instance.Error(ex, "Exception occured while getting news feed images");
			}
		}
	}
}
