/*
 * Storage for Image rows, with look-ups from image ids to URLs, either one id or a batch.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using NorneVia.Models;

namespace NorneVia.Data.Abstractions.RepositoryInterfaces
{
    public interface IImageRepository : IDataRepository<Image>
    {
        Task<IEnumerable<string>> GetImageUrls(IEnumerable<int> images);
        Task<string> GetImageUrl(int imageId);
    }
}
