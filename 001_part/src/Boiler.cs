/*
 * Puts the player into a boiler inspection view and enables a controller that listens for the exit
 * input. Interact enters inspection and may play a one-time voice comment. ExitInspection, reached
 * from that controller, restores the room view, and Dispose leaves inspection if it is still open.
 * The camera and controller are optional and are checked for null at each use.
 */
using UnityEngine;

public class Boiler : Interactable
{
    [Header("Cameras")]
    [SerializeField] private GameObject _boilerCamera;

    [Header("Controller")]
    [SerializeField] private BoilerInspectionController _controller;

    [Header("comments")]
    [SerializeField] private bool _needComment = false;
    [SerializeField] private int _commentIndex = 0;

    /// <summary>
    /// Never reset, so the comment plays only on the first inspection.
    /// </summary>
    private bool _isPlayed;

    private RoomRoot _root;

    private bool _isInspecting;
    public bool IsInspecting
    {
        get { return _isInspecting; }
    }

    public override void Initialize(RoomRoot root)
    {
        _root = root;
        _isInspecting = false;

        if (_boilerCamera != null)
        {
            _boilerCamera.SetActive(false);
        }

        if (_controller != null)
        {
            _controller.IsActive = false;
        }
    }

    public override void Interact(Player player)
    {
        // Interacting again while the boiler view is open is ignored.
        if (!IsActive || _isInspecting)
        {
            return;
        }

        EnterInspection();

        if (_needComment && !_isPlayed)
        {
            _isPlayed = true;
            player.PlayVoiceByIndex(_commentIndex);
        }
    }

    private void EnterInspection()
    {
        _isInspecting = true;
        IsActive = false;

        _root.TryEnterInspectionView();

        if (_boilerCamera != null)
        {
            _boilerCamera.SetActive(true);
        }

        if (_controller != null)
        {
            _controller.IsActive = true;
        }
    }

    public void ExitInspection()
    {
        if (!_isInspecting)
        {
            return;
        }

        _isInspecting = false;
        // Making IsActive true again lets the player re-enter the view later.
        IsActive = true;

        if (_controller != null)
        {
            _controller.IsActive = false;
        }

        if (_boilerCamera != null)
        {
            _boilerCamera.SetActive(false);
        }

        // The room view is restored last, after the camera and controller are off.
        _root.TryExitInspectionView();
    }

    public override void Dispose()
    {
        if (_isInspecting)
        {
            ExitInspection();
        }

        if (_controller != null)
        {
            _controller.IsActive = false;
        }
    }
}
