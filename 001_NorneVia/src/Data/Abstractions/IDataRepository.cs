namespace NorneVia.Data.Abstractions
{
    /// <summary>
    /// Marks a data repository of any entity type.
    /// </summary>
    public interface IDataRepository
    {
    }
}
