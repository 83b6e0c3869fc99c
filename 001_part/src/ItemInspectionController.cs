/*
 * Shows an item in a close-up preview. Open spawns a copy of the item's preview prefab under a
 * pivot, applies its per-prefab settings, moves it onto the preview layer, fills the action button
 * and switches the player into inspection mode. While the preview is open, Update closes it on the
 * exit input or turns the copy around one axis from horizontal pointer drags. Closing destroys the
 * copy, hides the panel and restores the player's normal mode.
 */
using UnityEngine;
using UnityEngine.UI;
using DrameLor.Framework.Input;

public class ItemInspectionController : MonoBehaviour
{
    private const string PointerAction = "PointerPosition";
    private const string RotateAction = "Rotate";
    private const string ExitAction = "Exit";

    [Header("References")]
    [SerializeField] private PlayerRoot _playerRoot;
    [SerializeField] private GameObject _inspectionPanel;
    [SerializeField] private Transform _previewPivot;
    [SerializeField] private Camera _previewCamera;

    [Header("UI")]
    [SerializeField] private Button _actionButton;
    [SerializeField] private Text _actionButtonText;
    [SerializeField] private Button _leaveButton;

    [Header("Preview")]
    [SerializeField] private string _previewLayerName = "InspectionItem";
    [SerializeField] private float _rotationSensitivity = 0.35f;

    private Vector3 _rotationAxis = Vector3.up;

    private IInputService _input;
    private IInspectable _currentItem;
    private GameObject _previewInstance;
    private Vector2 _previousPointerPosition;
    private bool _wasRotating;
    private bool _isInspecting;
    private Quaternion _initialRotation;
    private float _rotationAngle;

    public bool IsInspecting => _isInspecting;

    public void Initialize()
    {
        if (_inspectionPanel != null)
            _inspectionPanel.SetActive(false);

        if (_actionButton != null)
            _actionButton.onClick.AddListener(ExecuteAction);

        if (_leaveButton != null)
            _leaveButton.onClick.AddListener(LeaveItem);
    }

    public void Open(IInspectable item, GameObject previewPrefab)
    {
        if (_isInspecting)
            return;

        if (!_playerRoot || !_previewPivot || !_previewCamera || !_inspectionPanel ||
            item == null || !previewPrefab)
        {
            Debug.LogError("ItemInspectionController: Missing references.");
            return;
        }

        // Input is fetched from the player root on each Open, and Update does nothing until it is
        // set.
        _input = _playerRoot.InputService;

        if (_input == null)
        {
            Debug.LogError("ItemInspectionController: InputService is null.");
            return;
        }

        int previewLayer = LayerMask.NameToLayer(_previewLayerName);

        if (previewLayer < 0)
        {
            Debug.LogError($"Inspection layer not found: {_previewLayerName}");
            return;
        }

        _currentItem = item;

        // The copy is placed at the pivot's origin first, so a prefab without settings sits there
        // unrotated and keeps its own scale.
        _previewInstance = Instantiate(previewPrefab, _previewPivot);
        _previewInstance.transform.localPosition = Vector3.zero;
        _previewInstance.transform.localRotation = Quaternion.identity;

        InspectionItemSettings settings =
     _previewInstance.GetComponent<InspectionItemSettings>();

        if (settings != null)
        {
            _previewInstance.transform.localPosition = settings.PositionOffset;
            _previewInstance.transform.localRotation = settings.RotationOffset;

            // Scale is multiplied per axis rather than replaced. For example, a prefab scale of
            // (2,2,2) with a multiplier of (1,0.5,1) gives (2,1,2).
            _previewInstance.transform.localScale = Vector3.Scale(
                _previewInstance.transform.localScale,
                settings.ScaleMultiplier);

            _rotationAxis = settings.RotationAxis;
        }
        else
        {
            _rotationAxis = Vector3.up;
        }

        // Drag rotation is always applied on top of this base, so the settings' rotation offset is
        // kept while turning.
        _initialRotation = _previewInstance.transform.localRotation;
        _rotationAngle = 0f;

        SetLayerRecursively(_previewInstance.transform, previewLayer);

        if (_actionButtonText != null)
            _actionButtonText.text = item.ActionText;

        _actionButton.gameObject.SetActive(item.NeedAction);

        _isInspecting = true;
        // Reset so that the first frame with rotate held only records the pointer, instead of
        // rotating by a stale delta.
        _wasRotating = false;

        _playerRoot.EnterItemInspectionMode();
        _inspectionPanel.SetActive(true);
    }

    private void Update()
    {
        if (!_isInspecting || _input == null)
            return;

        if (_input.WasPressedThisFrame(ExitAction))
        {
            LeaveItem();
            return;
        }

        HandleRotation();
    }

    private void HandleRotation()
    {
        if (_previewInstance == null)
            return;

        Vector2 currentPointer =
            _input.ReadValue<Vector2>(PointerAction);

        // The pointer is read every frame, but only frames with rotate held change anything;
        // releasing clears the drag so the next press starts fresh.
        if (!_input.IsPressed(RotateAction))
        {
            _wasRotating = false;
            return;
        }

        if (!_wasRotating)
        {
            _previousPointerPosition = currentPointer;
            _wasRotating = true;
            return;
        }

        // Only horizontal movement turns the model. With sensitivity 0.35, moving the pointer 100
        // pixels right lowers the angle by 35 degrees.
        float pointerDeltaX = currentPointer.x - _previousPointerPosition.x;
        _previousPointerPosition = currentPointer;

        _rotationAngle -= pointerDeltaX * _rotationSensitivity;

        // The accumulated angle is applied as one rotation about the axis times the base rotation,
        // rather than by composing rotations frame by frame.
        _previewInstance.transform.localRotation =
            Quaternion.AngleAxis(_rotationAngle, _rotationAxis) * _initialRotation;
    }

    public void ExecuteAction()
    {
        if (!_isInspecting || _currentItem == null)
            return;

        // The item is cached because CloseInspection clears _currentItem. Closing first means the
        // action runs after the preview is gone and the player has left inspection mode.
        IInspectable item = _currentItem;
        CloseInspection();
        item.ExecuteInspectionAction();
    }

    public void LeaveItem()
    {
        if (!_isInspecting)
            return;

        CloseInspection();
    }

    private void CloseInspection()
    {
        _isInspecting = false;
        _wasRotating = false;

        if (_inspectionPanel != null)
            _inspectionPanel.SetActive(false);

        if (_previewInstance != null)
        {
            // Destroy takes effect at the end of the frame, but clearing the field stops
            // HandleRotation from touching the copy right away.
            Destroy(_previewInstance);
            _previewInstance = null;
        }

        _currentItem = null;
        _rotationAngle = 0f;

        // Every close path passes the _isInspecting guard first, so each successful Open is
        // matched by exactly one exit call.
        _playerRoot.ExitItemInspectionMode();
    }

    private void SetLayerRecursively(Transform target, int layer)
    {
        target.gameObject.layer = layer;

        foreach (Transform child in target)
        {
            SetLayerRecursively(child, layer);
        }
    }

    private void OnDestroy()
    {
        if (_actionButton != null)
            _actionButton.onClick.RemoveListener(ExecuteAction);

        if (_leaveButton != null)
            _leaveButton.onClick.RemoveListener(LeaveItem);
    }
}
