/*
 * Maps a key-value row of DbIni; SQLite assigns ID on insert, and the columns are declared with
 * lengths of 128 for Item and 512 for Value.
 */
using NorneVia.Common.Abstractions;
using SQLite;

namespace NorneVia.Models
{
    [Table("DbIni")]
    public class DbIni : IIdentifiableEntity
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        [MaxLength(128)]
        public string Item { get; set; }
        [MaxLength(512)]
        public string Value { get; set; }
        [Ignore]
        public int EntityId { get => ID; set => ID = value; }
    }
}
