/*
 * Link row in POIImages pairing a PoiId with an ImageId. One POI can have several such rows, each
 * with its own ID key.
 */
using System;
using SQLite;
using NorneVia.Common.Abstractions;
using NorneVia.Common.ModelContracts;

namespace NorneVia.Models
{

    [Table("POIImages")]
    public class PoiImage : IPoiImage
    {
        [PrimaryKey]
        public int ID { get; set; }
        public int PoiId { get; set; }
        public int ImageId { get; set; }
        [Ignore]
        public byte RowState { get; set; }
        [Ignore]
        public DateTime LastModifiedDT { get; set; }



        [Ignore]
        public int EntityId { get => ID; set => ID = value; }
    }

}
