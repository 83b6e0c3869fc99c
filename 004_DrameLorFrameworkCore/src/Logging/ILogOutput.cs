/*
 * Destination for log entries, each delivered as a LogEntry through Write.
 */
namespace DrameLor.Framework.Core.Logging
{
    public interface ILogOutput
    {
        void Write(LogEntry entry);
    }
}
