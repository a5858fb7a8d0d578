// Stand-in for Plugin.Connectivity (not served here): NorneVia only names its namespace.
namespace Plugin.Connectivity
{
    internal static class CrossConnectivity
    {
    }
}
