/*
 * Treats the DbIni table as a string key/value store, where Item is the key and Value is the text.
 * GetDateTimeValue and GetIntValue both read through GetValue and turn a missing, blank or
 * unparsable value into null. UpdateValue changes an existing row or creates one, so repeated
 * calls keep one row per item.
 */
using NorneVia.Data.Abstractions;
using NorneVia.Data.Abstractions.RepositoryInterfaces;
using NorneVia.DeviceManagers;
using NorneVia.Models;
using System;
using System.Threading.Tasks;

namespace NorneVia.Data.SqLiteRepositories
{
    public class DbIniSQLiteRepository : SQLiteDataRepositoryBase<DbIni>, IDbIniRepository
    {
        public DbIniSQLiteRepository(ISQLite sqLite) : base(sqLite) { }

        public async Task<DateTime?> GetDateTimeValue(string item)
        {
            string val = await GetValue(item).ConfigureAwait(false);
            // Whitespace-only text and unparsable text both give null. DateTime.TryParse uses the
            // current culture, so the same stored string can parse differently on other devices.
            return !string.IsNullOrWhiteSpace(val) && DateTime.TryParse(val, out DateTime retVal) ? retVal : (DateTime?)null;
        }

        public async Task<int?> GetIntValue(string item)
        {
            string val = await GetValue(item).ConfigureAwait(false);
            // "42" gives 42, while "4.2", "abc" or a missing item gives null.
            return !string.IsNullOrWhiteSpace(val) && Int32.TryParse(val, out int retVal) ? retVal : (int?)null;
        }

        public async Task<string> GetValue(string item)
        {
            await EnsureInitialized().ConfigureAwait(false);
            var data = await Database.Table<DbIni>().Where(x => x.Item == item).FirstOrDefaultAsync().ConfigureAwait(false);
            return data?.Value;
        }

        public async Task UpdateValue(string item, string value)
        {
            await EnsureInitialized().ConfigureAwait(false);
            var data = await Database.Table<DbIni>().Where(x => x.Item == item).FirstOrDefaultAsync().ConfigureAwait(false);
            // When no row exists for the key, a new one is created, so the later call writes an
            // insert instead of an update.
            if (data == null)
                data = new DbIni { Item = item };
            data.Value = value;

            await InsertOrReplaceItem(data).ConfigureAwait(false);
        }
    }
}
