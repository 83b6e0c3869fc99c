// Stand-in for DOTween (DG.Tweening.DOTween and its update loop): written for this project, not
// the package's code.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        public static Sequence Sequence()
        {
            var sequence = new Sequence();
            TweenManager.Add(sequence);
            return sequence;
        }
    }

    /// <summary>
    /// Keeps the playing tweens and steps them once a frame from a persistent updater object.
    /// </summary>
    internal static class TweenManager
    {
        private static readonly List<Tween> _tweens = new List<Tween>();
        private static DOTweenUpdater _updater;

        static TweenManager()
        {
            EngineHost.Resetting += Clear;
        }

        internal static void Add(Tween tween)
        {
            // A tween made during a frame first moves in the next one, whatever the order of the
            // behaviours that made it.
            tween._createdFrame = Time.frameCount;
            _tweens.Add(tween);

            // The updater is made on demand and again after a reset destroyed it.
            if (_updater == null)
            {
                var host = new GameObject("[DOTween]");
                Object.DontDestroyOnLoad(host);
                _updater = host.AddComponent<DOTweenUpdater>();
            }
        }

        internal static void Remove(Tween tween) => _tweens.Remove(tween);

        internal static void Update()
        {
            foreach (Tween tween in _tweens.ToArray())
            {
                if (!tween._active || tween._createdFrame == Time.frameCount)
                    continue;

                tween.Advance(tween._isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime);
            }

            _tweens.RemoveAll(tween => !tween._active);
        }

        private static void Clear()
        {
            foreach (Tween tween in _tweens.ToArray())
                tween.Kill();

            _tweens.Clear();
        }
    }

    internal sealed class DOTweenUpdater : MonoBehaviour
    {
        private void Update() => TweenManager.Update();
    }
}
