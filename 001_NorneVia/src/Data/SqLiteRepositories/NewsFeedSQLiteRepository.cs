/*
 * Reads news items, their image IDs and featured items for one customer from a local SQLite store.
 * Each method awaits EnsureInitialized before using Database. The customer's news IDs come from
 * CustomerRegionNewsFeed rows, and the active queries keep only those items whose ExpirationDate
 * is null or later than the local time read on entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using NorneVia.Data.Abstractions;
using NorneVia.Data.Abstractions.RepositoryInterfaces;
using NorneVia.DeviceManagers;
using NorneVia.Models;
using Xamarin.Forms;

namespace NorneVia.Data.SqLiteRepositories
{
	public class NewsFeedSQLiteRepository : SQLiteDataRepositoryBase<NewsFeed>, INewsFeedRepository
	{
		public NewsFeedSQLiteRepository(ISQLite sqLite) : base(sqLite)
		{ }

		public async Task<IEnumerable<NewsFeed>> GetActiveNewsFeed(int customerId)
		{
			// The time is read once, so every row is compared with the same instant; an item
			// expiring exactly at now counts as expired because the test is strictly greater.
			var now = DateTime.Now;
			await EnsureInitialized().ConfigureAwait(false);
			// The IDs arrive as a materialised list for the Contains test below; an empty list
			// matches no news rows.
			var customerNewsFeedIds = await GetCustomerNewsFeedIds(customerId);
			return await Database.Table<NewsFeed>().Where(x=>customerNewsFeedIds.Contains(x.NewsFeedID)&&(x.ExpirationDate==null||x.ExpirationDate>now)).ToListAsync().ConfigureAwait(false);
		}

		public async Task<int> GetActiveNewsFeedCount(int customerId)
		{
			// Applies the same filter as GetActiveNewsFeed, but counts in the database instead of
			// loading rows.
			var now = DateTime.Now;
			await EnsureInitialized().ConfigureAwait(false);
			var customerNewsFeedIds = await GetCustomerNewsFeedIds(customerId);
			return await Database.Table<NewsFeed>().Where(x => customerNewsFeedIds.Contains(x.NewsFeedID) && (x.ExpirationDate == null || x.ExpirationDate > now)).CountAsync().ConfigureAwait(false);
		}

		private async Task<IEnumerable<int>> GetCustomerNewsFeedIds(int customerId)
		{
			await EnsureInitialized().ConfigureAwait(false);
			// The customer filter runs in SQL, while the projection to NewsFeedId runs in memory;
			// a news item linked in several regions appears more than once.
			return (await Database.Table<CustomerRegionNewsFeed>().Where(x=>x.CustomerId==customerId).ToListAsync().ConfigureAwait(false)).Select(x => x.NewsFeedId).ToList();
		}

		public async Task<int> GetNewsFeedImageCount(int newsFeedID)
		{
			await EnsureInitialized().ConfigureAwait(false);
			return await Database.Table<NewsFeedImage>().Where(x=>x.NewsFeedId==newsFeedID).CountAsync().ConfigureAwait(false);
		}


		public async Task<IEnumerable<int>> GetNewsFeedImageIds(int newsFeedId)
		{
			await EnsureInitialized().ConfigureAwait(false);
			return (await Database.Table<NewsFeedImage>().Where(x=>x.NewsFeedId==newsFeedId).ToListAsync().ConfigureAwait(false)).Select(x => x.ImageId).ToList();
		}




		public async Task<IEnumerable<NewsFeed>> GetFeaturedNewsFeed(int customerId, int? regionId)
		{
			var now = DateTime.Now;
			await EnsureInitialized().ConfigureAwait(false);
			var newsFeedList = new List<NewsFeed>();
			// With regionId null, every region matches (sqlite-net reads the flag, not a member of a
			// null value), and a news item featured in several regions is kept once, with its lowest
			// index.
			bool allRegions = !regionId.HasValue;
			// For example, rows (news 7, index 3) and (news 7, index 1) give the entry {7: 1}.
			var favoriteIndexes = (await Database.Table<CustomerRegionNewsFeed>().Where(x =>
				x.CustomerId == customerId && (allRegions || x.RegionId == regionId) &&
				x.IsFavorite == true && x.FavoriteIndex>=0).ToListAsync().ConfigureAwait(false)).GroupBy(x=>x.NewsFeedId).ToDictionary(x=>x.Key,x=>x.Min(y=>y.FavoriteIndex));
			var favoriteNewsFeedIds = favoriteIndexes?.Keys.ToList();
			// With no featured rows, the empty list returns without querying NewsFeed.
			if (favoriteNewsFeedIds==null||favoriteNewsFeedIds.Count()==0)
			{
				return newsFeedList;
			}

			newsFeedList = await Database.Table<NewsFeed>().Where(x => favoriteNewsFeedIds.Contains(x.NewsFeedID) && (x.ExpirationDate == null || x.ExpirationDate > now)).ToListAsync().ConfigureAwait(false);
			foreach (var newsFeed in newsFeedList)
			{
				// Each loaded NewsFeedID came from the dictionary keys, so the lookup finds an
				// entry; the list is not sorted by this index.
				newsFeed.FavoriteIndex = favoriteIndexes[newsFeed.NewsFeedID];
			}
			return newsFeedList;
		}
	}
}
