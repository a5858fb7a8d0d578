/*
 * Maps an Images row with a name, thumbnail and image URLs, and optional coordinates. ImageSource
 * holds a Xamarin.Forms image for display only. Like RowState, LastModifiedDT and EntityId, it is
 * not stored. EntityId aliases ImageId.
 */
using System;
using NorneVia.Common.Abstractions;
using NorneVia.Common.ModelContracts;
using SQLite;
using Xamarin.Forms;

namespace NorneVia.Models
{
    [Table("Images")]
    public class Image : IImage
    {
        [PrimaryKey]
        public int ImageId { get; set; }
        public string Name { get; set; }
        public string ThumbnailUrl { get; set; }
        public string ImageUrl { get; set; }
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }
        
        [Ignore]
        public ImageSource ImageSource { get; set; }

        [Ignore]
        public byte RowState { get; set; }
        [Ignore]
        public DateTime LastModifiedDT { get; set; }
        [Ignore]
        public int EntityId { get => ImageId; set => ImageId = value; }
    }

}
