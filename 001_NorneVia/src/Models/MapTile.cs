using NorneVia.Common.Abstractions;
using NorneVia.Common.ModelContracts;
using SQLite;
using System;

namespace NorneVia.Models
{
    /// <summary>
    /// Class that represents a Map Tile. Its key is built locally 
    /// as x_y_zoom; MapTileId is used as PK in local db.
    /// </summary>
    public class MapTile : IMapTile
    {
        /// <summary>
        /// No AutoIncrement here, so the id must be set before insert. Inserting a duplicate id
        /// fails on the primary key.
        /// </summary>
        [PrimaryKey]
        public int MapTileId { get; set; }

        /// <summary>
        /// Tile's positionX (=tileSize.width()) according to zoom
        /// </summary>
        public int x { get; set; }

        /// <summary>
        /// Tile's positionY (=tileSize.height()) according to zoom
        /// </summary>
        public int y { get; set; }

        /// <summary>
        /// Tile's Zoom level
        /// </summary>
        public int zoom { get; set; }

        /// <summary>
        /// Tile's downloadable URL
        /// </summary>
        public string ImageURL { get; set; }

        /// <summary>
        /// Image data saved in the database (offline image)
        /// </summary>
        public byte[] TileImage { get; set; }

        /// <summary>
        /// UQ key in db.
        /// </summary>
        [Ignore]
        public string MapTileKey
        {
            get
            {
                // For example, x=3, y=5, zoom=12 gives "3_5_12". It is computed on each read and
                // never stored, because Ignore keeps it out of the table.
                return $"{x}_{y}_{zoom}";
            }
        }

        /// <summary>
        /// Alias for MapTileId. Setting either one changes both, since they share storage.
        /// </summary>
        [Ignore]
        public int EntityId { get => MapTileId; set => MapTileId = value; }

        /// <summary>
        /// Used to manipulate the row after getting DbUpdateData, not serialized
        /// </summary>
        [Ignore]
        public byte RowState { get; set; }

        /// <summary>
        /// Ignore keeps this and RowState in memory only, so their values are lost after a reload
        /// from the database.
        /// </summary>
        [Ignore]
        public DateTime LastModifiedDT { get; set; }
    }
}
