/*
 * Collects pictures onto a table. Each item-pickup event from the room's bus is matched by id to a
 * hidden painting copy, which is then shown; once every copy is visible, the linked carpet becomes
 * active. Interacting with the table switches to the table camera through the room's inspection
 * view until ExitInspection is called.
 */
using System;
using DrameLor.Framework.Core.Events;
using UnityEngine;

/// <summary>
/// Marks a painting copy on the table; its id must equal a pickup's ItemId for Table to reveal it.
/// </summary>
public class DraggablePainting : MonoBehaviour
{
    [SerializeField] private string _itemId;

    public string ItemId => _itemId;

    public void Initialize()
    {
        
    }
}

public class Table : Interactable
{
    [Header("Cameras")]
    [SerializeField] private GameObject _tableCamera;

    [Header("Draggables")]
    [SerializeField] private DraggablePainting[] _painting;

    [Header("other links")]
    [SerializeField] private KeyCarpet _keyCarpet;
    [Header("triggers")]
    [SerializeField] private bool _needComment;

    private readonly SubscriptionBag _subscriptionBag = new SubscriptionBag();
    private RoomRoot _root;
    private bool _isInspecting;
    private IEventBus _eventBus;
    private bool _isPlayed;

    public override void Initialize(RoomRoot root)
    {
        _root = root;
        _eventBus = _root.EventBus;
        // The table starts unusable with all copies hidden; the first matching pickup activates
        // it.
        IsActive = false;
        _tableCamera.gameObject.SetActive(false);
        ToggleAllDraggablesVisibility(false);
        SubscribeToEvents();
    }

    public override void Interact(Player player)
    {
        if (!IsActive || _isInspecting) return;

        EnterInspection();

        if(_needComment && !_isPlayed)
        {
            // The voice line plays only once every painting is shown. Otherwise the return leaves
            // _isPlayed false, so a later visit can still trigger it.
            foreach(var p in _painting)
            {
                if (!p.gameObject.activeInHierarchy)
                    return;
            }

            _isPlayed = true;
            player.PlayVoiceByIndex(2);
        }
    }

    private void EnterInspection()
    {
        _isInspecting = true;
        IsActive = false;
        _root.TryEnterInspectionView();
        _tableCamera.gameObject.SetActive(true);
    }

    public void ExitInspection()
    {
        // Ignored unless inspecting, so repeated exit calls do not flip the state or the camera
        // twice.
        if (!_isInspecting) return;

        IsActive = true;
        _isInspecting = false;
        _root.TryExitInspectionView();
        _tableCamera.gameObject.SetActive(false);
    }

    public void OnPaintingPickedup(IPickupable item)
    {
        foreach (DraggablePainting p in _painting)
        {
            // Ids are compared exactly; a pickup whose id matches no painting changes nothing.
            if (p.ItemId == item.ItemId)
            {
                if (!IsActive)
                    IsActive = true;

                p.gameObject.SetActive(true);
                _root.PlayPaperSound();

                // Checked after each reveal, so the carpet becomes active on the pickup that shows
                // the last painting.
                if (CheckAllPaintingsOnTable())
                    _keyCarpet.IsActive = true;

                break;
            }
        }
    }

    private void ToggleAllDraggablesVisibility(bool value)
    {
        foreach (var p in _painting)
        {
            p.gameObject.SetActive(value);
        }
    }

    private bool CheckAllPaintingsOnTable()
    {
        foreach (DraggablePainting p in _painting)
        {
            if (!p.gameObject.activeInHierarchy)
                return false;
        }

        return true;
    }

    private void SubscribeToEvents()
    {
        _subscriptionBag.Subscribe<ItemPickUpEvent>(_eventBus, OnItemPickedUp);
    }

    private void UnsubscribeToEvents()
    {
        _subscriptionBag.Clear();
    }

    private void OnItemPickedUp(ItemPickUpEvent eventData)
    {
        OnPaintingPickedup(eventData.PickupItem);
    }

    public override void Dispose()
    {
        UnsubscribeToEvents();
    }
}
