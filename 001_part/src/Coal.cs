/*
 * Lets the player fill an empty held shovel with coal and then has the linked furnace refresh its
 * note; otherwise shows a message that a shovel is needed or is already full.
 */
using UnityEngine;

public class Coal : Interactable
{
    [SerializeField]
    private Furnace _furnance;
    public override void Initialize(RoomRoot root)
    {

    }

    public override void Interact(Player player)
    {
        if (player.IsShovleOnHand)
        {
            if (player.Shovle.IsEmpty)
            {
                player.TryTakeCoal();
                _furnance.UpdateNote();
            }
            else player.ShowInteractionMessage("Больше не взять");
        }
        else player.ShowInteractionMessage("Нужна лопата");
    }

    public override void Dispose()
    {
        
    }
}
