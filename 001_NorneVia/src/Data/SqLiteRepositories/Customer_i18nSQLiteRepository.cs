/*
 * Stores per-language Customer_i18n rows in SQLite and adds GetTranslation, which looks up one row
 * by customer and language after the base class has initialized the database.
 */
using System.Linq;
using System.Threading.Tasks;
using NorneVia.Data.Abstractions;
using NorneVia.Data.Abstractions.RepositoryInterfaces;
using NorneVia.DeviceManagers;
using NorneVia.Models;
using SQLite;

namespace NorneVia.Data.SqLiteRepositories
{
    public class Customer_i18nSQLiteRepository : SQLiteDataRepositoryBase<Customer_i18n>, ICustomer_i18nRepository
    {
        public Customer_i18nSQLiteRepository(ISQLite sqLite) : base(sqLite) { }

        /// <summary>
        /// Returns the first row matching both ids, or null when that customer has no text in that
        /// language.
        /// </summary>
        public async Task<Customer_i18n> GetTranslation(int customerId, int langId)
        {
            await EnsureInitialized().ConfigureAwait(false);
            return await Database.Table<Customer_i18n>().Where(x => x.CustomerID == customerId && x.LangId == langId).FirstOrDefaultAsync().ConfigureAwait(false);
        }
    }
}
