/*
 * Storage for Poi rows, listed either by region id or by region and route id together.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using NorneVia.Models;

namespace NorneVia.Data.Abstractions.RepositoryInterfaces
{
    public interface IPoiRepository : IDataRepository<Poi>
    {
        Task<List<Poi>> GetRegionPois(int regionId);
        Task<List<Poi>> GetRoutePois(int regionId, int routeId);
    }
}
