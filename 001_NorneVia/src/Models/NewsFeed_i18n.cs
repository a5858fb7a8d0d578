/*
 * Per-language text for a news item: a row in NewsFeed_i18n holds the title, description and
 * schedule text for one NewsFeedId and LangId, keyed by its own ID.
 */
using System;
using SQLite;
using NorneVia.Common.Abstractions;
using NorneVia.Common.ModelContracts;

namespace NorneVia.Models
{

    [Table("NewsFeed_i18n")]
    public class NewsFeed_i18n : INewsFeed_i18n
    {
        [PrimaryKey]
        public int ID { get; set; }
        public int NewsFeedId { get; set; }
        public int LangId { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string ScheduleDescription { get; set; }

        [Ignore]
        public byte RowState { get; set; }
        [Ignore]
        public DateTime LastModifiedDT { get; set; }



        [Ignore]
        public int EntityId { get => ID; set => ID = value; }
    }
}
