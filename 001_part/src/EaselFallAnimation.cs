/*
 * Tips the easel over with a DOTween sequence. It makes a short swing to the impact angle, falls
 * to the fall angle about the local Z axis, then shakes position on landing. Rotations are
 * relative to the pivot's local rotation captured in Awake. The impact, landing and completion
 * events fire at the matching points. It plays only once, and on completion it marks itself fallen
 * and asks the easel to leave inspection.
 */
using DG.Tweening;

using UnityEngine;
using UnityEngine.Events;

public class EaselFallAnimation : MonoBehaviour
{
    [Header("References")]
    [SerializeField]
    private Transform _fallPivot;
    [Header("Impact")]
    [SerializeField]
    private float _impactAngle = -8f;
    [SerializeField]
    private float _impactDuration = 0.12f;
    [Header("Fall")]
    [SerializeField]
    private float _fallAngle = 85f;
    [SerializeField]
    private float _fallDuration = 0.85f;
    [SerializeField]
    private Ease _fallEase = Ease.InQuad;
    [Header("Landing")]
    [SerializeField]
    private float _landingShakeStrength = 0.12f;
    [SerializeField]
    private float _landingShakeDuration = 0.2f;
    [Header("Events")]
    [SerializeField]
    private UnityEvent _onImpact;
    [SerializeField]
    private UnityEvent _onLanding;

    [SerializeField]
    private UnityEvent _onFallCompleted;
    [SerializeField]
    private Easel _easel;

    private Sequence _sequence;
    private Quaternion _initialRotation;
    private bool _isFalling;
    private bool _hasFallen;


    public bool IsFalling => _isFalling;

    public bool HasFallen => _hasFallen;

    private void Awake()
    {
        // Without an assigned pivot, this object itself rotates.
        if (_fallPivot == null)
        {
            _fallPivot = transform;
        }


        _initialRotation = _fallPivot.localRotation;
    }



    public void PlayFall()
    {
        // A second call while falling or after the fall does nothing.
        if (_isFalling || _hasFallen)
        {
            return;
        }


        _isFalling = true;


        _sequence?.Kill();


        Quaternion impactRotation =
            _initialRotation *
            Quaternion.Euler(0f, 0f, _impactAngle);


        Quaternion fallRotation =
            _initialRotation *
            Quaternion.Euler(0f, 0f, _fallAngle);


        _sequence = DOTween.Sequence();



        _sequence.AppendCallback(() =>
        {
            _onImpact?.Invoke();
        });


        _sequence.Append(
            _fallPivot
                .DOLocalRotateQuaternion(
                    impactRotation,
                    _impactDuration)
                .SetEase(Ease.OutQuad));



        _sequence.Append(
            _fallPivot
                .DOLocalRotateQuaternion(
                    fallRotation,
                    _fallDuration)
                .SetEase(_fallEase));



        _sequence.AppendCallback(() =>
        {
            _onLanding?.Invoke();
        });


        // Shake uses vibrato 12 and randomness 45, no snapping, and fades out over the shake
        // duration.
        _sequence.Append(
            _fallPivot.DOShakePosition(
                _landingShakeDuration,
                _landingShakeStrength,
                12,
                45f,
                false,
                true));


        _sequence.OnComplete(() =>
        {
            _isFalling = false;
            _hasFallen = true;

            _easel.ExitInspection();
            _onFallCompleted?.Invoke();
        });
    }


    private void OnDestroy()
    {
        // Stops the sequence so it no longer animates a destroyed transform.
        _sequence?.Kill();
    }

}
