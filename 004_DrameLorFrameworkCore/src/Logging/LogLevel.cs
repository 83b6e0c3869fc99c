/*
 * Severities with ascending values, Debug lowest and Error highest.
 */
namespace DrameLor.Framework.Core.Logging
{
    public enum LogLevel
    {
        Debug,
        Info,
        Warning,
        Error
    }
}
