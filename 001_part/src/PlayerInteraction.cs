/*
 * Picks the object the player is looking at and lets them use it. Each frame, while the player is
 * active, a ray from the camera selects an active Interactable. A change of target swaps the
 * outline and publishes a lost or detected event on the bus, and an interact press clears the
 * target and calls Interact. When the player is inactive or the component is disabled or disposed,
 * the target is cleared so no outline or prompt is left behind.
 */
using System;
using DG.Tweening;
using DrameLor.Framework.Core.Events;
using DrameLor.Framework.Input;
using UnityEngine;

public class PlayerInteraction : MonoBehaviour, IDisposable
{
    [Header("Settings")]
    [SerializeField] private float _interactionDistance = 2.5f;
    /// <summary>
    /// -1 sets every bit, so by default every layer can be hit.
    /// </summary>
    [SerializeField] private LayerMask _interactionMask = -1;

    private Player _root;
    private IEventBus _eventsBus;

    private IInputService _inputService;

    private Cinemachine.CinemachineVirtualCamera _playerCam => _root.PlayerCam;

    private Interactable _currentInteractable;

    private bool _isDisposed;

    public void Initialize(Player root, IInputService inputService, IEventBus eventBus)
    {
        _root = root;

        _inputService = inputService;
        _eventsBus = eventBus;
        _isDisposed = false;
    }

    private void Update()
    {
        if (_isDisposed || _root == null)
            return;

        if (_root.IsActive == false)
        {
            ClearInteraction();
            return;
        }

        FindInteractable();
        InteractionPressHandler();
    }

    private void InteractionPressHandler()
    {
        if (_inputService.InteractPressed)
        {
            OnInteract();
        }
    }

    private void FindInteractable()
    {
        Interactable newInteractable = null;

        Ray ray = new(_playerCam.transform.position, _playerCam.transform.forward);

        // Triggers are ignored, and hit.transform is the attached Rigidbody's transform when there
        // is one, so the Interactable must sit on that object.
        if (Physics.Raycast(ray, out RaycastHit hit, _interactionDistance, _interactionMask, QueryTriggerInteraction.Ignore) &&
            hit.transform.TryGetComponent(out Interactable interactable) &&
            interactable.IsActive)
        {
            newInteractable = interactable;
        }

        SetCurrentInteractable(newInteractable);
    }

    public void OnInteract()
    {
        if (_root == null || _root.IsActive == false)
            return;

        Interactable interactable = _currentInteractable;
        if (interactable == null)
            return;

        // Clearing first removes the outline and publishes the lost event before Interact runs; if
        // the object is still in view and active, the next frame detects it again.
        ClearInteraction();
        interactable.Interact(_root);
    }

    private void SetCurrentInteractable(Interactable interactable)
    {
        // Same target as last frame: returning here keeps the events from firing every frame.
        if (_currentInteractable == interactable)
        {
            return;
        }

        // Switching from A to B removes A's outline and publishes lost, then outlines B and
        // publishes detected.
        if (_currentInteractable != null)
        {
            _currentInteractable.ToggleOutline(false);
            OnInteractorLost();
        }

        _currentInteractable = interactable;

        if (_currentInteractable != null)
        {
            _currentInteractable.ToggleOutline(true);
            OnInteractorDetected(_currentInteractable);
        }
    }

    private void OnInteractorDetected(Interactable interactable)
    {
        _eventsBus.Publish<InteractiorDetectedEvent>(new InteractiorDetectedEvent(interactable.InteractionText));
    }

    private void OnInteractorLost()
    {
        _eventsBus.Publish<InteractorLostEvent>(new InteractorLostEvent());
    }

    private void ClearInteraction()
    {
        SetCurrentInteractable(null);
    }

    private void OnDisable()
    {
        ClearInteraction();
    }

    public void Dispose()
    {
        if (_isDisposed)
            return;

        _isDisposed = true;
        ClearInteraction();
        enabled = false;
    }
}
