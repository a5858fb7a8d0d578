/*
 * Maps a row of the Customers table through SQLite attributes; members marked Ignore are not
 * columns. Only the two URL properties and EventImage raise change notifications, through
 * SetProperty. EntityId reads and writes CustomerId.
 */
using System;
using NorneVia.Common.Abstractions;
using NorneVia.Common.ModelContracts;
using Prism.Mvvm;
using SQLite;

namespace NorneVia.Models
{
    [Table("Customers")]
    public class Customer : BindableBase, ICustomer
    {

        [PrimaryKey]
        public int CustomerId { get ; set ; }
        public string Name { get; set ; }
        public int? EventImageId { get; set ; }

        private string _aboutUsURL;
        public string AboutUsURL { get => _aboutUsURL; set => SetProperty(ref _aboutUsURL, value); }

        private string _partnersURL;
        public string PartnersURL { get => _partnersURL; set => SetProperty(ref _partnersURL, value); }

        private string _eventImage;
        /// <summary>
        /// EventImage is not stored, so it is null on rows read from the table until set.
        /// </summary>
        [Ignore]
        public string EventImage { get => _eventImage; set => SetProperty(ref _eventImage, value); }

        [Ignore]
        public byte RowState { get; set; }
        [Ignore]
        public DateTime LastModifiedDT { get; set; }
        [Ignore]
        public int EntityId { get => CustomerId; set => CustomerId = value; }
    }

}
