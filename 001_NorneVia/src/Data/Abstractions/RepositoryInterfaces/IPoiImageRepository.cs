/*
 * Storage for PoiImage rows, with a count and a list of the rows for one Poi id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using NorneVia.Models;

namespace NorneVia.Data.Abstractions.RepositoryInterfaces
{
    public interface IPoiImageRepository : IDataRepository<PoiImage>
    {
        Task<int> GetPoiImageCount(int poiId);
        Task<List<PoiImage>> GetPoiImages(int poiId);
    }
}
