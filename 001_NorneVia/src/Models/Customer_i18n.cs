/*
 * Maps a Customer_i18n row holding AboutUsURL and PartnersURL for one customer and language pair.
 * The ID key has no AutoIncrement; EntityId aliases it and is not a column.
 */
using System;
using NorneVia.Common.Abstractions;
using NorneVia.Common.ModelContracts;
using SQLite;

namespace NorneVia.Models
{
    [Table("Customer_i18n")]
    public class Customer_i18n : ICustomer_i18n
    {
        [PrimaryKey]
        public int ID { get; set; }
        public int CustomerID { get; set; }
        public int LangId { get; set; }
        public string AboutUsURL { get; set; }
        public string PartnersURL { get; set; }

        [Ignore]
        public byte RowState { get; set; }
        [Ignore]
        public DateTime LastModifiedDT { get; set; }
        [Ignore]
        public int EntityId { get => ID; set => ID = value; }
    }
}
