/*
 * Link row in PoiPoiTypes joining a point of interest to a type through PointOfInterestId and
 * PoiTypeId. A POI with three types needs three rows, each keyed by PointOfInterestPoiTypeId.
 */
using System;
using SQLite;
using NorneVia.Common.Abstractions;
using NorneVia.Common.ModelContracts;

namespace NorneVia.Models
{

    [Table("PoiPoiTypes")]
    public class PoiPoiType : IPoiPoiType
    {
        [PrimaryKey]
        public int PointOfInterestPoiTypeId { get; set; }
        public int PointOfInterestId { get; set; }
        public int PoiTypeId { get; set; }
        [Ignore]
        public byte RowState { get; set; }
        [Ignore]
        public DateTime LastModifiedDT { get; set; }



        [Ignore]
        public int EntityId { get => PointOfInterestPoiTypeId; set => PointOfInterestPoiTypeId = value; }
    }
}
