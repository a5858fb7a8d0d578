/*
 * Returns the regions assigned to a customer, in the order set by the customer's link rows. It
 * reads CustomerRegion first and then the Region table.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using NorneVia.Data.Abstractions;
using NorneVia.Data.Abstractions.RepositoryInterfaces;
using NorneVia.DeviceManagers;
using NorneVia.Models;

namespace NorneVia.Data.SqLiteRepositories
{
    public class RegionSQLiteRepository : SQLiteDataRepositoryBase<Region>, IRegionRepository
    {
        public RegionSQLiteRepository(ISQLite sqLite) :
            base(sqLite)
        {
        }

        public async Task<IEnumerable<Region>> GetCustomerRegions(int customerId)
        {
            await EnsureInitialized().ConfigureAwait(false);

            var customerRegions = await Database.Table<CustomerRegion>().Where(x => x.CustomerId == customerId).ToListAsync().ConfigureAwait(false);

            // A null Index sorts last through int.MaxValue. Index 2 for A, null for B and 0 for C
            // gives the ids [C, A, B].
            var customerRegionIds = customerRegions.OrderBy(x => x.Index ?? int.MaxValue).Select(x => x.RegionId).ToList();

            // IndexOf puts the regions back into the order of that id list, because the Region
            // query does not follow it.
            return (await Database.Table<Region>().Where(x => customerRegionIds.Contains(x.RegionId))
                .ToListAsync()
                .ConfigureAwait(false))
                .OrderBy(x => customerRegionIds.IndexOf(x.RegionId))
                .ToList();
        }
    }
}
