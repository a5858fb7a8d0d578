/*
 * Per-language text for a route: a row in Route_i18n holds the name, description and path text for
 * one RouteId and LangId, matching Route's text fields.
 */
using System;
using SQLite;
using NorneVia.Common.Abstractions;
using NorneVia.Common.ModelContracts;

namespace NorneVia.Models
{

    [Table("Route_i18n")]
    public class Route_i18n : IRoute_i18n
    {
        [PrimaryKey]
        public int ID { get; set; }
        public int RouteId { get; set; }
        public int LangId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string RoutePath { get; set; }
        [Ignore]
        public byte RowState { get; set; }
        [Ignore]
        public DateTime LastModifiedDT { get; set; }



        [Ignore]
        public int EntityId { get => ID; set => ID = value; }
    }

}
