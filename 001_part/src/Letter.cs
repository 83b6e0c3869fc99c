/*
 * An inspectable letter that, once activated elsewhere, opens an inspection view of its visual,
 * plays a voice line and opens the linked door. Initialize starts it inactive and finds the
 * scene's inspection controller; without one, interaction only logs an error.
 */
using UnityEngine;

public class Letter : Interactable, IInspectable
{
    [Header("Inspection")]
    [SerializeField]
    private bool _needAction;

    [SerializeField]
    private GameObject _inspectionVisual;

    [SerializeField]
    private string _actionText;
    [Header("other")]
    [SerializeField]
    private RoomDoor _door;

    private ItemInspectionController _inspectionController;

    public string ActionText => _actionText;

    public bool NeedAction => _needAction;

    public override void Initialize(RoomRoot root)
    {
        IsActive = false;

        _inspectionController =
            FindAnyObjectByType<ItemInspectionController>();

    }

    public override void Interact(Player player)
    {
        if (_inspectionController == null)
        {
            Debug.LogError($"Painting {name}: Inspection is not configured.");

            return;
        }
        player.PlayVoiceByIndex(17);
        _inspectionController.Open(
            this,
            _inspectionVisual);

        _door.IsOpen = true;
    }

    /// <summary>
    /// Empty: the letter performs nothing when its inspection action runs.
    /// </summary>
    public void ExecuteInspectionAction()
    {
    }

    public override void Dispose()
    {

    }
}
