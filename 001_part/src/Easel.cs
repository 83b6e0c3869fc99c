/*
 * Runs a jigsaw-style puzzle on an easel. Pieces start hidden at scattered spots and appear as
 * matching items are picked up. Interact switches to the inspection camera and enables the drag
 * controller, which reports each snap through OnPiecePlaced. Once every piece is visible and
 * placed, a timed routine hides the bed, plays the fall animation, opens the door and finally
 * disables the easel.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using DrameLor.Framework.Core.Events;

public class Easel : Interactable
{
    [Header("Camera")] [SerializeField]
    GameObject _easelCamera;
    [Header("Puzzle Pieces")] [SerializeField]
    private EaselPiece[] _pieces;
    [Header("Puzzle Surface")] [SerializeField]
    private Transform _easelSurface;
    [Header("Scatter Settings")]
    [SerializeField]
    private Vector2 _scatterSize = new Vector2(2f, 1.5f);
    [SerializeField]
    private float _minimumPieceDistance = 0.25f;
    [SerializeField]
    private float _minimumDistanceFromCorrect = 0.3f;
    [SerializeField]
    private int _scatterAttempts = 100;
    [Header("Controller")]
    [SerializeField]
    private EaselDragController _controller;

    [SerializeField] private EaselFallAnimation _fallAnimation;
    [SerializeField] private GameObject _fallVisual;

    [Header("Completion")] [SerializeField]
    private GameObject _bedModel;

    [SerializeField] private RoomDoor _door;

    [Header("comments")]
    [SerializeField]
    bool _needComment;
    [SerializeField]
    int _commentIndex;
    bool _isPlayed;
    private RoomRoot _root;
    Player _player;
    private IEventBus _eventBus;
    private bool _isInspecting;
    private bool _isCompleted;

    private readonly SubscriptionBag _subscriptionBag = new();

    public bool IsCompleted => _isCompleted;

    public override void Initialize(RoomRoot root)
    {
        _root = root;
        _eventBus = root.EventBus;

        _isInspecting = false;
        _isCompleted = false;
        IsActive = false;
        // The bed stays shown and the door inactive until the puzzle is solved.
        _bedModel.gameObject.SetActive(true);
        _door.IsActive = false;

        if (_easelCamera != null)
        {
            _easelCamera.SetActive(false);
        }

        if (_controller != null)
        {
            _controller.IsActive = false;
        }

        // Each piece records its current pose as the correct one here, so this loop must run
        // before ScatterPieces moves the pieces.
        foreach (var piece in _pieces)
        {
            if (piece == null) continue;


            piece.Initialize();
        }

        ScatterPieces();

        // Pieces are hidden after scattering; OnItemPickedUp shows them again one at a time.
        foreach (var piece in _pieces)
        {
            if (piece != null)
            {
                piece.gameObject.SetActive(false);
            }
        }

        _subscriptionBag.Clear();

        _subscriptionBag.Subscribe<ItemPickUpEvent>(
            _eventBus,
            OnItemPickedUp);

    }

    public override void Interact(Player player)
    {
        // Ignored until a piece has been collected, which sets IsActive, and while an inspection
        // is already running.
        if (!IsActive || _isInspecting) return;
        _player = player;
        EnterInspection();
    }

    private void EnterInspection()
    {
        _isInspecting = true;
        // IsActive is cleared during inspection so the easel cannot be entered twice;
        // ExitInspection restores it.
        IsActive = false;
        _root.TryEnterInspectionView();

        if (_easelCamera != null)
        {
            _easelCamera.SetActive(true);
        }

        if (_controller != null)
        {
            _controller.IsActive = true;
        }

    }

    public void ExitInspection()
    {
        // The guard makes repeated calls harmless, since the drag controller, the fall animation
        // and the completion routine can all call this.
        if (!_isInspecting) return;
        _isInspecting = false;
        IsActive = true;
        if (_controller != null)
        {
            _controller.IsActive = false;
        }

        if (_easelCamera != null)
        {
            _easelCamera.SetActive(false);
        }

        _root.TryExitInspectionView();
    }

    /// <summary>
    /// For each piece, samples up to _scatterAttempts random points in a _scatterSize rectangle
    /// centred on the surface's local origin. It takes the first point that is far enough from the
    /// piece's correct spot and from every earlier scattered piece. If no sample qualifies, the one
    /// with the highest score is kept.
    /// </summary>
    private void ScatterPieces()
    {
        if (_easelSurface == null)
        {
            Debug.LogError($"Easel: EaselSurface is not assigned!", this);
            return;
        }

        _root.PlayPaperSound();

        List<Vector2> scatterCenters = new();

        foreach (var piece in _pieces)
        {
            if (piece == null) continue;

            var correctLocalPosition = _easelSurface.InverseTransformPoint(piece.CorrectPosition);
            Vector2 pieceCenter = new Vector2(correctLocalPosition.x, correctLocalPosition.y);

            // If _scatterAttempts is zero, the piece ends up at the surface origin.
            Vector2 bestPosition = Vector2.zero;
            float bestScore = float.NegativeInfinity;

            for (int i = 0; i < _scatterAttempts; i++)
            {
                Vector2 candidate = new Vector2(
                    UnityEngine.Random.Range(
                        -_scatterSize.x * 0.5f,
                        _scatterSize.x * 0.5f),

                    UnityEngine.Random.Range(
                        -_scatterSize.y * 0.5f,
                        _scatterSize.y * 0.5f));


                float distanceFromCorrect = Vector2.Distance(
                    candidate,
                    pieceCenter);


                // With no earlier pieces this stays at MaxValue, so only the distance from the
                // correct spot decides for the first piece.
                float minimumDistance = float.MaxValue;

                foreach (var previous in scatterCenters)
                {
                    minimumDistance = Mathf.Min(
                        minimumDistance,
                        Vector2.Distance(candidate, previous));
                }


                bool valid =
                    distanceFromCorrect >= _minimumDistanceFromCorrect &&
                    minimumDistance >= _minimumPieceDistance;


                if (valid)
                {
                    bestPosition = candidate;
                    break;
                }


                // Score is the smaller of the two margins. For example, 0.2 from the correct spot
                // and 0.5 from the nearest piece gives min(0.2 - 0.3, 0.5 - 0.25) = -0.1.
                float score = Mathf.Min(
                    distanceFromCorrect - _minimumDistanceFromCorrect,
                    minimumDistance - _minimumPieceDistance);


                if (score > bestScore)
                {
                    bestScore = score;
                    bestPosition = candidate;
                }
            }


            scatterCenters.Add(bestPosition);


            // Keeps the correct local depth so the scattered piece stays in the surface plane.
            Vector3 localPosition = new Vector3(
                bestPosition.x,
                bestPosition.y,
                correctLocalPosition.z);


            piece.SetScatteredPosition(
                _easelSurface.TransformPoint(localPosition));
        }
    }

    public void OnPiecePlaced(EaselPiece piece)
    {
        // Completion needs every non-null piece to be both active (collected) and placed; any
        // hidden or loose piece returns early.
        if (_isCompleted || piece == null) return;

        foreach (var p in _pieces)
        {
            if (p == null) continue;

            if (!p.gameObject.activeSelf || !p.IsPlaced)
            {
                return;
            }
        }

        _isCompleted = true;

        Debug.Log("Easel: Puzzle completed!");
        // The voice comment plays at most once, using the player stored by Interact.
        if (_needComment && !_isPlayed)
        {
            _isPlayed = true;
            _player.PlayVoiceByIndex(_commentIndex);
        }
        StartCoroutine(PuzzleCompleteRoutine());
    }

    /// <summary>
    /// Realtime waits keep this running even if time scale is zero. After 2 s the bed hides and the
    /// fall starts; after 1 s more the fall visual appears and inspection ends; after a final
    /// second the easel deactivates itself.
    /// </summary>
    private IEnumerator PuzzleCompleteRoutine()
    {
        yield return new WaitForSecondsRealtime(2);
        _bedModel.gameObject.SetActive(false);

        _fallAnimation.PlayFall();
        _door.IsActive = true;
        _door.IsOpen = true;
        yield return new WaitForSecondsRealtime(1);

        _fallVisual.gameObject.SetActive(true);
        ExitInspection();
        yield return new WaitForSecondsRealtime(1);
        // Set after ExitInspection, which had turned IsActive back on.
        IsActive = false;
        gameObject.SetActive(false);
    }
    private void OnItemPickedUp(ItemPickUpEvent eventData)
    {
        if (eventData.PickupItem == null)
        {
            return;
        }

        string itemId = eventData.PickupItem.ItemId;

        // Only the first piece with a matching ItemId is considered; if it is already visible,
        // nothing changes.
        foreach (var piece in _pieces)
        {
            if (piece == null) continue;

            if (piece.ItemId != itemId) continue;

            if (!piece.gameObject.activeSelf)
            {
                piece.gameObject.SetActive(true);
                IsActive = true;
                Debug.Log($"Easel: Piece collected: {itemId}");
            }


            return;
        }
    }

    /// <summary>
    /// Leaves inspection first so the camera and view are restored before the pickup subscription
    /// is cleared.
    /// </summary>
    public override void Dispose()
    {
        if (_isInspecting)
        {
            ExitInspection();
        }

        _subscriptionBag.Clear();

        if (_controller != null)
        {
            _controller.IsActive = false;
        }
    }
}
