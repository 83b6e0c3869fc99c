/*
 * Simulated clock that moves only through explicit Advance calls: each call sets the frame deltas
 * and adds them to running totals, scaling by TimeScale. Changing TimeScale affects only later
 * Advance calls, and Reset restores every value to its starting state.
 */
using System;

namespace DrameLor.Framework.Core.Time
{
    /// <summary>
    /// Детерминированный time-service для тестов и симуляций.
    /// </summary>
    public sealed class ManualTimeService : ITimeService
    {
        private float _timeScale = 1f;

        public float DeltaTime { get; private set; }
        public float UnscaledDeltaTime { get; private set; }
        public float ElapsedTime { get; private set; }
        public float UnscaledElapsedTime { get; private set; }

        public float TimeScale
        {
            get => _timeScale;
            set
            {
                if (float.IsNaN(value) || float.IsInfinity(value) || value < 0f)
                    throw new ArgumentOutOfRangeException(
                        nameof(value),
                        "TimeScale must be a finite non-negative value.");

                _timeScale = value;
            }
        }

        /// <summary>
        /// Starts at 0.02 seconds and changes only through SetFixedDeltaTime or Reset.
        /// </summary>
        public float FixedDeltaTime { get; private set; } = 0.02f;

        public void Advance(float unscaledDeltaTime)
        {
            if (float.IsNaN(unscaledDeltaTime) || float.IsInfinity(unscaledDeltaTime) || unscaledDeltaTime < 0f)
                throw new ArgumentOutOfRangeException(nameof(unscaledDeltaTime));

            UnscaledDeltaTime = unscaledDeltaTime;
            // E.g. TimeScale 0.5 and Advance(0.1) give DeltaTime 0.05 and UnscaledDeltaTime 0.1;
            // ElapsedTime grows by 0.05 and UnscaledElapsedTime by 0.1.
            DeltaTime = unscaledDeltaTime * _timeScale;
            UnscaledElapsedTime += UnscaledDeltaTime;
            ElapsedTime += DeltaTime;
        }

        public void SetFixedDeltaTime(float fixedDeltaTime)
        {
            // Zero is rejected here, while a zero TimeScale and a zero Advance are allowed.
            if (float.IsNaN(fixedDeltaTime) || float.IsInfinity(fixedDeltaTime) || fixedDeltaTime <= 0f)
                throw new ArgumentOutOfRangeException(nameof(fixedDeltaTime));

            FixedDeltaTime = fixedDeltaTime;
        }

        public void Reset()
        {
            DeltaTime = 0f;
            UnscaledDeltaTime = 0f;
            ElapsedTime = 0f;
            UnscaledElapsedTime = 0f;
            _timeScale = 1f;
            FixedDeltaTime = 0.02f;
        }
    }
}
