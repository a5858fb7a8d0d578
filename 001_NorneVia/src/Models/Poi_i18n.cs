/*
 * Per-language name and description for a point of interest, stored in POI_i18n; a row holds them
 * for one PoiId and LangId under its own ID key.
 */
using System;
using SQLite;
using NorneVia.Common.Abstractions;
using NorneVia.Common.ModelContracts;

namespace NorneVia.Models
{

    [Table("POI_i18n")]
    public class Poi_i18n : IPoi_i18n
    {
        [PrimaryKey]
        public int ID { get; set; }
        public int PoiId { get; set; }
        public int LangId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }

        [Ignore]
        public byte RowState { get; set; }
        [Ignore]
        public DateTime LastModifiedDT { get; set; }



        [Ignore]
        public int EntityId { get => ID; set => ID = value; }
    }
}
