/*
 * Stored map layer entry with a name, source and enabled flag, keyed by a caller-supplied ID.
 */
using SQLite;

namespace NorneVia.Models
{
    public class MapLayerType
    {
        [PrimaryKey]
        public int MapLayerId { get; set; }
        public string LayerName { get; set; }
        public string LayerSource { get; set; }
        public bool IsEnabled { get; set; }
    }
}
