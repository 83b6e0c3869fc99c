/*
 * Time source exposing per-frame and fixed steps, a settable scale, and scaled and unscaled
 * elapsed time.
 */
namespace DrameLor.Framework.Core.Time
{
    public interface ITimeService
    {
        float DeltaTime { get; }

        float UnscaledDeltaTime { get; }

        float FixedDeltaTime { get; }

        float TimeScale { get; set; }

        float ElapsedTime { get; }

        float UnscaledElapsedTime { get; }
    }
}
