/*
 * Persisted log entry holding a message, its type and timestamp, and the message, source and stack
 * trace of an exception, stored as one SQLite row.
 */
using System;
using SQLite;
using NorneVia.Common.Abstractions;
using NorneVia.Common.ModelContracts;

namespace NorneVia.Models
{
    public class LogMessage : ILogMessage
    {
        /// <summary>
        /// SQLite assigns this key on insert; EntityId reads and writes the same value.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int LogMessageId { get; set; }
        public MessageType MessageType { get; set; }
        public string Message { get; set; }
        public string ExceptionMessage { get; set; }
        public string ExceptionSource { get; set; }
        public string ExceptionStackTrace { get; set; }
        public DateTime TimeStamp { get; set; }


        [Ignore]
        public int EntityId { get => LogMessageId; set => LogMessageId = value; }
    }
}
