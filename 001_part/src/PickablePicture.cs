/*
 * A picture the player opens in the inspection preview and then takes with the preview's action
 * button. Taking it marks it as picked up, hands it to the player, who passes it on to the room,
 * and hides it. An optional voice comment plays the first time the preview opens.
 */
using UnityEngine;

public class PickablePicture : Interactable, IPickupable, IInspectable
{
    [Header("Item Data")]
    [SerializeField] private string _itemId;

    [Header("Inspection")]
    [SerializeField] private bool _needAction = true;
    [SerializeField] private GameObject _inspectionVisual;
    [SerializeField] private string _actionText = "Положить на стол";

    [Header("comments")]
    [SerializeField] private bool _needComment;
    [SerializeField] private int _commentIndex;

    private bool _isPlayed;
    private Player _player;
    private ItemInspectionController _inspectionController;
    private bool _isPickedUp;

    public string ItemId => _itemId;
    public string ActionText => _actionText;
    public bool NeedAction => _needAction;


    public override void Initialize(RoomRoot root)
    {
        _isPickedUp = false;
        _inspectionController = FindAnyObjectByType<ItemInspectionController>();
    }

    public override void Interact(Player player)
    {
        // Once picked up, the picture ignores interaction even if IsActive is set again.
        if (!IsActive || _isPickedUp) return;

        if (_inspectionController == null || _inspectionVisual == null)
        {
            Debug.LogError($"Painting {name}: Inspection is not configured.");
            return;
        }

        _player = player;
        _inspectionController.Open(this, _inspectionVisual);

        // _isPlayed persists, so reopening the preview never repeats the comment.
        if(_needComment && !_isPlayed)
        {
            _isPlayed = true;
            player.PlayVoiceByIndex(_commentIndex);
        }
    }

    public void ExecuteInspectionAction()
    {
        CompletePickup();
    }

    public void CompletePickup()
    {
        // Guards against a second completion and against completing before any Interact has stored
        // the player.
        if (_isPickedUp || _player == null) return;

        _isPickedUp = true;
        IsActive = false;
        _player.TryTakeItem(this);
        gameObject.SetActive(false);
    }

    public override void Dispose()
    {
        _player = null;
    }
}
