/*
 * Acts as the player's hub. Initialize hands the input service and event bus to the movement and
 * interaction parts, and several methods forward sounds, messages, pickups and key events to the
 * owning PlayerRoot. It also keeps the hand lamp light and the shovel apart: showing one hides the
 * other if it is currently active.
 */
using System;
using Cinemachine;
using DrameLor.Framework.Core.Events;
using DrameLor.Framework.Input;
using UnityEngine;

[RequireComponent(typeof(CharacterController))]
public class Player : MonoBehaviour, IDisposable
{
    [Header("Components")]
    [SerializeField] private PlayerMovment _movment;
    [SerializeField] private PlayerInteraction _interaction;

    [Header("Other")]
    [SerializeField] private CinemachineVirtualCamera _playerCam;
    [SerializeField] private GameObject _lampLight;
    [SerializeField] private ShovleOnHand _shovle;
    private PlayerRoot _root;
    private IInputService _inputService;
    private IEventBus _eventBus;
    private bool _isActive;
    private bool _isLightOn;
    private bool _isShovelOnHands;
    private CharacterController _controller;

    public bool IsActive => _isActive;
    public bool IsShovleOnHand => _isShovelOnHands;
    public CinemachineVirtualCamera PlayerCam => _playerCam;
    public CharacterController Controller => _controller;
    public ShovleOnHand Shovle => _shovle;

    public void Initialize(PlayerRoot root, IInputService inputService, IEventBus eventBus)
    {
        _root = root;
        _inputService = inputService;
        _eventBus = eventBus;
        // The controller is cached here; RequireComponent ensures it exists on this object.
        _controller = GetComponent<CharacterController>();

        _movment.Initialize(this, _inputService);
        _interaction.Initialize(this, _inputService, _eventBus);
    }

    public void ToggleActivation(bool value)
    {
        _isActive = value;
    }

    public void ToggleLampLight(bool value)
    {
        _isLightOn = value;
        _lampLight.gameObject.SetActive(value);

        // Only reacts when the shovel is currently showing. Lighting the lamp hides it and clears
        // _isShovelOnHands, while switching the light off keeps it showing and marks it as in
        // hand; a hidden shovel stays hidden.
        if (_shovle != null && _shovle.gameObject.activeInHierarchy)
        {
            _shovle.gameObject.SetActive(!value);
            _isShovelOnHands = !value;
        }
    }

    public void ToggleShovleVisibility(bool value)
    {
        if (_shovle == null)
            return;

        _isShovelOnHands = value;
        _shovle.gameObject.SetActive(value);

        // Mirrors ToggleLampLight: showing the shovel turns an active lamp light off, and a lamp
        // that is already dark is not relit when the shovel is hidden.
        if (_lampLight != null && _lampLight.gameObject.activeInHierarchy)
        {
            _lampLight.gameObject.SetActive(!value);
            _isLightOn = !value;
        }
    }

    public void TryTakeCoal()
    {
        _shovle.AddCoal();
        _root.PlayTakeCoalSound();
    }

    public void RemoveCoal()
    {
        _shovle.RemoveCoal();
        _root.PlayRemoveCoalSound();
    }

    public void TryTakeItem(IPickupable item)
    {
        _root.OnItemPickedUp(item);
    }

    public void OnKeyTaked()
    {
        _root.OnKeyTaked();
    }

    public void ShowInteractionMessage(string msg)
    {
        _root.ShowInteractionMessage(msg);
    }
    public void PlayStepSound(bool isMove)
    {
        _root.PlayStepSound(isMove);
    }

    public void PlayVoiceByIndex(int index)
    {
        _root.PlayVoiceByIndex(index);
    }

    public void Dispose()
    {
        // Releases the interaction part set up in Initialize.
        _interaction.Dispose();
    }
}
