/*
 * Lets the pointer slide objects across the table while active. A press ray-casts against the
 * draggable layer, holding moves the hit object in a plane parallel to the table at its starting
 * height, and release drops it. The exit input ends the table inspection instead.
 */
using DrameLor.Framework.Input;
using UnityEngine;

public class TableDragController : MonoBehaviour
{
    private const string PointerAction = "PointerPosition";
    private const string DragAction = "Drag";
    private const string ExitAction = "Exit";

    [Header("References")]
    [SerializeField] private Table _table;
    [SerializeField] private Transform _tableSurface;

    [Header("Drag Settings")]
    [SerializeField] private LayerMask _draggableLayer;
    [SerializeField] private float _rayDistance = 20f;

    [Header("Table Bounds")]
    [SerializeField] private Vector2 _tableSize = new Vector2(2f, 1f);

    private IInputService _input;
    private bool _isActive;
    private Transform _draggedObject;
    private Vector3 _dragOffset;
    private Plane _dragPlane;
    private float _objectLocalHeight;

    public bool IsActive
    {
        get => _isActive;
        set => _isActive = value;
    }

    public void Initialize(IInputService inputService)
    {
        _input = inputService;
        StopDrag();
    }

    private void Update()
    {
        if (_input == null || !_isActive)
            return;

        if (_input.WasPressedThisFrame(ExitAction))
        {
            _table.ExitInspection();
            Debug.Log(ExitAction);
            return;
        }

        // Press, hold and release are checked independently, so the pressed frame both starts the
        // drag and applies the first move.
        if (_input.WasPressedThisFrame(DragAction))
        {
            TryStartDrag();
        }

        if (_input.IsPressed(DragAction))
        {
            Drag();
        }

        if (_input.WasReleasedThisFrame(DragAction))
        {
            StopDrag();
        }
    }

    private void TryStartDrag()
    {
        Camera camera = Camera.main;
        Vector2 pointerPosition = _input.ReadValue<Vector2>(PointerAction);
        Ray ray = camera.ScreenPointToRay(pointerPosition);

        if (!Physics.Raycast(
            ray,
            out RaycastHit hit,
            _rayDistance,
            _draggableLayer,
            QueryTriggerInteraction.Ignore))
        {
            return;
        }

        _draggedObject = hit.collider.transform;

        // Height is measured in table space, so the object keeps its distance above the surface,
        // for example 0.05 units, for the whole drag.
        _objectLocalHeight =
            _tableSurface.InverseTransformPoint(_draggedObject.position).y;

        Vector3 dragPlanePoint =
            _tableSurface.TransformPoint(new Vector3(0f, _objectLocalHeight, 0f));

        _dragPlane = new Plane(_tableSurface.up, dragPlanePoint);
        if (_dragPlane.Raycast(ray, out float enter))
        {
            Vector3 rayPoint = ray.GetPoint(enter);
            // Keeps the gap between the object and the point where the ray meets the plane, so the
            // object does not jump to sit directly under the pointer.
            _dragOffset = _draggedObject.position - rayPoint;
        }
        else
        {
            // A ray that is parallel to the plane or points away from it gives no grab point, so
            // the drag is cancelled.
            StopDrag();
        }


    }

    private void Drag()
    {
        if (_draggedObject == null)
            return;

        Camera camera = Camera.main;
        Vector2 pointerPosition = _input.ReadValue<Vector2>(PointerAction);
        Ray ray = camera.ScreenPointToRay(pointerPosition);

        // If the pointer ray misses the plane, the object stays where it was for this frame.
        if (!_dragPlane.Raycast(ray, out float enter))
            return;

        Vector3 targetPoint = ray.GetPoint(enter) + _dragOffset;
        Vector3 localTargetPoint = _tableSurface.InverseTransformPoint(targetPoint);

        // Clamped to a rectangle centred on the surface origin in its local space. With the
        // default size (2, 1), x stays within -1..1 and z within -0.5..0.5.
        localTargetPoint.x = Mathf.Clamp(
            localTargetPoint.x,
            -_tableSize.x * 0.5f,
            _tableSize.x * 0.5f);

        localTargetPoint.z = Mathf.Clamp(
            localTargetPoint.z,
            -_tableSize.y * 0.5f,
            _tableSize.y * 0.5f);

        localTargetPoint.y = _objectLocalHeight;

        _draggedObject.position =
            _tableSurface.TransformPoint(localTargetPoint);
    }

    private void StopDrag()
    {
        _draggedObject = null;
        _dragOffset = Vector3.zero;
    }
}
