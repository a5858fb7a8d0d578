/*
 * Holds one CompletedRouteId, exposed as EntityId, and carries no SQLite table or key attributes.
 */
using NorneVia.Common.Abstractions;

namespace NorneVia.Models
{
    public class UserRouteData : IIdentifiableEntity
    {
        public int CompletedRouteId { get; set; }

        public int EntityId { get => CompletedRouteId; set => CompletedRouteId = value; }
    }
}
