/*
 * Immutable record of one log call; null message and category become empty strings, and the UTC
 * timestamp is taken when the entry is constructed, not when an output writes it.
 */
using System;

namespace DrameLor.Framework.Core.Logging
{
    public readonly struct LogEntry
    {
        public LogLevel Level { get; }
        public string Message { get; }
        public string Category { get; }
        public DateTime TimestampUtc { get; }
        public Exception Exception { get; }

        public LogEntry(
            LogLevel level,
            string message,
            string category = null,
            Exception exception = null)
        {
            Level = level;
            Message = message ?? string.Empty;
            Category = category ?? string.Empty;
            TimestampUtc = DateTime.UtcNow;
            Exception = exception;
        }
    }
}
