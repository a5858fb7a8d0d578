/*
 * Storage for MapTile rows; GetMapTile returns one tile's bytes by zoom, x and y.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using NorneVia.Models;

namespace NorneVia.Data.Abstractions.RepositoryInterfaces
{
    public interface IMapTileRepository : IDataRepository<MapTile>
    {
        Task<byte[]> GetMapTile(int zoom, int x, int y);
    }
}
