/*
 * Stages a scene transition can be in, plus Idle, Completed and Failed.
 */
namespace DrameLor.Framework.Core.SceneManagement
{
    public enum SceneTransitionState
    {
        Idle,
        Stopping,
        Loading,
        Initializing,
        Completed,
        Failed
    }
}
