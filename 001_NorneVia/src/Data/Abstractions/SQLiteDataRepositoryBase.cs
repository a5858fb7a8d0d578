/*
 * Maps IDataRepository calls onto a sqlite-net asynchronous connection, and creates the table for
 * T on first use. Because the connection and path are static, each entity type T shares one lazily
 * opened connection across its instances, opened with whatever path the latest constructor stored.
 * Single-row methods report success when exactly one row is affected. Bulk methods run inside one
 * transaction and compare the affected count with the number of non-null items.
 */
using NorneVia.Common.Abstractions;
using NorneVia.DeviceManagers;
using NorneVia.Helpers;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace NorneVia.Data.Abstractions
{
    public abstract class SQLiteDataRepositoryBase<T> : IDataRepository<T> where T : class, IIdentifiableEntity, new()
    {
        private bool _IsInitialized;
        /// <summary>
        /// Static in a generic class, so one field exists per entity type T rather than one for the
        /// whole app.
        /// </summary>
        private static SQLiteAsyncConnection database;
        private static string _databasePath;

        protected static SQLiteAsyncConnection Database
        {
            get
            {
                if (database == null)
                {
                    // Created on first access with the path present at that moment, and later
                    // constructor calls change _databasePath but not an already open connection.
                    database = new SQLiteAsyncConnection(_databasePath, true);
                }

                return database;
            }
        }

        public SQLiteDataRepositoryBase(ISQLite sqLite)
        {
            // Overwrites the shared path on each construction, and must run before Database is
            // first read.
            _databasePath = sqLite.GetDatabasePath();
        }

        public async Task<bool> AddItem(T item)
        {
            await EnsureInitialized().ConfigureAwait(false);
            int result = await Database.InsertAsync(item).ConfigureAwait(false);
            return result == 1;
        }

        public async Task<T> GetItem(int id)
        {
            await EnsureInitialized().ConfigureAwait(false);
            try
            {
                return await Database.GetAsync<T>(id).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // A missing row makes GetAsync throw, and this turns that failure, or any other,
                // into a logged null.
                Logger.Instance.Error(ex, "Error occured while getting item {0} with ID {1} from database", typeof(T), id);
                return null;
            }
        }

        public async Task<IEnumerable<T>> GetItems()
        {
            await EnsureInitialized().ConfigureAwait(false);
            return await Database.Table<T>().ToListAsync().ConfigureAwait(true);
        }

        public async Task<bool> RemoveItem(T item)
        {
            await EnsureInitialized().ConfigureAwait(false);
            int result = await Database.DeleteAsync(item).ConfigureAwait(false);
            return result == 1;
        }

        public async Task<bool> RemoveItems(IEnumerable<T> items)
        {
            if (items == null) return false;

            await EnsureInitialized().ConfigureAwait(false);

            int counter = 0;
            // Deferred filter: Count() at the end enumerates items again after the transaction.
            var tmpItems = items.Where(x => x != null);

            await Database.RunInTransactionAsync(tran =>
              {
                  foreach (var item in tmpItems)
                  {
                      if (item == null) continue;
                      counter += tran.Delete(item);
                  }
              });

            // For example, three non-null items with one already absent give counter 2 against a
            // count of 3, so the result is false while the two deletions stay committed.
            return counter == tmpItems.Count();
        }

        public async Task<bool> UpdateItem(T item)
        {
            await EnsureInitialized().ConfigureAwait(false);
            int result = await Database.UpdateAsync(item).ConfigureAwait(false);
            return result == 1;
        }

        public async Task<bool> InsertOrReplaceItem(T item)
        {
            await EnsureInitialized().ConfigureAwait(false);
            // InsertOrReplace replaces an existing row by primary key, so an upsert also reports
            // one affected row.
            int result = await Database.InsertOrReplaceAsync(item).ConfigureAwait(false);
            return result == 1;
        }

        public async Task<bool> InsertOrReplaceItems(IEnumerable<T> items)
        {
            if (items == null) return false;

            await EnsureInitialized().ConfigureAwait(false);

            int counter = 0;
            var tmpItems = items.Where(x => x != null);

            await Database.RunInTransactionAsync(tran =>
            {
                foreach (var item in tmpItems)
                {
                    counter += tran.InsertOrReplace(item);
                }
            });

            return counter == tmpItems.Count();
        }

        private async Task Initialize()
        {
            await Database.CreateTableAsync<T>().ConfigureAwait(false);
            _IsInitialized = true;
        }

        /// <summary>
        /// Public so that derived repositories can call it before their own queries, and with no
        /// task caching, concurrent first calls may each run CreateTableAsync, which leaves an
        /// existing table in place.
        /// </summary>
        public async Task EnsureInitialized()
        {
            if (!_IsInitialized)
            {
                await Initialize().ConfigureAwait(false);
            }
        }
    }
}
