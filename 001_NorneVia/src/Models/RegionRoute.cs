/*
 * Link row in RegionRoutes pairing a RegionId with a RouteId under its own RegionRouteId key. Its
 * nullable Index column may be left empty.
 */
using System;
using SQLite;
using NorneVia.Common.Abstractions;
using NorneVia.Common.ModelContracts;

namespace NorneVia.Models
{

    [Table("RegionRoutes")]
    public class RegionRoute : IRegionRoute
    {
        [PrimaryKey]
        public int RegionRouteId { get; set; }
        public int RegionId { get; set; }
        public int RouteId { get; set; }
        public int? Index { get; set; }
        [Ignore]
        public byte RowState { get; set; }
        [Ignore]
        public DateTime LastModifiedDT { get; set; }



        [Ignore]
        public int EntityId { get => RegionRouteId; set => RegionRouteId = value; }
    }
}
