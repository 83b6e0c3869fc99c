/*
 * Provides a board item that is highlighted by swapping in material arrays with an extra outline
 * material. It is flipped 180 degrees about its local Y axis by a DOTween rotation of its visual.
 * Initialize must run before SetHighlight or Flip: it records the front rotation, collects the
 * renderers and builds both material arrays for each renderer. OnDisable and OnDestroy stop the
 * tween and put the original materials back.
 */
using DG.Tweening;
using UnityEngine;

public class BoardItem : MonoBehaviour
{
    [Header("Identification")]
    [SerializeField] private string _itemId;

    [Header("Visual")]
    [SerializeField] private Transform _visual;
    [SerializeField] private MeshRenderer[] _renderers;
    [SerializeField] private Material _outlineMaterial;

    [Header("Rotation")]
    [SerializeField] private float _rotationDuration = 0.5f;
    [SerializeField] private Ease _rotationEase = Ease.InOutCubic;

    /// <summary>
    /// Per-renderer arrays aligned by index with _renderers. An entry stays null for a null
    /// renderer, and highlight entries also stay null when no outline material is set.
    /// </summary>
    private Material[][] _originalMaterials;
    private Material[][] _highlightMaterials;

    /// <summary>
    /// Local rotation of _visual taken as face-up in Initialize; Flip always rotates relative to
    /// it.
    /// </summary>
    private Quaternion _frontRotation;
    private Tween _rotationTween;

    private bool _isFlipped;
    private bool _isHighlighted;

    private RoomRoot _root;

    public string ItemId
    {
        get { return _itemId; }
    }

    public bool IsRotating
    {
        // True only while a tween exists, is alive and is playing, so a paused or finished tween
        // counts as not rotating.
        get { return _rotationTween != null && _rotationTween.IsActive() && _rotationTween.IsPlaying(); }
    }

    public void Initialize(RoomRoot root)
    {
        _root = root;

        if (_visual == null)
        {
            _visual = transform;
        }

        // A repeated Initialize turns a flipped item face-up first, so the flipped pose doesn't
        // become the front rotation while the flag stays set.
        if (_isFlipped)
        {
            _rotationTween?.Kill();
            _visual.localRotation = _frontRotation;
            _isFlipped = false;
        }

        _frontRotation = _visual.localRotation;

        if (_renderers == null || _renderers.Length == 0)
        {
            // Falls back to every MeshRenderer in the children, including inactive ones.
            _renderers = GetComponentsInChildren<MeshRenderer>(true);
        }

        _originalMaterials = new Material[_renderers.Length][];
        _highlightMaterials = new Material[_renderers.Length][];

        for (int i = 0; i < _renderers.Length; i++)
        {
            MeshRenderer meshRenderer = _renderers[i];

            if (meshRenderer == null)
            {
                continue;
            }

            Material[] originalMaterials = meshRenderer.sharedMaterials;
            _originalMaterials[i] = originalMaterials;

            if (_outlineMaterial == null)
            {
                continue;
            }

            // Example: a renderer with 2 materials gets a 3-slot highlight array holding the two
            // originals, then the outline.
            Material[] highlightedMaterials = new Material[originalMaterials.Length + 1];
            System.Array.Copy(originalMaterials, highlightedMaterials, originalMaterials.Length);
            highlightedMaterials[highlightedMaterials.Length - 1] = _outlineMaterial;

            _highlightMaterials[i] = highlightedMaterials;
        }
    }

    public void SetHighlight(bool value)
    {
        if (_isHighlighted == value)
        {
            return;
        }

        _isHighlighted = value;

        for (int i = 0; i < _renderers.Length; i++)
        {
            // Renderers skipped in Initialize have no saved materials and are left untouched.
            if (_renderers[i] == null || _originalMaterials[i] == null)
            {
                continue;
            }

            if (value && _highlightMaterials[i] != null)
            {
                _renderers[i].sharedMaterials = _highlightMaterials[i];
            }
            else
            {
                _renderers[i].sharedMaterials = _originalMaterials[i];
            }
        }
    }

    public void Flip()
    {
        if (IsRotating)
        {
            return;
        }

        _root.PlayTurnPhotoSound();

        _isFlipped = !_isFlipped;

        // The target comes from _frontRotation, not the current rotation, so repeated flips
        // alternate between exactly two poses.
        Quaternion targetRotation = _isFlipped
            ? _frontRotation * Quaternion.Euler(0f, 180f, 0f)
            : _frontRotation;

        _rotationTween = _visual
            .DOLocalRotateQuaternion(targetRotation, _rotationDuration)
            .SetEase(_rotationEase);
    }

    private void OnDisable()
    {
        _rotationTween?.Kill();
        _rotationTween = null;
        // Hiding the item also restores its original materials.
        SetHighlight(false);
    }

    private void OnDestroy()
    {
        _rotationTween?.Kill();

        // Nothing to restore if Initialize never ran.
        if (_renderers == null || _originalMaterials == null)
        {
            return;
        }

        for (int i = 0; i < _renderers.Length; i++)
        {
            if (_renderers[i] != null && _originalMaterials[i] != null)
            {
                _renderers[i].sharedMaterials = _originalMaterials[i];
            }
        }
    }
}
