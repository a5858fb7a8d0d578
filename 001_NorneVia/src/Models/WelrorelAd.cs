/*
 * Maps an ad row with optional links to a customer, region, image and association, a start date
 * and an optional expiration date. Only MainImage raises change notifications. MainImage and the
 * other Ignore members are not stored, and EntityId aliases ID.
 */
using System;
using System.ComponentModel;
using NorneVia.Common.Abstractions;
using NorneVia.Common.ModelContracts;
using Prism.Mvvm;
using SQLite;
using Xamarin.Forms;

namespace NorneVia.Models
{
    /// <summary>
    /// Stored in table "WelrorelAds". ID has no AutoIncrement, so it must be set before insert, and
    /// inserting an existing ID fails on the key.
    /// </summary>
    [Table("WelrorelAds")]
    public class WelrorelAd : BindableBase, IWelrorelAd
    {
        [PrimaryKey]
        public int ID { get; set; }
        public int? CustomerId { get; set; }
        public int? RegionId { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public int? ImageId { get; set; }

        public string Url { get; set; }
        
        public int? Index { get; set; }

        public int? AssociationId { get; set; }
        public string AssociationRefId { get; set; }
        /// <summary>
        /// StartDate is not nullable, so an ad whose StartDate is never set is stored with
        /// DateTime.MinValue.
        /// </summary>
        public DateTime StartDate { get; set; }
        public DateTime? ExpirationDate { get; set; }
        public string ScheduleDescription { get; set; }

        private string _mainImage;
        /// <summary>
        /// MainImage is not a column, so it stays null on loaded rows until it is filled.
        /// SetProperty then updates any bound views.
        /// </summary>
        [Ignore]
        public string MainImage { get => _mainImage; set => SetProperty(ref _mainImage, value); }

        [Ignore]
        public byte RowState { get; set; }
        [Ignore]
        public DateTime LastModifiedDT { get; set; }
        [Ignore]
        public int EntityId { get => ID; set => ID = value; }
    }

}
