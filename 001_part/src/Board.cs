/*
 * Turns a board into an inspectable object whose items start hidden and appear as matching pickups
 * are reported on the room's event bus. Initialize hides the items, shows slot 0 and subscribes to
 * pickup events. Interact switches to the board camera and enables the drag controller.
 * ExitInspection, called back from that controller, reverses this. A pickup whose id matches a
 * hidden item shows that item and sets IsActive so the board can be inspected again. The optional
 * voice comment plays once, on the first inspection in which no item is hidden.
 */
using UnityEngine;
using DrameLor.Framework.Core.Events;

public class Board : Interactable
{
    [Header("Cameras")]
    [SerializeField] private GameObject _boardCamera;

    [Header("Board Items")]
    [SerializeField] private BoardItem[] _items;

    [Header("Controller")]
    [SerializeField] private BoardDragController _dragController;

    [Header("comments")]
    [SerializeField] private bool _needComment = false;
    [SerializeField] private int _commentIndex = 0;

    /// <summary>
    /// Set once the comment has played and never cleared, so the comment plays at most once per
    /// instance.
    /// </summary>
    private bool _isPlayed;

    private RoomRoot _root;

    private readonly SubscriptionBag _subscriptionBag = new();
    private IEventBus _eventBus;

    private bool _isInspecting;
    public bool IsInspecting
    {
        get { return _isInspecting; }
    }

    public override void Initialize(RoomRoot root)
    {
        _root = root;
        _eventBus = root.EventBus;
        _isInspecting = false;

        _boardCamera.SetActive(false);

        if (_dragController != null)
        {
            _dragController.IsActive = false;
        }

        InitializeItems();
        // Slot 0 is shown right after InitializeItems hid every item, so the first slot starts
        // visible while the rest wait for pickups.
        if (_items[0] != null)
        {
            _items[0].gameObject.SetActive(true);
        }

        // The bag is cleared before subscribing, the same call Dispose uses to drop the pickup
        // handler.
        _subscriptionBag.Clear();
        _subscriptionBag.Subscribe<ItemPickUpEvent>(_eventBus, OnItemPickedUp);
    }

    public override void Interact(Player player)
    {
        if (!IsActive || _isInspecting)
        {
            return;
        }

        EnterInspection();

        // Inspection has already started here. The voice comment waits until every item is shown,
        // so any hidden item returns early; empty slots are skipped as in the other loops.
        foreach (BoardItem item in _items)
        {
            if (item != null && !item.gameObject.activeInHierarchy)
            {
                return;
            }
        }

        if (_needComment && !_isPlayed)
        {
            _isPlayed = true;
            player.PlayVoiceByIndex(_commentIndex);
        }
    }

    private void EnterInspection()
    {
        _isInspecting = true;
        // IsActive stays false during inspection so Interact cannot start it again; ExitInspection
        // sets it back.
        IsActive = false;

        _root.TryEnterInspectionView();
        _boardCamera.SetActive(true);

        if (_dragController != null)
        {
            _dragController.IsActive = true;
        }
    }

    public void ExitInspection()
    {
        if (!_isInspecting)
        {
            return;
        }

        // The controller is turned off first; its IsActive setter ends any drag and removes the
        // hover highlight.
        if (_dragController != null)
        {
            _dragController.IsActive = false;
        }

        _isInspecting = false;
        IsActive = true;

        _root.TryExitInspectionView();
        _boardCamera.SetActive(false);
    }

    /// <summary>
    /// Matches the pickup's ItemId against the slots, and the first match ends the loop, so
    /// duplicate ids reveal only the first item. The paper sound plays for any non-null pickup,
    /// even when no slot matches.
    /// </summary>
    private void OnItemPickedUp(ItemPickUpEvent eventData)
    {
        if (eventData.PickupItem == null)
        {
            return;
        }

        string receivedItemId = eventData.PickupItem.ItemId;
        _root.PlayPaperSound();

        foreach (BoardItem item in _items)
        {
            if (item == null || item.ItemId != receivedItemId)
            {
                continue;
            }

            if (!item.gameObject.activeSelf)
            {
                item.gameObject.SetActive(true);
                // Setting IsActive lets the player inspect the board again to see the new item; an
                // item already shown changes nothing.
                IsActive = true;
            }

            return;
        }
    }

    private void InitializeItems()
    {
        foreach (BoardItem item in _items)
        {
            if (item == null)
            {
                continue;
            }

            item.Initialize(_root);
            // Each item is hidden only after its own Initialize has read its renderers and
            // rotation.
            item.gameObject.SetActive(false);
        }
    }

    public override void Dispose()
    {
        // Leaves inspection first, so the room view and camera are restored before the pickup
        // subscription is dropped.
        if (_isInspecting)
        {
            ExitInspection();
        }

        _subscriptionBag.Clear();

        if (_dragController != null)
        {
            _dragController.IsActive = false;
        }
    }
}
