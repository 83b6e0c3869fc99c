using System;
using DG.Tweening;
using UnityEngine;


[RequireComponent(typeof(CanvasGroup))]
public class ScreenFade : MonoBehaviour
{
    [SerializeField] private float _defaultDuration = 0.5f;

    private Tween _tween;

    private CanvasGroup _canvasGroup;

    /// <summary>
    /// One time use Initialization
    /// </summary>
    public void Initialize()
    {
        _canvasGroup = GetComponent<CanvasGroup>();
        // Starts fully opaque, so the scene begins covered and clicks are blocked.
        SetAlpha(1);
    }

    /// <summary>
    /// Fade to a fully visible state.
    /// </summary>
    /// <param name="duration">Fade duration (negative = default)</param>
    /// <param name="onComplete">Action call after fade is complete</param>
    public void FadeIn(float duration = -1, Action onComplete = null)
    {
        FadeTo(1, duration, onComplete);
    }

    /// <summary>
    /// Fade to a invisible state.
    /// </summary>
    /// <param name="duration">Fade duration (negative = default)</param>
    /// <param name="onComplete">Action call after fade is complete</param>
    public void FadeOut(float duration = -1, Action onComplete = null)
    {
        FadeTo(0, duration, onComplete);
    }

    private void FadeTo(float targetAlpha, float duration, Action onComplete)
    {
        // Stop any running fade so the new one starts from the current alpha.
        _tween?.Kill();

        // Any negative value means the default, so -1 gives 0.5s. Zero is a valid instant fade.
        float finalDuration = duration < 0 ? _defaultDuration : duration;

        // Input is blocked during every fade, including fade-outs. The final state is set on
        // completion.
        _canvasGroup.blocksRaycasts = true;
        _canvasGroup.interactable = false;
        _tween = _canvasGroup.DOFade(targetAlpha, finalDuration)
            .SetEase(Ease.InOutSine)
            .SetUpdate(true)
            .OnComplete(() =>
            {
                // A killed tween skips this callback, which leaves raycasts blocked until the next
                // fade or SetAlpha.
                _canvasGroup.blocksRaycasts = targetAlpha > 0;
                onComplete?.Invoke();
            });
    }

    /// <summary>
    /// Instantly sets the alpha level (0 = transparent, 1 = visible).
    /// </summary>
    public void SetAlpha(float alpha)
    {
        _tween?.Kill();
        _canvasGroup.alpha = Mathf.Clamp01(alpha);
        _canvasGroup.blocksRaycasts = alpha > 0;
        _canvasGroup.interactable = false;
    }

    private void OnDestroy()
    {
        _tween?.Kill();
    }
}
