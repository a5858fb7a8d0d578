/*
 * One point of a route's track in RoutePoints. RouteId and PointIndex place it in the sequence,
 * and it also holds latitude, longitude and an optional height and distance.
 */
using System;
using Prism.Mvvm;
using SQLite;
using NorneVia.Common.Abstractions;
using NorneVia.Common.ModelContracts;

namespace NorneVia.Models
{
    [Table("RoutePoints")]
    public class RoutePoint : IRoutePoint
    {
        /// <summary>
        /// The key has no AutoIncrement, so RoutePointId must be set before insert; EntityId reads
        /// and writes it.
        /// </summary>
        [PrimaryKey]
        public int RoutePointId { get; set; }
        public int RouteId { get; set; }
        public int PointIndex { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public int? Height { get; set; }
        public int? Distance { get; set; }


        #region [Ignore]
        [Ignore]
        public byte RowState { get; set; }

        [Ignore]
        public DateTime LastModifiedDT { get; set; }


        [Ignore]
        public int EntityId { get => RoutePointId; set => RoutePointId = value; }
        #endregion

    }
}
