/*
 * Reads every time value live from Unity's global Time and writes TimeScale straight through to
 * it, so a change affects the whole game and not only this service's users. The time scale seen at
 * construction is remembered and put back by Dispose; after that, setting TimeScale throws while
 * reads keep working.
 */
using System;
using UnityEngine;

namespace DrameLor.Framework.Core.Time
{
    /// <summary>
    /// Time-провайдер на базе UnityEngine.Time.
    /// </summary>
    public sealed class UnityTimeService : ITimeService, IDisposable
    {
        private readonly float _initialTimeScale;
        private bool _disposed;

        public UnityTimeService()
        {
            // Captured at construction, so Dispose restores the scale from when the service was
            // created, not from its first use.
            _initialTimeScale = UnityEngine.Time.timeScale;
        }

        public float DeltaTime => UnityEngine.Time.deltaTime;

        public float UnscaledDeltaTime => UnityEngine.Time.unscaledDeltaTime;

        public float FixedDeltaTime => UnityEngine.Time.fixedDeltaTime;

        public float ElapsedTime => UnityEngine.Time.time;

        public float UnscaledElapsedTime => UnityEngine.Time.unscaledTime;

        public float TimeScale
        {
            get => UnityEngine.Time.timeScale;
            set
            {
                ThrowIfDisposed();

                if (float.IsNaN(value) || float.IsInfinity(value) || value < 0f)
                    throw new ArgumentOutOfRangeException(
                        nameof(value),
                        "TimeScale must be a finite non-negative value.");

                UnityEngine.Time.timeScale = value;
            }
        }

        public void Dispose()
        {
            if (_disposed)
                return;

            _disposed = true;
            UnityEngine.Time.timeScale = _initialTimeScale;
        }

        private void ThrowIfDisposed()
        {
            if (_disposed)
                throw new ObjectDisposedException(nameof(UnityTimeService));
        }
    }
}
