/// <summary>
/// An item the player can pick up. Table, Board and Easel match it by ItemId.
/// </summary>
public interface IPickupable
{
    string ItemId { get; }
}
