/*
 * Maps a WelrorelAdAppPages row linking an ad, by WelrorelAdId, to an app page; EntityId aliases
 * the ID key, and the Ignore members are not stored.
 */
using System;
using NorneVia.Common.Abstractions;
using NorneVia.Common.ModelContracts;
using Prism.Mvvm;
using SQLite;

namespace NorneVia.Models
{
    [Table("WelrorelAdAppPages")]
    public class WelrorelAdAppPage : BindableBase, IWelrorelAdAppPage
    {
        [PrimaryKey]
        public int ID { get; set; }
        public int WelrorelAdId { get; set; }
        public int AppPageId { get; set; }
       

        [Ignore]
        public byte RowState { get; set; }
        [Ignore]
        public DateTime LastModifiedDT { get; set; }
        [Ignore]
        public int EntityId { get => ID; set => ID = value; }
    }

}
