/*
 * News item stored in the NewsFeeds table whose text and image fields notify bindings when
 * changed. Title, Description and ScheduleDescription are columns, while MainImage, HasImages,
 * FavoriteIndex, RowState and LastModifiedDT are marked Ignore and exist only in memory.
 */
using System;
using Prism.Mvvm;
using SQLite;
using NorneVia.Common.Abstractions;
using NorneVia.Common.ModelContracts;

namespace NorneVia.Models
{

    [Table("NewsFeeds")]
    public class NewsFeed : BindableBase, INewsFeed
    {
        private string _title;
        private string _description;
        private string _scheduleDescription;
        private string _mainImage;
        private bool _hasImages;

        /// <summary>
        /// The key has no AutoIncrement, so the ID must be set before insert; EntityId reads and
        /// writes this same value.
        /// </summary>
        [PrimaryKey]
        public int NewsFeedID { get; set; }
        public DateTime? NewsDate { get; set; }
        public int? MainImageID { get; set; }
        public DateTime ExpirationDate { get; set; }

        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }
        
        public string Description
        {
            get { return _description; }
            set { SetProperty(ref _description, value); }
        }

        public string ScheduleDescription
        {
            get { return _scheduleDescription; }
            set { SetProperty(ref _scheduleDescription, value); }
        }

        /// <summary>
        /// Only MainImageID is stored; this string lives in memory and raises change notifications
        /// for bindings.
        /// </summary>
        [Ignore]
        public string MainImage
        {
            get { return _mainImage; }
            set { SetProperty(ref _mainImage, value); }
        }
        [Ignore]
        public bool HasImages
        {
            get { return _hasImages; }
            set { SetProperty(ref _hasImages, value); }
        }

        [Ignore]
        public int? FavoriteIndex { get; set; }

        [Ignore]
        public byte RowState { get; set; }

        [Ignore]
        public DateTime LastModifiedDT { get; set; }



        [Ignore]
        public int EntityId { get => NewsFeedID; set => NewsFeedID = value; }
    }
}
