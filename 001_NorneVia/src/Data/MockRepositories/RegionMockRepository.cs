/*
 * Stands in for the region repository with fixed data: GetItems returns four hard-coded regions
 * with ids 1 to 4 and no image, and InsertOrReplaceItem reports success without storing anything.
 * Every other member, including the region lookups by customer and by id list, throws
 * NotImplementedException, so callers can rely only on those two methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using NorneVia.Data.Abstractions.RepositoryInterfaces;
using NorneVia.Models;

namespace NorneVia.Data.MockRepositories
{
    public class RegionMockRepository : IRegionRepository
    {
        public Task<bool> AddItem(Region item)
        {
            throw new NotImplementedException();
        }

        public Task<IEnumerable<Region>> GetCustomerRegions(int customerId)
        {
            throw new NotImplementedException();
        }

        public Task<Region> GetItem(int id)
        {
            throw new NotImplementedException();
        }

        public Task<IEnumerable<Region>> GetItems()
        {
            // A new list is built on every call, so a caller changing it does not affect later
            // results.
            return Task.FromResult(new List<Region>()
            { 
                new Region(){RegionId = 1, RegionName= "MEDVEDNICA", ImageID = null},
                new Region(){RegionId = 2, RegionName= "MEĐIMURJE", ImageID = null},
                new Region(){RegionId = 3, RegionName= "VARAŽDIN", ImageID = null},
                new Region(){RegionId = 4, RegionName= "ISTRA", ImageID = null}

            }.AsEnumerable());
        }

        public Task<IEnumerable<Region>> GetRegions(IEnumerable<int> regionIds)
        {
            throw new NotImplementedException();
        }

        public Task<bool> InsertOrReplaceItem(Region item)
        {
            // Nothing is kept, so a following GetItems still returns the same four regions.
            return Task.FromResult(true);
        }

        public Task<bool> InsertOrReplaceItems(IEnumerable<Region> items)
        {
            throw new NotImplementedException();
        }

        public Task<bool> RemoveItem(Region item)
        {
            throw new NotImplementedException();
        }

        public Task<bool> RemoveItems(IEnumerable<Region> items)
        {
            throw new NotImplementedException();
        }

        public Task<bool> UpdateItem(Region item)
        {
            throw new NotImplementedException();
        }
    }
}
