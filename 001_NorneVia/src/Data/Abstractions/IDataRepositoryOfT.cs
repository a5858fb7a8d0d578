using System.Collections.Generic;
using System.Threading.Tasks;
using NorneVia.Common.Abstractions;

namespace NorneVia.Data.Abstractions
{
    /// <summary>
    /// Reads and writes the stored items of one entity type, addressed by their EntityId.
    /// </summary>
    public interface IDataRepository<T> : IDataRepository where T : class, IIdentifiableEntity, new()
    {
        Task<bool> AddItem(T item);
        Task<T> GetItem(int id);
        Task<IEnumerable<T>> GetItems();
        Task<bool> RemoveItem(T item);
        Task<bool> RemoveItems(IEnumerable<T> items);
        Task<bool> UpdateItem(T item);
        Task<bool> InsertOrReplaceItem(T item);
        Task<bool> InsertOrReplaceItems(IEnumerable<T> items);
    }
}
