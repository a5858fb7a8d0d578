/*
 * Link row in NewsFeedImages pairing a news item ID with an image ID; each link has its own key in
 * ID, which EntityId exposes.
 */
using System;
using SQLite;
using NorneVia.Common.Abstractions;
using NorneVia.Common.ModelContracts;

namespace NorneVia.Models
{

    [Table("NewsFeedImages")]
    public class NewsFeedImage : INewsFeedImage
    {
        [PrimaryKey]
        public int ID { get; set; }
        public int NewsFeedId { get; set; }
        public int ImageId { get; set; }
        [Ignore]
        public byte RowState { get; set; }
        [Ignore]
        public DateTime LastModifiedDT { get; set; }



        [Ignore]
        public int EntityId { get => ID; set => ID = value; }
    }
}
