/*
 * Owns the player side of a level. Compose fetches the input, audio and event services and
 * initializes the player, its interface and item inspection. Run subscribes the interface,
 * switches to first-person input with a locked cursor, shows the interface and activates the
 * player. The mode methods swap the input profile, cursor and interface visibility as the player
 * enters or leaves inspection, and the sound methods play optional clips. Shutdown undoes Run's
 * subscriptions, disposes the player and interface and stops the step sounds.
 */
using DrameLor.Framework.Audio;
using DrameLor.Framework.Core.Events;
using DrameLor.Framework.Core.Lifecycle;
using DrameLor.Framework.Core.SceneManagement;
using DrameLor.Framework.Input;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[DependsOn(typeof(AudioRoot))]
public class PlayerRoot : FrameworkRoot, IComposable, IRunnable, IShutdownable
{
    /// <summary>
    /// Profile names passed to IInputService.SetProfile: first-person play, room inspection, item
    /// inspection, and UI-only when player input is off.
    /// </summary>
    private const string FirstPersonInputProfileName = "FirstPerson";
    private const string InspectionInputProfileName = "Inspection";
    private const string ItemInspectionProfileName = "ItemInspection";
    private const string DefaultUIInputProfileName = "UIOnly";

    [SerializeField] private Player _player;
    [SerializeField] private PlayerInterface _interface;
    [SerializeField] private ItemInspectionController _itemInspection;

    [Header("Sounds")]
    [SerializeField] private AudioSource _voicesSource;
    [SerializeField] private List<AudioClip> _stepsSounds;
    [SerializeField] private float _stepInterval = 1f;

    [SerializeField] private AudioClip _takeCoalSound;
    [SerializeField] private AudioClip _removeCoalSound;

    [SerializeField] private AudioClip[] _voicesSounds;

    private IInputService _inputService;
    private IAudioService _audioService;

    private IEventBus _eventBus;

    private Coroutine _stepsCoroutine;

    public IInputService InputService => _inputService;

    public void Compose()
    {
        _inputService = Context.GetService<IInputService>();
        _audioService = Context.GetService<IAudioService>();

        _eventBus = Context.GetService<IEventBus>();

        _player.Initialize(this, _inputService, _eventBus);
        _interface.Initialize(this, _eventBus);
        _itemInspection.Initialize();
    }

    public void Run()
    {
        SubscribeToEvents();
        TogglePlayerInput(true);
        ToggleInterfaceVisual(true);
        _player.ToggleActivation(true);
    }

    public void TogglePlayerActivation(bool value)
    {
        _player.ToggleActivation(value);
    }

    /// <summary>
    /// The two inspection modes differ only in the profile they set; both stop the player, free the
    /// cursor and hide the interface, and both exits restore the first-person profile.
    /// </summary>
    public void EnterInspectionMode()
    {
        _player.ToggleActivation(false);

        _inputService.SetProfile(InspectionInputProfileName);
        ToggleCursor(true);
        ToggleInterfaceVisual(false);
    }
    
    public void OnKeyTaked() => _interface.OnItemTaked();

    public void ExitInspectionMode()
    {
        _inputService.SetProfile(FirstPersonInputProfileName);
        _player.ToggleActivation(true);
        ToggleCursor(false);
        ToggleInterfaceVisual(true);
    }

    public void ShowInteractionMessage(string msg) => _interface.ShowInteractionMessage(msg);

    public void EnterItemInspectionMode()
    {
        _player.ToggleActivation(false);
        
        _inputService.SetProfile(ItemInspectionProfileName);
        ToggleCursor(true);
        ToggleInterfaceVisual(false);
    }

    public void ExitItemInspectionMode()
    {
        _inputService.SetProfile(FirstPersonInputProfileName);
        _player.ToggleActivation(true);
        ToggleCursor(false);
        ToggleInterfaceVisual(true);
    }

    public void OnItemPickedUp(IPickupable item)
    {
        _eventBus.Publish<ItemPickUpEvent>(new ItemPickUpEvent(item));
    }

    /// <summary>
    /// true selects first-person input and hides and locks the cursor; false selects the UI-only
    /// profile and shows and frees the cursor.
    /// </summary>
    public void TogglePlayerInput(bool value)
    {
        string profile = value ? FirstPersonInputProfileName : DefaultUIInputProfileName;

        _inputService.SetProfile(profile);
        ToggleCursor(!value);
    }

    private void ToggleInterfaceVisual(bool value) => _interface.ToggleVisibility(value);

    private void ToggleCursor(bool value)
    {
        Cursor.visible = value;
        Cursor.lockState = value ? CursorLockMode.None : CursorLockMode.Locked;
    }

    /// <summary>
    /// PlayerMovment calls this every frame with its walking flag. A routine starts only when none
    /// is running and stops only when one is. Walking for 60 frames starts one routine, not 60, and
    /// the first frame with false stops it and clears the handle.
    /// </summary>
    public void PlayStepSound(bool value)
    {
        if (value)
        {
            if (_stepsCoroutine != null)
                return;

            _stepsCoroutine = StartCoroutine(PlayStepsRoutine());
            return;
        }

        if (_stepsCoroutine == null)
            return;

        StopCoroutine(_stepsCoroutine);
        _stepsCoroutine = null;
    }

    /// <summary>
    /// Plays a random clip at once and then every _stepInterval seconds of scaled time.
    /// Random.Range with ints excludes the upper bound, so a Count of 3 gives indices 0 to 2, and
    /// an empty list just waits.
    /// </summary>
    private IEnumerator PlayStepsRoutine()
    {
        while (true)
        {
            if (_stepsSounds != null && _stepsSounds.Count > 0)
            {
                int index = Random.Range(0, _stepsSounds.Count);
                _audioService.PlaySfx(_stepsSounds[index]);
            }

            yield return new WaitForSeconds(_stepInterval);
        }
    }

    public void PlayTakeCoalSound()
    {
        if(_takeCoalSound != null)
        {
            _audioService.PlaySfx(_takeCoalSound);
        }
    }

    public void PlayRemoveCoalSound()
    {
        if (_removeCoalSound != null)
        {
            _audioService.PlaySfx(_removeCoalSound);
        }
    }

    /// <summary>
    /// The index must be within _voicesSounds or the access throws; null entries are skipped, and
    /// voices go through their own AudioSource rather than the audio service.
    /// </summary>
    public void PlayVoiceByIndex(int index)
    {
        if (_voicesSounds[index] != null)
        {
            Debug.Log(_voicesSounds[index].name);
            _voicesSource.PlayOneShot(_voicesSounds[index]);
        }
    }
    
    private void SubscribeToEvents()
    {
        _interface.SubscribeToEvents();
    }
    
    private void UnSubscribeToEvents()
    {
        _interface.UnsubscribeFromEvents();
    }

    /// <summary>
    /// PlayStepSound(false) stops a running step routine so no step clip plays after shutdown.
    /// </summary>
    public void Shutdown()
    {
        UnSubscribeToEvents();

        _player.Dispose();
        _interface.Dispose();
        PlayStepSound(false);
    }
}
