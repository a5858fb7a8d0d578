using Prism.Events;

namespace NorneVia.APIService
{
    /// <summary>
    /// Published with false when a sync starts and with true when it ends.
    /// </summary>
    public class SyncCompleteEvent : PubSubEvent<bool>
    {
    }
}
