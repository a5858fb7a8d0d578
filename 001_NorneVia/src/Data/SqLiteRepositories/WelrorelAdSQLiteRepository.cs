/*
 * Reads WelrorelAd records from SQLite, keeping only ads whose window covers the current local
 * time: StartDate not after now, and ExpirationDate unset or later than now. Each query awaits
 * EnsureInitialized before using Database. Page lookups first resolve ad IDs through
 * WelrorelAdAppPage and then apply the same window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using NorneVia.Data.Abstractions;
using NorneVia.Data.Abstractions.RepositoryInterfaces;
using NorneVia.DeviceManagers;
using NorneVia.Models;

namespace NorneVia.Data.SqLiteRepositories
{
    public class WelrorelAdSQLiteRepository : SQLiteDataRepositoryBase<WelrorelAd>, IWelrorelAdRepository
     {
        public WelrorelAdSQLiteRepository(ISQLite sqLite): base(sqLite)
        {
        }
        public async Task<IEnumerable<WelrorelAd>> GetAllActiveAds()
         {
             // Now is captured once, so every comparison in the filter uses one instant; an ad
             // expiring exactly at now is excluded by the strict check.
             var now = DateTime.Now;
             await EnsureInitialized().ConfigureAwait(false);
             return await Database.Table<WelrorelAd>().Where(x => x.StartDate <= now && (x.ExpirationDate == null || x.ExpirationDate > now)).ToListAsync().ConfigureAwait(false);
         }
        public async Task<IEnumerable<WelrorelAd>> GetAdsForPage(int pageId)
        {
            var now = DateTime.Now;
            await EnsureInitialized().ConfigureAwait(false);
            // Page assignments live in WelrorelAdAppPage, so ad IDs are resolved first and then
            // filtered by the active window.
            var adIds = (await Database.Table<WelrorelAdAppPage>().Where(x => x.AppPageId == pageId).ToListAsync().ConfigureAwait(false))?.Select(x => x.WelrorelAdId).ToList();
            // No assignments means an empty list is returned without querying WelrorelAd.
            if (adIds == null || adIds.Count == 0)
            {
                return new List<WelrorelAd>();
            }
            // Example: page 3 maps to ads 5 and 9; if ad 9's ExpirationDate has passed, only ad 5
            // is returned.
            return await Database.Table<WelrorelAd>().Where(x => adIds.Contains(x.ID) && x.StartDate <= now && (x.ExpirationDate == null || x.ExpirationDate > now)).ToListAsync().ConfigureAwait(false);
        }
        public async Task<int> TotalAdsCount()
        {
            var now = DateTime.Now;
            await EnsureInitialized().ConfigureAwait(false);
            // Uses the same window as GetAllActiveAds, so for the same instant the count equals
            // that list's length.
            return await Database.Table<WelrorelAd>().Where(x => x.StartDate <= now && (x.ExpirationDate == null || x.ExpirationDate > now)).CountAsync().ConfigureAwait(false); ;
        }
    }
}
