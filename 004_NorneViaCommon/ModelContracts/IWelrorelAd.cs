/*
 * A syncable entity that adds a Url and an ID apart from EntityId.
 */
using NorneVia.Common.Abstractions;

namespace NorneVia.Common.ModelContracts
{
    public interface IWelrorelAd : ISyncableObject
    {
        int ID { get; set; }
        string Url { get; set; }
    }
}
