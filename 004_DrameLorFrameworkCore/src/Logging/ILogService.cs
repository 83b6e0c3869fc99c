/*
 * Logging contract with a settable minimum level, one method per level and a Log that takes the
 * level explicitly; category is optional, and Error and Log also accept an exception.
 */
using System;

namespace DrameLor.Framework.Core.Logging
{
    public interface ILogService
    {
        LogLevel MinimumLevel { get; set; }

        void Debug(string message, string category = null);

        void Info(string message, string category = null);

        void Warning(string message, string category = null);

        void Error(
            string message,
            string category = null,
            Exception exception = null);

        void Log(
            LogLevel level,
            string message,
            string category = null,
            Exception exception = null);
    }
}
