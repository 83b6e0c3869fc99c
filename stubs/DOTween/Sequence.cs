// Stand-in for DOTween (DG.Tweening.Sequence): written for this project, not the package's code.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// A timeline of tweens and callbacks. Its tweens take their start values when their turn
    /// comes, so a tween appended after another starts where that one ended.
    /// </summary>
    public sealed class Sequence : Tween
    {
        private readonly List<Entry> _entries = new List<Entry>();
        private float _lastInsertTime;

        internal Sequence() : base(0f, Ease.Linear)
        {
        }

        internal void Insert(float time, Tween tween, TweenCallback callback)
        {
            if (tween != null)
            {
                // From now on the sequence drives the tween.
                TweenManager.Remove(tween);
                _duration = Mathf.Max(_duration, time + tween._duration);
            }
            else
            {
                _duration = Mathf.Max(_duration, time);
            }

            _entries.Add(new Entry { time = time, tween = tween, callback = callback });
        }

        internal void AppendTween(Tween tween)
        {
            _lastInsertTime = _duration;
            Insert(_duration, tween, null);
        }

        internal void JoinTween(Tween tween) => Insert(_lastInsertTime, tween, null);

        internal void AppendCallbackAt(TweenCallback callback) => Insert(_duration, null, callback);

        internal override void OnKilled()
        {
            foreach (Entry entry in _entries)
                entry.tween?.Kill();
        }

        internal override bool Render(float time)
        {
            float position = _duration <= 0f || time >= _duration
                ? _duration
                : _duration * EaseCurve.Evaluate(_ease, time / _duration);

            // Entries due by now run in the order they were added.
            foreach (Entry entry in _entries)
            {
                if (!_active)
                    return true;

                if (entry.done || position + EndTolerance < entry.time)
                    continue;

                if (entry.tween == null)
                {
                    entry.done = true;
                    Invoke(entry.callback);
                    continue;
                }

                if (!entry.tween._active)
                {
                    entry.done = true;
                    continue;
                }

                float local = position - entry.time;
                bool ended = local + EndTolerance >= entry.tween._duration;

                if (!entry.tween.Render(ended ? entry.tween._duration : Mathf.Max(0f, local)))
                    return false;

                if (ended)
                {
                    entry.done = true;
                    entry.tween.Complete();
                }
            }

            return true;
        }

        private sealed class Entry
        {
            public float time;
            public Tween tween;
            public TweenCallback callback;
            public bool done;
        }
    }
}
