/*
 * Holds per-prefab tuning for the inspection preview: position, rotation and scale adjustments
 * applied when the copy spawns, and the axis it turns around while dragged.
 */
using UnityEngine;

public class InspectionItemSettings : MonoBehaviour
{
    [Header("Preview Transform")]
    [SerializeField] private Vector3 _positionOffset = Vector3.zero;
    [SerializeField] private Vector3 _rotationOffset = Vector3.zero;
    [SerializeField] private Vector3 _scaleMultiplier = Vector3.one;

    [Header("Rotation")]
    [SerializeField] private Vector3 _rotationAxis = Vector3.up;

    public Vector3 PositionOffset => _positionOffset;
    public Quaternion RotationOffset => Quaternion.Euler(_rotationOffset);
    public Vector3 ScaleMultiplier => _scaleMultiplier;
    /// <summary>
    /// A near-zero axis (squared length at most 0.0001) falls back to up, because such a vector has
    /// no usable direction.
    /// </summary>
    public Vector3 RotationAxis =>
        _rotationAxis.sqrMagnitude > 0.0001f
        ? _rotationAxis.normalized
        : Vector3.up;
}
