/*
 * Route stored in the Routes table, with bindable name, description and path text plus numeric
 * length, height, surface and difficulty columns. Ignore members add loaded images, flags, route
 * points, completion state and links to a WelrorelAd or NewsFeed, which IsFakeRoute reports.
 * Equality combines the ID, the text and the image IDs, while the hash uses only RouteId.
 */
using System;
using NorneVia.Common.Abstractions;
using NorneVia.Common.ModelContracts;
using NorneVia.Helpers;
using Prism.Mvvm;
using SQLite;

namespace NorneVia.Models
{
    [Table("Routes")]
    public class Route : BindableBase, IRoute, IEquatable<Route>
    {
        private string _routeName;
        private string _routeDescription;
        private string _routePath;
        private string _mainImage;
        private string _detailsImage;
        /// <summary>
        /// HasImages and HasPois start true, so a new Route reports images and POIs until false is
        /// set.
        /// </summary>
        private bool _hasImages = true;
        private bool _hasPois = true;
        private ObservableRangeCollection<RoutePoint> _routePoints;
        private bool _isRouteCompleted;

        [PrimaryKey]
        public int RouteId { get; set; }
        public string RouteName { get => _routeName; set => SetProperty(ref _routeName, value); }
        public string RouteDescription { get => _routeDescription; set => SetProperty(ref _routeDescription, value); }
        public int? EstimatedDuration { get; set; }
        public string RoutePath { get => _routePath; set => SetProperty(ref _routePath, value); }
        public int? RouteLength { get; set; }
        public int? LowestPoint { get; set; }
        public int? HighestPoint { get; set; }
        public int? TotalAscent { get; set; }
        public short? Asfalt { get; set; }
        public short? Macadam { get; set; }
        public short? SingleTrack { get; set; }
        public byte? Difficulty { get; set; }
        public int SourceId { get; set; }
        public int? MainImageId { get; set; }
        public int? DetailsImageId { get; set; }

        /// <summary>
        /// Derived, not stored: a HighestPoint of 850 and a LowestPoint of 320 give 530. If either
        /// value is null, the result is null. It is computed on each get and never notified.
        /// </summary>
        [Ignore]
        public int? Elevation
        {
            get
            {
                if (HighestPoint != null && LowestPoint != null)
                    return HighestPoint - LowestPoint;

                return null;
            }
        }

        /// <summary>
        /// Plain auto-properties without change notification, so bindings to IsFakeRoute do not
        /// update when WelrorelAd or NewsFeed is set later.
        /// </summary>
        [Ignore]
        public WelrorelAd WelrorelAd { get; set; }

        [Ignore]
        public NewsFeed NewsFeed { get; set; }

        /// <summary>
        /// True when either WelrorelAd or NewsFeed is non-null; false only when both are null.
        /// </summary>
        [Ignore]
        public bool IsFakeRoute => WelrorelAd != null || NewsFeed != null;

        [Ignore]
        public string MainImage
        {
            get { return _mainImage; }
            set { SetProperty(ref _mainImage, value); }
        }

        [Ignore]
        public string DetailsImage
        {
            get { return _detailsImage; }
            set { SetProperty(ref _detailsImage, value); }
        }

        [Ignore]
        public bool HasImages { get => _hasImages; set => SetProperty(ref _hasImages, value); }

        [Ignore]
        public bool HasPois { get => _hasPois; set => SetProperty(ref _hasPois, value); }

        /// <summary>
        /// Only replacing the collection raises PropertyChanged here; edits to its items do not
        /// pass through this setter.
        /// </summary>
        [Ignore]
        public ObservableRangeCollection<RoutePoint> RoutePoints
        {
            get => _routePoints;
            set => SetProperty(ref _routePoints, value);
        }

        [Ignore]
        public bool IsRouteCompleted
        {
            get => _isRouteCompleted;
            set => SetProperty(ref _isRouteCompleted, value);
        }

        [Ignore]
        public byte RowState { get; set; }

        [Ignore]
        public DateTime LastModifiedDT { get; set; }


        #region IEntity
        [Ignore]
        public int EntityId { get => RouteId; set => RouteId = value; }
        #endregion


        #region IEquatable
        /// <summary>
        /// Two routes are equal when they are the same object, or when they match on RouteId, name,
        /// description, path and both image IDs. Numeric and Ignore members are not compared, and a
        /// null argument returns false.
        /// </summary>
        public bool Equals(Route other)
        {
            //Check whether the compared object is null.
            if (other == null) return false;

            //Check whether the compared object references the same data.
            if (Object.ReferenceEquals(this, other)) return true;

            //Check whether the properties are equal.
            return RouteId == other.RouteId 
                && RouteName == other.RouteName 
                && RouteDescription == other.RouteDescription 
                && RoutePath == other.RoutePath 
                && MainImageId == other.MainImageId 
                && DetailsImageId == other.DetailsImageId;
        }

        /// <summary>
        /// Hashes RouteId alone, so routes that are equal under Equals share a hash. Routes with
        /// the same ID but different text also share a hash and are told apart by Equals.
        /// </summary>
        public override int GetHashCode()
        {
            //Get hash code for the RouteId
            int hashRouteId = RouteId.GetHashCode();

            //Calculate the hash code for the route.
            return hashRouteId;
        }
        #endregion
    }
}
