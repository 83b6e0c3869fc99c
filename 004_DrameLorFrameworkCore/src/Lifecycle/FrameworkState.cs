/*
 * States set by FrameworkLifecycle; Failed replaces ShuttingDown and Stopped when startup throws.
 */
namespace DrameLor.Framework.Core.Lifecycle
{
    public enum FrameworkState
    {
        Created,
        Composing,
        Initializing,
        Running,
        ShuttingDown,
        Stopped,
        Failed
    }
}
