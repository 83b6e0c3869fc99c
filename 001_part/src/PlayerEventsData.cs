using DrameLor.Framework.Core.Events;

/// <summary>
/// Published by PlayerInteraction with the target's InteractionText when a new target is detected.
/// </summary>
public readonly struct InteractiorDetectedEvent
{
    public readonly string InteractorText;

    public InteractiorDetectedEvent(string interactorText)
    {
        InteractorText = interactorText;
    }
}

/// <summary>
/// Published by PlayerInteraction when the current target is lost.
/// </summary>
public readonly struct InteractorLostEvent
{
}

/// <summary>
/// Published by PlayerRoot.OnItemPickedUp.
/// </summary>
public readonly struct ItemPickUpEvent
{
    public readonly IPickupable PickupItem;

    public ItemPickUpEvent(IPickupable item)
    {
        PickupItem = item;
    }
}
