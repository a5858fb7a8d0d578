/*
 * Link row in RegionRoutePois tying a point of interest to a route within a region through three
 * IDs. The same PoiId can therefore appear under different region and route pairs.
 */
using System;
using SQLite;
using NorneVia.Common.Abstractions;
using NorneVia.Common.ModelContracts;

namespace NorneVia.Models
{

    [Table("RegionRoutePois")]
    public class RegionRoutePoi : IRegionRoutePoi
    {
        [PrimaryKey]
        public int ID { get; set; }
        public int RegionId { get; set; }
        public int RouteId { get; set; }
        public int PoiId { get; set; }
        [Ignore]
        public byte RowState { get; set; }
        [Ignore]
        public DateTime LastModifiedDT { get; set; }



        [Ignore]
        public int EntityId { get => ID; set => ID = value; }
    }
}
