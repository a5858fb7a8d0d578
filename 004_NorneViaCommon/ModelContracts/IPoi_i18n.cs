/*
 * Marker contract: a syncable entity with key, RowState and LastModifiedDT, nothing more.
 */
using NorneVia.Common.Abstractions;

namespace NorneVia.Common.ModelContracts
{
    public interface IPoi_i18n : ISyncableObject
    {
    }
}
