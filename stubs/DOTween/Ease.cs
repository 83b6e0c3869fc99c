// Stand-in for DOTween (DG.Tweening.Ease): written for this project, not the package's code.
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// The curves the game picks. Each maps progress 0..1 to 0..1 and keeps both ends fixed.
    /// </summary>
    public enum Ease
    {
        Linear,
        InOutSine,
        InQuad,
        OutQuad,
        OutCubic,
        InOutCubic
    }

    internal static class EaseCurve
    {
        public static float Evaluate(Ease ease, float t)
        {
            t = Mathf.Clamp01(t);

            switch (ease)
            {
                case Ease.InOutSine:
                    return (1f - Mathf.Cos(Mathf.PI * t)) * 0.5f;
                case Ease.InQuad:
                    return t * t;
                case Ease.OutQuad:
                    return 1f - (1f - t) * (1f - t);
                case Ease.OutCubic:
                    float rest = 1f - t;
                    return 1f - rest * rest * rest;
                case Ease.InOutCubic:
                    if (t < 0.5f)
                        return 4f * t * t * t;

                    float back = 2f - 2f * t;
                    return 1f - back * back * back * 0.5f;
                default:
                    return t;
            }
        }
    }
}
