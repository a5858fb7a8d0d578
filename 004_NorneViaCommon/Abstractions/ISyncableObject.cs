using System;

namespace NorneVia.Common.Abstractions
{
    /// <summary>
    /// An entity that the web API serves and the sync keeps current; RowState holds the values of
    /// Settings.RowState (1 active, 2 suspended, 3 deleted).
    /// </summary>
    public interface ISyncableObject : IIdentifiableEntity
    {
        byte RowState { get; set; }
        DateTime LastModifiedDT { get; set; }
    }
}
