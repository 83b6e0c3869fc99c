// Stand-in for DOTween (settings, sequence building and shortcut extensions): written for this
// project, not the package's code.
using System;
using UnityEngine;
using Random = UnityEngine.Random;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T tween, Ease ease) where T : Tween
        {
            tween._ease = ease;
            return tween;
        }

        /// <summary>
        /// True plays the tween on unscaled time, so it runs while timeScale is 0. Ignored for a
        /// tween inside a sequence, which follows the sequence's time.
        /// </summary>
        public static T SetUpdate<T>(this T tween, bool isIndependentUpdate) where T : Tween
        {
            tween._isIndependentUpdate = isIndependentUpdate;
            return tween;
        }

        /// <summary>
        /// Runs once when the tween reaches its end, after the end value is set.
        /// </summary>
        public static T OnComplete<T>(this T tween, TweenCallback action) where T : Tween
        {
            tween._onComplete = action;
            return tween;
        }

        public static Sequence Append(this Sequence sequence, Tween tween)
        {
            sequence.AppendTween(tween);
            return sequence;
        }

        /// <summary>
        /// Starts the tween together with the last appended one (at 0 when none was).
        /// </summary>
        public static Sequence Join(this Sequence sequence, Tween tween)
        {
            sequence.JoinTween(tween);
            return sequence;
        }

        public static Sequence AppendCallback(this Sequence sequence, TweenCallback callback)
        {
            sequence.AppendCallbackAt(callback);
            return sequence;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) =>
            To(target, () => target.alpha, value => target.alpha = value, endValue, duration, Mathf.Lerp);

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration) =>
            To(target, () => target.position, value => target.position = value, endValue, duration, Vector3.Lerp);

        public static Tweener DORotateQuaternion(this Transform target, Quaternion endValue, float duration) =>
            To(target, () => target.rotation, value => target.rotation = value, endValue, duration,
                Quaternion.SlerpUnclamped);

        public static Tweener DOLocalRotateQuaternion(this Transform target, Quaternion endValue, float duration) =>
            To(target, () => target.localRotation, value => target.localRotation = value, endValue, duration,
                Quaternion.SlerpUnclamped);

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration) =>
            To(target, () => target.anchoredPosition, value => target.anchoredPosition = value, endValue, duration,
                (a, b, t) => a + (b - a) * t);

        /// <summary>
        /// Shakes the local position around where it was at the start and ends back there.
        /// Vibrato is shakes per second; each shake heads away from the last one, turned by up to
        /// randomness degrees; the shakes shrink towards the end, as the game always fades them out
        /// and never snaps.
        /// </summary>
        public static Tweener DOShakePosition(this Transform target, float duration, float strength, int vibrato,
            float randomness, bool snapping, bool fadeOut)
        {
            return Track(target, duration, () =>
            {
                Vector3 start = target.localPosition;
                int shakes = Mathf.Max(2, Mathf.RoundToInt(vibrato * duration));
                var points = new Vector3[shakes + 1];
                Vector3 direction = Quaternion.Euler(Random.Range(0f, 360f), Random.Range(0f, 360f), 0f) *
                                    Vector3.forward;
                points[0] = start;
                points[shakes] = start;

                for (int i = 1; i < shakes; i++)
                {
                    points[i] = start + direction * (strength * (1f - (float)(i - 1) / (shakes - 1)));
                    direction = Quaternion.Euler(Random.Range(-randomness, randomness),
                        Random.Range(-randomness, randomness), 0f) * -direction;
                }

                return progress =>
                {
                    float segment = progress * shakes;
                    int index = Mathf.Min(Mathf.FloorToInt(segment), shakes - 1);
                    target.localPosition = progress >= 1f
                        ? start
                        : Vector3.Lerp(points[index], points[index + 1], segment - index);
                };
            });
        }

        private static Tweener To<T>(UnityEngine.Object target, Func<T> getter, Action<T> setter, T endValue,
            float duration, Func<T, T, float, T> interpolate)
        {
            return Track(target, duration, () =>
            {
                T start = getter();
                return progress => setter(progress >= 1f ? endValue : interpolate(start, endValue, progress));
            });
        }

        private static Tweener Track(UnityEngine.Object target, float duration, Func<Action<float>> startup)
        {
            var tweener = new Tweener(target, duration, startup);
            TweenManager.Add(tweener);
            return tweener;
        }
    }
}
