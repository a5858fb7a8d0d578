/*
 * Route source stored in RouteSources with a name, two optional logo image IDs and a RegionID. The
 * logos themselves are ImageSource values kept only in memory through Ignore.
 */
using NorneVia.Common.Abstractions;
using NorneVia.Common.ModelContracts;
using SQLite;
using System;
using Xamarin.Forms;

namespace NorneVia.Models
{

    [Table("RouteSources")]
    public class RouteSource : IRouteSource
    {
        [PrimaryKey]
        public int RouteSourceId { get; set; }
        public string SourceName { get; set; }
        public int? SourceLogoId { get; set; }

        public int? SourceLogoSmallId { get; set; }

        public int RegionID { get; set; }

        /// <summary>
        /// Not in the web api dto, only used in the app.
        /// </summary>
        [Ignore]
        public ImageSource SourceLogoImage { get; set; }

        /// <summary>
        /// Like SourceLogoImage, this is set in memory for the small logo; only SourceLogoSmallId
        /// is stored.
        /// </summary>
        [Ignore]
        public ImageSource SourceLogoSmallImage { get; set; }

        [Ignore]
        public byte RowState { get; set; }

        [Ignore]
        public DateTime LastModifiedDT { get; set; }


        [Ignore]
        public int EntityId { get => RouteSourceId; set => RouteSourceId = value; }
    }

}
