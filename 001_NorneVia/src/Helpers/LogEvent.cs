/*
 * Prism pub-sub event carrying a LogMessage, which Logger publishes to subscribers.
 */
using NorneVia.Models;
using Prism.Events;

namespace NorneVia.Helpers
{
    public class LogEvent : PubSubEvent<LogMessage>
    {
    }
}
