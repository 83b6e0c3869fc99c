/*
 * Turns pointer clicks into code lock button presses while the lock is being inspected. Initialize
 * supplies the input service and leaves the controller inactive, and Update does nothing until
 * IsActive has been set and input exists. An exit press clears the flag and hands control back to
 * the code lock.
 */
using DrameLor.Framework.Input;
using UnityEngine;

public class CodeLockController : MonoBehaviour
{
    private const string PointerAction = "PointerPosition";
    private const string ClickAction = "Drag";
    private const string ExitAction = "Exit";

    [SerializeField] private float _rayDistance = 20f;

    [Header("References")] [SerializeField]
    private CodeLock _codeLock;

    [SerializeField] private Camera _inspectionCamera;
    [Header("Interaction Settings")] [SerializeField]
    private LayerMask _buttonLayer;

    private IInputService _input;
    private bool _isActive;
    public bool IsActive { get => _isActive; set => _isActive = value; }

    public void Initialize(IInputService inputService)
    {
        _input = inputService;
        _isActive = false;
    }

    private void Update()
    {
        if (_input == null || !_isActive) return;

        // Exit is checked first and returns, so a click in the same frame is not processed.
        if (_input.WasPressedThisFrame(ExitAction))
        {
            ExitInspection();
            return;
        }

        if (_input.WasPressedThisFrame(ClickAction))
        {
            TryPressButton();
        }
    }

    private void TryPressButton()
    {
        // Falls back to the main camera when no inspection camera is assigned; with neither, the
        // click is dropped.
        var camera = _inspectionCamera != null ? _inspectionCamera : Camera.main;
        if (camera == null) return;

        var pointerPosition = _input.ReadValue<Vector2>(PointerAction);
        var ray = camera.ScreenPointToRay(pointerPosition);

        // Only colliders on the button layer within the ray distance count; trigger colliders are
        // skipped.
        if (!Physics.Raycast(ray, out RaycastHit hit, _rayDistance, _buttonLayer, QueryTriggerInteraction.Ignore)) return;


        if (hit.collider.TryGetComponent(out CodeLockButton button))
        {
            button.Press();
        }

    }

    private void ExitInspection()
    {
        _isActive = false;
        _codeLock.ExitInspection();
        Debug.Log("CodeLock: Exit inspection");
    }

    private void OnDisable()
    {
        _isActive = false;
    }
}
