/*
 * Handles pointer input while the board is inspected: hover highlighting, flipping the hovered
 * item, dragging items across the board surface and leaving inspection. Board toggles IsActive,
 * and Initialize must supply the input service before Update does anything. Each frame Update
 * checks Exit first, then refreshes hover, then handles flip, drag start, drag move and release in
 * that order. Dragging casts the pointer onto a plane parallel to the board at the item's own
 * depth, then clamps the result to a rectangle of _boardSize centred on the board surface's local
 * origin.
 */
using UnityEngine;
using DrameLor.Framework.Input;

public class BoardDragController : MonoBehaviour
{
    private const string PointerAction = "PointerPosition";
    private const string DragAction = "Drag";
    private const string RotateAction = "Interact";
    private const string ExitAction = "Exit";

    /// <summary>
    /// Which local plane of _boardSurface the items lie on: XY keeps local z as the depth, XZ keeps
    /// local y.
    /// </summary>
    public enum BoardPlane
    {
        XY,
        XZ
    }

    [Header("References")]
    [SerializeField] private Board _board;
    [SerializeField] private Transform _boardSurface;
    [SerializeField] private Camera _inspectionCamera;

    [Header("Interaction")]
    [SerializeField] private LayerMask _itemLayer;

    [SerializeField] private float _rayDistance = 20f;
    [SerializeField] private bool _debug;

    [Header("Board Bounds")]
    [SerializeField] private BoardPlane _boardPlane;
    /// <summary>
    /// Full width and height of the allowed area in board-local units, so items are clamped to half
    /// of each on either side of the origin. With XZ, the y component limits local z.
    /// </summary>
    [SerializeField] private Vector2 _boardSize = new Vector2(2f, 1f);

    private IInputService _input;
    private bool _isActive;

    public bool IsActive
    {
        get { return _isActive; }
        // Only a change of value matters; turning off ends any drag and clears the highlight, so
        // no item stays outlined after inspection.
        set
        {
            if (_isActive == value)
            {
                return;
            }

            _isActive = value;

            if (!_isActive)
            {
                StopDrag();
                SetHoveredItem(null);
            }
        }
    }

    private BoardItem _hoveredItem;
    private BoardItem _draggedItem;

    /// <summary>
    /// World offset from the pointer's hit on the drag plane to the item's position when it was
    /// grabbed, so the item doesn't jump to the cursor.
    /// </summary>
    private Vector3 _dragOffset;
    private Plane _dragPlane;

    /// <summary>
    /// The item's depth along the board normal in board-local units, held fixed for the whole drag.
    /// </summary>
    private float _objectLocalDepth;

    public void Initialize(IInputService inputService)
    {
        _input = inputService;
        IsActive = false;
        StopDrag();
        SetHoveredItem(null);
    }

    private void Update()
    {
        if (_input == null || !_isActive)
        {
            return;
        }

        // Exit returns before anything else, so a frame with Exit pressed neither flips nor drags.
        if (_input.WasPressedThisFrame(ExitAction))
        {
            _board.ExitInspection();
            return;
        }

        UpdateHover();

        if (_input.WasPressedThisFrame(RotateAction))
        {
            TryRotateItem();
        }

        if (_input.WasPressedThisFrame(DragAction))
        {
            TryStartDrag();
        }

        // IsPressed is also true in the press frame, so Drag runs right after TryStartDrag in that
        // frame.
        if (_input.IsPressed(DragAction))
        {
            Drag();
        }

        if (_input.WasReleasedThisFrame(DragAction))
        {
            StopDrag();
        }
    }

    private Camera GetCamera()
    {
        // Falls back to Camera.main when no inspection camera is assigned.
        return _inspectionCamera != null ? _inspectionCamera : Camera.main;
    }

    private Ray GetPointerRay()
    {
        Vector2 pointerPosition = _input.ReadValue<Vector2>(PointerAction);
        return GetCamera().ScreenPointToRay(pointerPosition);
    }

    private BoardItem GetItemUnderPointer()
    {
        // GetPointerRay calls GetCamera again, so no ray is built without a camera.
        if (GetCamera() == null)
        {
            return null;
        }

        Ray ray = GetPointerRay();
        if (!Physics.Raycast(ray, out RaycastHit hit, _rayDistance, _itemLayer, QueryTriggerInteraction.Ignore))
        {
            return null;
        }

        // The hit collider may sit below the item in the hierarchy, so the BoardItem is looked up
        // on the hit object or its parents.
        return hit.collider.GetComponentInParent<BoardItem>();
    }

    private void UpdateHover()
    {
        // While dragging, the highlight stays on the dragged item even if the pointer slips off
        // it.
        if (_draggedItem != null)
        {
            SetHoveredItem(_draggedItem);
            return;
        }

        SetHoveredItem(GetItemUnderPointer());
    }

    private void SetHoveredItem(BoardItem item)
    {
        if (_hoveredItem == item)
        {
            return;
        }

        if (_hoveredItem != null)
        {
            _hoveredItem.SetHighlight(false);
        }

        _hoveredItem = item;

        if (_hoveredItem != null)
        {
            _hoveredItem.SetHighlight(true);

            if (_debug)
            {
                Debug.Log("Board hover: " + _hoveredItem.name);
            }
        }
    }

    private void TryRotateItem()
    {
        // Flipping is ignored during a drag and when nothing is hovered.
        if (_draggedItem != null || _hoveredItem == null)
        {
            return;
        }

        if (_debug)
        {
            Debug.Log("Board flip: " + _hoveredItem.name);
        }

        _hoveredItem.Flip();
    }

    private void TryStartDrag()
    {
        BoardItem item = GetItemUnderPointer();

        // An item in the middle of a flip is not picked up.
        if (item == null || item.IsRotating)
        {
            return;
        }

        _draggedItem = item;

        Vector3 localPosition = _boardSurface.InverseTransformPoint(_draggedItem.transform.position);

        Vector3 planeNormal;
        Vector3 planePoint;

        // Example with XY: an item at board-local (0.3, 0.2, -0.05) gets depth -0.05 and a plane
        // through local (0, 0, -0.05) that faces the board's forward axis.
        if (_boardPlane == BoardPlane.XY)
        {
            _objectLocalDepth = localPosition.z;
            planeNormal = _boardSurface.forward;
            planePoint = _boardSurface.TransformPoint(new Vector3(0f, 0f, _objectLocalDepth));
        }
        else
        {
            _objectLocalDepth = localPosition.y;
            planeNormal = _boardSurface.up;
            planePoint = _boardSurface.TransformPoint(new Vector3(0f, _objectLocalDepth, 0f));
        }

        _dragPlane = new Plane(planeNormal, planePoint);

        Ray ray = GetPointerRay();
        // A ray parallel to the plane or pointing away from it gives no hit, and the drag is
        // cancelled before it starts.
        if (!_dragPlane.Raycast(ray, out float enter))
        {
            StopDrag();
            return;
        }

        Vector3 hitPoint = ray.GetPoint(enter);
        _dragOffset = _draggedItem.transform.position - hitPoint;

        SetHoveredItem(_draggedItem);
    }

    private void Drag()
    {
        if (_draggedItem == null)
        {
            return;
        }

        Ray ray = GetPointerRay();

        // In frames where the pointer ray misses the plane, the item stays where it was.
        if (!_dragPlane.Raycast(ray, out float enter))
        {
            return;
        }

        // Example with the default size (2, 1) on XY: a target at local (1.4, -0.7, z) is clamped
        // to (1, -0.5) and its z is reset to the grab depth.
        Vector3 worldPosition = ray.GetPoint(enter) + _dragOffset;
        Vector3 localPosition = _boardSurface.InverseTransformPoint(worldPosition);

        if (_boardPlane == BoardPlane.XY)
        {
            localPosition.x = Mathf.Clamp(localPosition.x, -_boardSize.x * 0.5f, _boardSize.x * 0.5f);
            localPosition.y = Mathf.Clamp(localPosition.y, -_boardSize.y * 0.5f, _boardSize.y * 0.5f);
            localPosition.z = _objectLocalDepth;
        }
        else
        {
            localPosition.x = Mathf.Clamp(localPosition.x, -_boardSize.x * 0.5f, _boardSize.x * 0.5f);
            localPosition.z = Mathf.Clamp(localPosition.z, -_boardSize.y * 0.5f, _boardSize.y * 0.5f);
            localPosition.y = _objectLocalDepth;
        }

        _draggedItem.transform.position = _boardSurface.TransformPoint(localPosition);
    }

    private void StopDrag()
    {
        _draggedItem = null;
        _dragOffset = Vector3.zero;
    }

    private void OnDisable()
    {
        // Clears drag and hover directly as well, because the setter skips the cleanup when
        // IsActive was already false.
        IsActive = false;
        StopDrag();
        SetHoveredItem(null);
    }
}
