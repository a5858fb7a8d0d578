namespace NorneVia.Common.ModelContracts
{
    /// <summary>
    /// Ordered by severity, so a level compares at or above a minimum.
    /// </summary>
    public enum MessageType
    {
        Debug,
        Info,
        Warning,
        Error
    }
}
