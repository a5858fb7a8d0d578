/*
 * Maps a CustomerRegionNewsFeeds row tying a news feed to a customer and region, with a nullable
 * favorite flag and index. It derives from BindableBase, but no property raises change
 * notifications. EntityId aliases the ID key and is not stored.
 */
using System;
using NorneVia.Common.Abstractions;
using NorneVia.Common.ModelContracts;
using Prism.Mvvm;
using SQLite;

namespace NorneVia.Models
{
    [Table("CustomerRegionNewsFeeds")]
    public class CustomerRegionNewsFeed : BindableBase, ICustomerRegionNewsFeed
    {

        [PrimaryKey]
        public int ID { get; set; }
        public int CustomerId { get; set; }
        public int RegionId { get; set; }
        public int NewsFeedId { get; set; }
        public bool? IsFavorite { get; set; }
        public int? FavoriteIndex { get; set; }
        
        [Ignore]
        public byte RowState { get; set; }
        [Ignore]
        public DateTime LastModifiedDT { get; set; }
        [Ignore]
        public int EntityId { get => ID; set => ID = value; }
    }

}
