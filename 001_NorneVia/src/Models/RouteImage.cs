/*
 * Link row in RouteImages pairing a RouteId with an ImageId. A route may have several such rows,
 * each keyed by its own ID.
 */
using System;
using SQLite;
using NorneVia.Common.Abstractions;
using NorneVia.Common.ModelContracts;

namespace NorneVia.Models
{

    [Table("RouteImages")]
    public class RouteImage : IRouteImage
    {
        [PrimaryKey]
        public int ID { get; set; }
        public int RouteId { get; set; }
        public int ImageId { get; set; }
        [Ignore]
        public byte RowState { get; set; }
        [Ignore]
        public DateTime LastModifiedDT { get; set; }



        [Ignore]
        public int EntityId { get => ID; set => ID = value; }
    }

}
