/*
 * World shovel pickup: the shovel appears in the player's hands, this object hides itself, a sound
 * plays and an optional lamp object is shown.
 */
using UnityEngine;

public class Shovle : Interactable
{
    [Header("optional")]
    [SerializeField]
    private Lamp _lamp;
    private RoomRoot _root;
    public override void Initialize(RoomRoot root)
    {
        _root = root;
    }

    public override void Interact(Player player)
    {
        player.ToggleShovleVisibility(true);
        gameObject.SetActive(false);
        _root.PlayTakeShovleSound();
        if (_lamp != null) _lamp.gameObject.SetActive(true);
    }
    public override void Dispose()
    {

    }
}
