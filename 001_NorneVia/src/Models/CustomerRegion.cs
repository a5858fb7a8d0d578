/*
 * Maps a CustomerRegions row linking a customer to a region with an optional Index; the Ignore
 * members are not stored, and EntityId is an alias of the ID key.
 */
using System;
using NorneVia.Common.Abstractions;
using NorneVia.Common.ModelContracts;
using SQLite;

namespace NorneVia.Models
{
    [Table("CustomerRegions")]
    public class CustomerRegion : ICustomerRegion
    {
        [PrimaryKey]
        public int ID { get; set; }
        public int CustomerId { get; set; }
        public int RegionId { get; set; }
        public int? Index { get; set; }
        [Ignore]
        public byte RowState { get; set; }
        [Ignore]
        public DateTime LastModifiedDT { get; set; }
        [Ignore]
        public int EntityId { get => ID; set => ID = value; }
   }
}
