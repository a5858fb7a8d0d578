/*
 * Stores UserRouteData records in a local JSON file, taking all loading and saving behaviour from
 * the file repository base.
 */
using NorneVia.Common.Abstractions;
using NorneVia.Data.Abstractions;
using NorneVia.Data.Abstractions.RepositoryInterfaces;
using NorneVia.Helpers;
using NorneVia.Models;
using Newtonsoft.Json;

namespace NorneVia.Data.FileRepositories
{
    public class UserRouteDataFileRepo : FileDataRepositoryBase<UserRouteData>, IUserRouteDataRepository
    {
        public UserRouteDataFileRepo() : base()
        {
        }
    }
}
