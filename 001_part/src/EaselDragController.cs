/*
 * Lets the player drag easel pieces across the easel surface with the pointer during inspection. A
 * press raycasts for a piece and fixes a drag plane parallel to the surface at that piece's local
 * depth. While the button is held, the piece follows the pointer on that plane, clamped to the
 * surface rectangle. On release it snaps home if close enough and reports to the easel, and
 * turning IsActive off drops any drag without snapping.
 */
using DrameLor.Framework.Input;
using UnityEngine;

public class EaselDragController : MonoBehaviour
{
    private const string PointerAction = "PointerPosition";
    private const string DragAction = "Drag";
    private const string ExitAction = "Exit";
    [SerializeField]
    private float _rayDistance = 20f;
    [Header("References")]
    [SerializeField]
    private Easel _easel;
    [SerializeField]
    private Transform _easelSurface;
    [SerializeField]
    private Camera _inspectionCamera;

    [Header("Interaction")] [SerializeField]
    private LayerMask _pieceLayer;

    private IInputService _input;
    private bool _isActive;
    public bool IsActive
    {
        get => _isActive;
        set
        {
            // No-op when unchanged; switching off calls StopDrag(false) so a held piece is left
            // where it is.
            if (_isActive == value) return;
            _isActive = value;
            if (!_isActive)
            {
                StopDrag(false);
            }
        }
    }

    private EaselPiece _draggedPiece;
    private Plane _dragPlane;
    private Vector3 _dragOffset;
    private float _localDepth;

    [Header("Movement")]
    [SerializeField]
    private Vector2 _surfaceSize = new Vector2(2f, 1.5f);
    [SerializeField]
    private float _snapDistance = 0.15f;
    public void Initialize(IInputService inputService)
    {
        _input = inputService;
        // Writes the field directly, skipping the setter, and clears any drag explicitly instead.
        _isActive = false;
        StopDrag(false);
    }

    private void Update()
    {
        if (_input == null || !_isActive) return;

        // Exit returns before drag handling; the easel's ExitInspection in turn deactivates its
        // controller.
        if (_input.WasPressedThisFrame(ExitAction))
        {
            _easel.ExitInspection();
            return;
        }

        // Press, hold and release are handled in that order each frame; Drag and StopDrag do
        // nothing when no piece is held.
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
            StopDrag(true);
        }
    }

    private Camera GetCamera()
    {
        return _inspectionCamera != null
            ? _inspectionCamera
            : Camera.main;
    }

    private Ray GetPointerRay()
    {
        var pointerPosition =
            _input.ReadValue<Vector2>(PointerAction);


        return GetCamera().ScreenPointToRay(pointerPosition);
    }

    private void TryStartDrag()
    {
        if (GetCamera() == null ||
            _easelSurface == null)
        {
            return;
        }

        Ray ray = GetPointerRay();


        if (!Physics.Raycast(
                ray,
                out RaycastHit hit,
                _rayDistance,
                _pieceLayer,
                QueryTriggerInteraction.Ignore))
        {
            return;
        }


        // Searches parents so hits on child colliders still find the piece; placed pieces cannot
        // be grabbed again.
        EaselPiece piece =
            hit.collider.GetComponentInParent<EaselPiece>();


        if (piece == null || piece.IsPlaced)
        {
            return;
        }


        _draggedPiece = piece;


        Vector3 localPosition =
            _easelSurface.InverseTransformPoint(
                piece.transform.position);


        // Keeping this depth makes the plane and every moved position stay at the piece's own
        // offset from the surface.
        _localDepth = localPosition.z;


        Vector3 planeOrigin =
            _easelSurface.TransformPoint(
                new Vector3(
                    0f,
                    0f,
                    _localDepth));


        _dragPlane = new Plane(
            _easelSurface.forward,
            planeOrigin);


        // The offset between the piece and the grab point keeps the piece from jumping its centre
        // to the pointer. If the ray is parallel to the plane, the grab is cancelled.
        if (_dragPlane.Raycast(
                ray,
                out float distance))
        {
            Vector3 grabPoint = ray.GetPoint(distance);


            _dragOffset =
                piece.transform.position - grabPoint;
        }
        else
        {
            StopDrag(false);
        }
    }


    private void Drag()
    {
        if (_draggedPiece == null)
        {
            return;
        }


        Ray ray = GetPointerRay();


        // Frames where the ray misses the plane leave the piece where it was.
        if (!_dragPlane.Raycast(
                ray,
                out float distance))
        {
            return;
        }


        Vector3 requestedWorldPosition =
            ray.GetPoint(distance) +
            _dragOffset;


        Vector3 localPosition =
            _easelSurface.InverseTransformPoint(
                requestedWorldPosition);


        // With the default _surfaceSize of (2, 1.5), x is held in [-1, 1] and y in [-0.75, 0.75]
        // in surface-local units.
        localPosition.x =
            Mathf.Clamp(
                localPosition.x,
                -_surfaceSize.x * 0.5f,
                 _surfaceSize.x * 0.5f);


        localPosition.y =
            Mathf.Clamp(
                localPosition.y,
                -_surfaceSize.y * 0.5f,
                 _surfaceSize.y * 0.5f);


        localPosition.z = _localDepth;


        _draggedPiece.transform.position =
            _easelSurface.TransformPoint(
                localPosition);
    }


    private void StopDrag(bool checkSnap)
    {
        if (_draggedPiece == null)
        {
            return;
        }


        // Drag state is cleared before the snap check, so the piece is released whether or not it
        // snaps.
        EaselPiece piece = _draggedPiece;


        _draggedPiece = null;
        _dragOffset = Vector3.zero;


        if (!checkSnap ||
            piece.IsPlaced)
        {
            return;
        }


        // World-space distance to the pose recorded by EaselPiece.Initialize. At or below
        // _snapDistance the piece animates home and the easel rechecks completion.
        float distance =
            piece.DistanceToCorrectPosition();


        if (distance <= _snapDistance)
        {
            piece.Place();
            _easel.OnPiecePlaced(piece);
        }
    }


    private void OnDisable()
    {
        _isActive = false;
        StopDrag(false);
    }
}
