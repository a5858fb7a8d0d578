namespace NorneVia.APIService
{
    /// <summary>
    /// Partial fetches only what changed since the last sync; Full fetches everything.
    /// </summary>
    public enum SyncMode
    {
        Partial,
        Full
    }
}
