/*
 * Region stored in the Regions table with a name, title, description and four optional image IDs.
 * Loaded images, the route count and a WelrorelAd link are Ignore members that notify bindings
 * through SetProperty. The three Thumb properties instead build an embedded-resource image source
 * from an image ID on every read. Only the ID columns reach the database, so the image strings are
 * empty after a load until they are assigned again.
 */
using System;
using NorneVia.Common.Abstractions;
using NorneVia.Common.ModelContracts;
using NorneVia.Helpers;
using FFImageLoading.Forms;
using Prism.Mvvm;
using SQLite;

namespace NorneVia.Models
{
    [Table("Regions")]
    public class Region : BindableBase, IRegion
    {
        private string _mainImage;
        private string _detailsImage;
        private string _mapImage;
        private string _miniMapImage;
        private int _routeCount;
        private WelrorelAd _welrorelAd;

        [PrimaryKey]
        public int RegionId { get; set; }
        public string RegionName { get; set; }
        public string RegionTitle { get; set; }
        public string RegionDescription { get; set; }
        public int? ImageID { get; set; }
        public int? DetailsImageID { get; set; }
        public int? MapImageID { get; set; }
        public int? MiniMapImageID { get; set; }


        [Ignore]
        public string MainImage
        {
            get { return _mainImage; }
            set { SetProperty(ref _mainImage, value); }
        }

        [Ignore]
        public EmbeddedResourceImageSource MainImageThumb
        {
            get { return new EmbeddedResourceImageSource(new Uri($"resource://NorneVia.EmbededResources.thumb_{ImageID}.jpg")); }
        }

        [Ignore]
        public string DetailsImage
        {
            get { return _detailsImage; }
            set { SetProperty(ref _detailsImage, value); }
        }

        [Ignore]
        public EmbeddedResourceImageSource DetailsImageThumb
        {
            // Uses the same naming as MainImageThumb, but takes the number from DetailsImageID.
            get { return new EmbeddedResourceImageSource(new Uri($"resource://NorneVia.EmbededResources.thumb_{DetailsImageID}.jpg")); }
        }

        [Ignore]
        public string MapImage
        {
            get { return _mapImage; }
            set { SetProperty(ref _mapImage, value); }
        }

        [Ignore]
        public string MiniMapImage
        {
            get { return _miniMapImage; }
            set { SetProperty(ref _miniMapImage, value); }
        }

        [Ignore]
        public EmbeddedResourceImageSource MapImageThumb
        {
            // Uses the same naming as MainImageThumb, but takes the number from MapImageID;
            // MiniMapImageID has no thumb property.
            get { return new EmbeddedResourceImageSource(new Uri($"resource://NorneVia.EmbededResources.thumb_{MapImageID}.jpg")); }
        }

        /// <summary>
        /// Not stored; it holds whatever count is assigned and notifies bindings when that count
        /// changes.
        /// </summary>
        [Ignore]
        public int RouteCount
        {
            get { return _routeCount; }
            set { SetProperty(ref _routeCount, value); }
        }

        /// <summary>
        /// True when this list entry carries an ad instead of region data. IsRealRegion is always
        /// its opposite.
        /// </summary>
        [Ignore]
        public bool IsFakeRegion => WelrorelAd != null;

        [Ignore]
        public bool IsRealRegion => WelrorelAd == null;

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
        public int EntityId { get => RegionId; set => RegionId = value; }
        #endregion
    }
}
