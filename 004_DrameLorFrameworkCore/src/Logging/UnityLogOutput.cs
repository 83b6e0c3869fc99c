/*
 * Formats a log entry as a bracketed category prefix plus the message and sends it to the Unity
 * console at the matching severity.
 */
using System;
using UnityEngine;

namespace DrameLor.Framework.Core.Logging
{
    public sealed class UnityLogOutput : ILogOutput
    {
        public void Write(LogEntry entry)
        {
            // A blank category falls back to the Framework prefix; e.g. category Net and message
            // Hi give "[Net] Hi".
            string categoryPrefix =
                string.IsNullOrWhiteSpace(entry.Category)
                    ? "[Framework]"
                    : $"[{entry.Category}]";

            string message = $"{categoryPrefix} {entry.Message}";

            if (entry.Exception != null)
            {
                // Only the exception's type name and message are appended, not its stack trace.
                message += $"\n{entry.Exception.GetType().Name}: {entry.Exception.Message}";
            }

            switch (entry.Level)
            {
                // Debug and Info both go to Debug.Log, so the console shows them alike.
                case LogLevel.Debug:
                case LogLevel.Info:
                    Debug.Log(message);
                    break;

                case LogLevel.Warning:
                    Debug.LogWarning(message);
                    break;

                case LogLevel.Error:
                    Debug.LogError(message);
                    break;

                default:
                    throw new ArgumentOutOfRangeException(
                        nameof(entry),
                        "Unsupported log level.");
            }
        }
    }
}
