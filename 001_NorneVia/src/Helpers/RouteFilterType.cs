/*
 * Route filter kinds with explicit int values 0 to 4, ALL last.
 */
namespace NorneVia.Helpers
{
    public enum RouteFilterType : int
    {
        DISTANCE = 0,
        DIFFICULTY = 1,
        SOURCE = 2,
        POI = 3,
        ALL = 4,
    }
}
