/*
 * A key that opens in the inspection preview. Choosing the preview's action tells the player the
 * key was taken, unlocks the linked door and hides the key.
 */
using UnityEngine;

public class Key : Interactable, IInspectable
{
    [SerializeField] private RoomDoor _door;
    [Header("Inspection")]
    [SerializeField] private bool _needAction = false;
    [SerializeField] private GameObject _inspectionVisual;
    [SerializeField] private string _actionText;

    private RoomRoot _root;
    private Player _player;
    private ItemInspectionController _inspectionController;

    public string ActionText => _actionText;
    public bool NeedAction => _needAction;

    public override void Initialize(RoomRoot root)
    {
        _root = root;
        // The controller is looked up once here, so Interact logs an error if none exists when the
        // room initializes.
        _inspectionController = FindAnyObjectByType<ItemInspectionController>();
    }

    public override void Interact(Player player)
    {
        if (!IsActive) return;

        if (_inspectionController == null)
        {
            Debug.LogError($"Painting {name}: Inspection is not configured.");
            return;
        }

        _player = player;
        _inspectionController.Open(this, _inspectionVisual);
        _root.PlayKeySound();
    }

    public void ExecuteInspectionAction()
    {
        // Runs after the preview has closed, using the player stored by the latest Interact.
        _player.OnKeyTaked();
        _door.IsOpen = true;
        gameObject.SetActive(false);
    }

    public override void Dispose()
    {

    }
}
