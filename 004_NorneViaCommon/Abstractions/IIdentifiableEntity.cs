namespace NorneVia.Common.Abstractions
{
    /// <summary>
    /// An entity addressed by one integer key, whatever its own key column is called.
    /// </summary>
    public interface IIdentifiableEntity
    {
        int EntityId { get; set; }
    }
}
