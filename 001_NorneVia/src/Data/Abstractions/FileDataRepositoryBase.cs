/*
 * Keeps an in-memory list of entities loaded from one JSON file in the local application data
 * folder, and rewrites the whole file after each change. Every public operation first awaits
 * EnsureInitialized, which runs Initialize once to create the file if it is missing and to
 * deserialize its contents. Reads then query the list, and writes change it before serializing the
 * full list back to disk. The list, the init flag and the init task are shared by all calls on one
 * instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using NorneVia.Common.Abstractions;
using Newtonsoft.Json;

namespace NorneVia.Data.Abstractions
{
    public abstract class FileDataRepositoryBase<T> : IDataRepository<T> where T : class, IIdentifiableEntity, new()
    {
        /// <summary>
        /// Resolved once from the platform's local application data folder, and the data file sits
        /// directly inside it.
        /// </summary>
        private readonly string _rootFolder;
        /// <summary>
        /// Set only in the constructor to one fixed name, so every derived repository reads and
        /// writes that same file.
        /// </summary>
        protected string _fileName { get; }
        private bool _IsInitialized;
        /// <summary>
        /// Null until Initialize finishes, and public methods reach it only after
        /// EnsureInitialized.
        /// </summary>
        private List<T> _DataItems;
        /// <summary>
        /// Cached Initialize task: once it is set, later callers await it instead of calling
        /// Initialize again.
        /// </summary>
        private Task _initTask;

        public FileDataRepositoryBase()
        {
            _rootFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            _fileName = "userRouteData.json";
        }


        /// <summary>
        /// Gets the list of items ordered by id
        /// </summary>
        public async Task<IEnumerable<T>> GetItems()
        {
            await EnsureInitialized().ConfigureAwait(false);

            // Sorts by EntityId on each call, and the result is a deferred ordering over the live
            // list, not a snapshot.
            return await Task.FromResult(_DataItems.OrderBy(x => x.EntityId)).ConfigureAwait(false);
        }

        /// <summary>
        /// Gets particular item with the provided id
        /// </summary>
        public async Task<T> GetItem(int id)
        {
            await EnsureInitialized().ConfigureAwait(false);
            // SingleOrDefault yields null when no item has the id, and throws
            // InvalidOperationException when more than one does.
            return await Task.FromResult(_DataItems.SingleOrDefault(x => x.EntityId == id)).ConfigureAwait(false);
        }

        /// <summary>
        /// Adds the new item
        /// </summary>
        public async Task<bool> AddItem(T item)
        {
            await EnsureInitialized().ConfigureAwait(false);

            // Appends without checking EntityId, so an id that is already present ends up stored
            // twice.
            _DataItems.Add(item);
            // The whole list is serialized and the file overwritten on every change, so the cost
            // grows with list size.
            await WriteFile(_rootFolder, _fileName, JsonConvert.SerializeObject(_DataItems)).ConfigureAwait(false);
            return true;
        }


        /// <summary>
        /// Updates the item if exists, otherwise returns false
        /// </summary>
        public async Task<bool> UpdateItem(T item)
        {
            await EnsureInitialized().ConfigureAwait(false);

            // Matches on EntityId only, and the found slot is replaced by the passed instance.
            int itemIndex = _DataItems.FindIndex(a => a.EntityId == item.EntityId);
            if (itemIndex < 0)
            {
                return false;
            }

            _DataItems[itemIndex] = item;
            await WriteFile(_rootFolder, _fileName, JsonConvert.SerializeObject(_DataItems)).ConfigureAwait(false);
            return true;
        }

        /// <summary>
        /// Removes the item
        /// </summary>
        public async Task<bool> RemoveItem(T item)
        {
            await EnsureInitialized().ConfigureAwait(false);

            // Removes every entry with that id, and returns true and rewrites the file even when
            // nothing matched.
            _DataItems.RemoveAll(c => c.EntityId == item.EntityId);
            await WriteFile(_rootFolder, _fileName, JsonConvert.SerializeObject(_DataItems)).ConfigureAwait(false);
            return true;
        }

        /// <summary>
        /// Removes the range of items
        /// </summary>
        public async Task<bool> RemoveItems(IEnumerable<T> items)
        {
            await EnsureInitialized().ConfigureAwait(false);

            foreach (var item in items)
            {
                // Null entries are skipped, and the file is written once after all removals.
                if (item == null) continue;
                _DataItems.RemoveAll(c => c.EntityId == item.EntityId);
            }

            await WriteFile(_rootFolder, _fileName, JsonConvert.SerializeObject(_DataItems)).ConfigureAwait(false);
            return true;
        }

        /// <summary>
        /// Updates or Adds the specified item
        /// </summary>
        public async Task<bool> InsertOrReplaceItem(T item)
        {
            // Update comes first, and the item is appended only when no entry has its id, so
            // either path writes the file exactly once.
            bool result = await UpdateItem(item);
            if (!result)
            {
                result = await AddItem(item);
            }

            return result;
        }

        /// <summary>
        /// Updates or Adds the specified items
        /// </summary>
        public async Task<bool> InsertOrReplaceItems(IEnumerable<T> items)
        {
            // Each non-null item goes through InsertOrReplaceItem, so the file is rewritten once
            // per item.
            foreach (var item in items)
            {
                if (item == null) continue;
                await InsertOrReplaceItem(item);
            }

            return true;
        }


        private async Task Initialize()
        {
            var path = Path.Combine(_rootFolder, _fileName);

            if (!File.Exists(path))
            {
                // File.Create returns an open stream, and disposing it at once leaves an empty
                // file that the read below can open.
                File.Create(path).Dispose();
            }

            var configText = await GetFileContents(path).ConfigureAwait(false);
            // An empty or whitespace-only file, such as one just created, becomes an empty list
            // without any deserialization attempt.
            if (string.IsNullOrWhiteSpace(configText))
            {
                _DataItems = new List<T>();
            }
            else
            {
                _DataItems = JsonConvert.DeserializeObject<List<T>>(configText);
            }

            _IsInitialized = true;
        }

        private async Task EnsureInitialized()
        {
            if (!_IsInitialized)
            {
                if (_initTask == null)
                {
                    _initTask = Initialize();
                }

                await _initTask.ConfigureAwait(false);
            }
        }

        private static async Task WriteFile(string folder, string fileName, string fileContents)
        {
            var fullFileName = Path.Combine(folder, fileName);

            // File.CreateText truncates an existing file, so the file holds only the latest
            // serialized list.
            using (var writer = File.CreateText(fullFileName))
            {
                await writer.WriteAsync(fileContents);
            }
        }

        private static async Task<string> GetFileContents(string fileName)
        {
            using (var sourceReader = File.OpenText(fileName))
            {
                return await sourceReader.ReadToEndAsync();
            }
        }
    }

}
