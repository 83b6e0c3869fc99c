// Stand-in for DOTween (Tween, Tweener, TweenCallback): written for this project, not the
// package's code.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// A timed change. A tween plays from the frame after it is made, until it completes or is
    /// killed; either way it is then no longer active. A tween inside a sequence is driven by it.
    /// </summary>
    public abstract class Tween
    {
        /// <summary>
        /// A tween within this many seconds of its end has ended, so that frame lengths whose float
        /// sum falls just short of a duration do not cost an extra frame.
        /// </summary>
        internal const float EndTolerance = 1e-4f;

        internal float _duration;
        internal Ease _ease;
        internal bool _isIndependentUpdate;
        internal TweenCallback _onComplete;
        internal int _createdFrame;
        internal bool _active = true;
        private float _elapsed;

        internal Tween(float duration, Ease ease)
        {
            _duration = Mathf.Max(0f, duration);
            _ease = ease;
        }

        /// <summary>
        /// Stops the tween where it is. OnComplete does not run.
        /// </summary>
        public void Kill()
        {
            if (!_active)
                return;

            _active = false;
            OnKilled();
        }

        public bool IsActive() => _active;

        /// <summary>
        /// Nothing pauses a tween here, so a live tween is always playing.
        /// </summary>
        public bool IsPlaying() => _active;

        internal virtual void OnKilled()
        {
        }

        /// <summary>
        /// Sets what the tween drives to its state at the given time from its start. Returns false
        /// when a target has been destroyed.
        /// </summary>
        internal abstract bool Render(float time);

        /// <summary>
        /// One frame of a tween that is not inside a sequence.
        /// </summary>
        internal void Advance(float deltaTime)
        {
            _elapsed += deltaTime;
            bool ended = _elapsed + EndTolerance >= _duration;

            // A destroyed target ends the tween quietly, as DOTween's safe mode does.
            if (!Render(ended ? _duration : _elapsed))
            {
                Kill();
                return;
            }

            if (_active && ended)
                Complete();
        }

        internal void Complete()
        {
            _active = false;
            Invoke(_onComplete);
        }

        /// <summary>
        /// A throwing callback is logged and the other tweens go on.
        /// </summary>
        internal static void Invoke(TweenCallback callback)
        {
            if (callback == null)
                return;

            try
            {
                callback();
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
            }
        }
    }

    /// <summary>
    /// Drives one value of one target. The start value is read when the tween first runs.
    /// </summary>
    public sealed class Tweener : Tween
    {
        private readonly UnityEngine.Object _target;
        private readonly Func<Action<float>> _startup;
        private Action<float> _apply;

        /// <param name="startup">Reads the start value and returns what sets the value for an
        /// eased progress; progress 1 must set the end value exactly.</param>
        internal Tweener(UnityEngine.Object target, float duration, Func<Action<float>> startup)
            : base(duration, Ease.OutQuad)
        {
            _target = target;
            _startup = startup;
        }

        internal override bool Render(float time)
        {
            if (_target == null)
                return false;

            _apply ??= _startup();
            _apply(time >= _duration ? 1f : EaseCurve.Evaluate(_ease, time / _duration));
            return true;
        }
    }
}
