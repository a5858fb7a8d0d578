/*
 * Point of interest stored in the POIs table, with coordinates, main and details image IDs, and a
 * name and description that notify bindings when changed. Type IDs, loaded images, the image flag
 * and a WelrorelAd link are Ignore members that exist only in memory. EntityId maps onto PoiId.
 */
using System;
using System.Collections.Generic;
using NorneVia.Helpers;
using Prism.Mvvm;
using SQLite;
using Xamarin.Forms;
using NorneVia.Common.Abstractions;
using NorneVia.Common.ModelContracts;

namespace NorneVia.Models
{
    [Table("POIs")]
    public class Poi : BindableBase, IPoi
    {
        /// <summary>
        /// Backing fields for the bindable properties; SetProperty raises PropertyChanged only when
        /// the new value differs from the old one.
        /// </summary>
        private string poiName, poiDescription;
        private List<int> _poiTypes;
        private ImageSource _mainImage;
        private ImageSource _detailsImage;
        private bool _hasImages;
        private WelrorelAd _welrorelAd;

        /// <summary>
        /// No AutoIncrement, so PoiId must be set before insert.
        /// </summary>
        [PrimaryKey]
        public int PoiId { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }

        public int? MainImageId { get; set; }
        public int? DetailsImageId { get; set; }

        public string PoiName { get => poiName; set => SetProperty(ref poiName, value); }
        public string PoiDescription { get => poiDescription; set => SetProperty(ref poiDescription, value); }

        /// <summary>
        /// Not a column. SetProperty compares references, so adding items to the same list raises
        /// no notification.
        /// </summary>
        [Ignore]
        public List<int> PoiTypes { get => _poiTypes; set => SetProperty(ref _poiTypes, value); }

        /// <summary>
        /// Only MainImageId is persisted; this ImageSource lives in memory for display bindings.
        /// </summary>
        [Ignore]
        public ImageSource MainImage
        {
            get => _mainImage;
            set => SetProperty(ref _mainImage, value);
        }

        [Ignore]
        public ImageSource DetailsImage
        {
            get => _detailsImage;
            set => SetProperty(ref _detailsImage, value);
        }


        [Ignore]
        public bool HasImages { get => _hasImages; set => SetProperty(ref _hasImages, value); }

        /// <summary>
        /// Exactly one of IsFakePoi and IsRealPoi is true, depending on whether WelrorelAd is set.
        /// Neither raises its own change event when WelrorelAd changes.
        /// </summary>
        [Ignore]
        public bool IsFakePoi => WelrorelAd != null;

        [Ignore]
        public bool IsRealPoi => WelrorelAd == null;

        [Ignore]
        public WelrorelAd WelrorelAd
        {
            get => _welrorelAd;
            set => SetProperty(ref _welrorelAd, value);
        }


        [Ignore]
        public byte RowState { get; set; }

        [Ignore]
        public DateTime LastModifiedDT { get; set; }


        #region IEntity
        [Ignore]
        public int EntityId { get => PoiId; set => PoiId = value; }
        #endregion
    }
}
