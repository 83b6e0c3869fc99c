/// <summary>
/// An item ItemInspectionController can show close up. NeedAction shows the action button with
/// ActionText; the button runs ExecuteInspectionAction.
/// </summary>
public interface IInspectable
{
    string ActionText { get; }
    bool NeedAction { get; }
    void ExecuteInspectionAction();
}
