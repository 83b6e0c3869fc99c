/*
 * Coordinates one room of a level. Compose fetches the player and level roots and the services,
 * finds every Interactable in the scene and hands each one this room, and initializes whichever
 * puzzle controllers are assigned with the input service. Run plays an opening voice picked by the
 * active scene name. The inspection methods switch the player mode and the controllers' IsActive
 * together, and TryLoadNextLevel plays a scene-dependent transition sound before handing over to
 * LevelRoot. The many play methods each skip an unassigned clip, and Shutdown disposes the
 * interactables found at Compose.
 */
using DrameLor.Framework.Audio;
using DrameLor.Framework.Core.Events;
using DrameLor.Framework.Core.Lifecycle;
using DrameLor.Framework.Input;
using UnityEngine;
using UnityEngine.SceneManagement;

[DependsOn(typeof(PlayerRoot))]
[DependsOn(typeof(LevelRoot))]
[DependsOn(typeof(AudioRoot))]
public class RoomRoot : FrameworkRoot, IComposable, IRunnable, IShutdownable
{
    [Header("References")]
    [SerializeField] private TableDragController _dragController;
    [SerializeField] private CodeLockController _codeLockController;
    [SerializeField] private BoardDragController _boardDragController;
    [SerializeField] private BoilerInspectionController _boilerController;
    [SerializeField] private EaselDragController _easelController;

    [Header("Sounds")]
    [SerializeField] private AudioClip _paperSound;
    [SerializeField] private AudioClip _switchOnLampSound;
    [SerializeField] private AudioClip _takeLampSound;
    [SerializeField] private AudioClip _carpetSound;
    [SerializeField] private AudioClip _keySound;
    [SerializeField] private AudioClip _doorOpenSound;
    [SerializeField] private AudioClip _turnPhotoSound;
    [SerializeField] private AudioClip _lockButtonSound;
    [SerializeField] private AudioClip _lockOpendSound;
    [SerializeField] private AudioClip _easelSound;
    [SerializeField] private AudioClip _lukeDownSound;
    [SerializeField] private AudioClip _lukeUpSound;
    [SerializeField] private AudioClip _takeShovleSound;
    [SerializeField] private AudioClip _allWorkSound;
    [SerializeField] private AudioClip[] _notesSound;
    [SerializeField] private AudioClip _finalOneSound;
    [SerializeField] private AudioClip _finakTwoSound;

    /// <summary>
    /// Filled once in Compose; Interactables created later are neither initialized nor disposed by
    /// this root.
    /// </summary>
    private Interactable[] _interactables;

    private IEventBus _eventBus;

    private PlayerRoot _playerRoot;
    private LevelRoot _levelRoot;
    private IInputService _inputService;
    private IAudioService _audioService;

    public IEventBus EventBus => _eventBus;

    public void Compose()
    {
        _playerRoot = Context.GetRoot<PlayerRoot>();
        _levelRoot = Context.GetRoot<LevelRoot>();

        _inputService = Context.GetService<IInputService>();
        _eventBus = Context.GetService<IEventBus>();
        _audioService = Context.GetService<IAudioService>();

        // Each found Interactable gets this root through Initialize; a scene with none only logs a
        // warning.
        _interactables = FindObjectsByType<Interactable>();
        InitializeInteractables();

        // Every controller field is optional; a missing one is skipped here and in both inspection
        // methods.
        if(_dragController != null)
        {
            _dragController.Initialize(_inputService);
        }

        if(_codeLockController != null)
        {
            _codeLockController.Initialize(_inputService);
        }

        if (_boardDragController != null)
        {
            _boardDragController.Initialize(_inputService);
        }

        if(_boilerController != null)
        {
            _boilerController.Initialize(_inputService);
        }

        if(_easelController != null)
        {
            _easelController.Initialize(_inputService);
        }
    }

    public void Run()
    {
        // This is an exact, case-sensitive scene-name match, and any other scene plays no opening
        // voice. The index goes to PlayerRoot.PlayVoiceByIndex, so it must exist in that root's
        // voice array.
        if(SceneManager.GetActiveScene().name == "Level_1_LivingRoom")
        {
            _playerRoot.PlayVoiceByIndex(0);
        }
        else if(SceneManager.GetActiveScene().name == "Level_3_FirstFloor")
        {
            _playerRoot.PlayVoiceByIndex(10);
        }
        else if(SceneManager.GetActiveScene().name == "Level_4_Basement")
        {
            _playerRoot.PlayVoiceByIndex(12);
        }
    }

    private void InitializeInteractables()
    {
        if(_interactables == null || _interactables.Length == 0)
        {
            Debug.LogWarning("Cant find interactables in room");
            return;
        }

        foreach (var interactable in _interactables)
        {
            interactable.Initialize(this);
        }    
    }

    /// <summary>
    /// The player mode switch comes first; then every assigned controller is turned on at once, no
    /// matter which one the inspection is for.
    /// </summary>
    public void TryEnterInspectionView()
    {
        _playerRoot.EnterInspectionMode();

        if (_dragController != null)
        {
            _dragController.IsActive = true;
        }

        if (_codeLockController != null)
        {
            _codeLockController.IsActive = true;
        }

        if(_boardDragController != null)
        {
            _boardDragController.IsActive = true;
        }

        if(_boilerController != null)
        {
            _boilerController.IsActive = true;
        }

        if (_easelController != null)
        {
            _easelController.IsActive = true;
        }
    }

    /// <summary>
    /// Mirrors TryEnterInspectionView: restores first-person mode, then turns every assigned
    /// controller off.
    /// </summary>
    public void TryExitInspectionView()
    {
        _playerRoot.ExitInspectionMode();

        if(_dragController != null)
        {
            _dragController.IsActive = false;
        }

        if (_codeLockController != null)
        {
            _codeLockController.IsActive = false;
        }

        if (_boardDragController != null)
        {
            _boardDragController.IsActive = false;
        }

        if (_boilerController != null)
        {
            _boilerController.IsActive = false;
        }

        if (_easelController != null)
        {
            _easelController.IsActive = false;
        }
    }

    public void TrySwitchOnLight()
    {
        Debug.Log("Включить свет");
    }

    /// <summary>
    /// Through LevelRoot this locks the player and fades in over 4 before loading the named scene.
    /// </summary>
    public void LoadSceneByName(string name) => _levelRoot.LoadSceneByName(name);

    /// <summary>
    /// Example: on Level_3_FirstFloor the _lukeDownSound clip plays, on Level_4_Basement
    /// _lukeUpSound plays, and on Level_5_FinalFloor nothing plays. On any other scene the
    /// door-open clip plays, and LevelRoot then loads its own configured next scene whatever the
    /// current one is.
    /// </summary>
    public void TryLoadNextLevel()
    {
        if (SceneManager.GetActiveScene().name == "Level_3_FirstFloor")
        {
            PlayLukeDownSound();
        }
        else if (SceneManager.GetActiveScene().name == "Level_4_Basement")
        {
            PlayLukeUpSound();
        }
        else if(SceneManager.GetActiveScene().name != "Level_5_FinalFloor")
        {
            PlayNextLocationSound();
        }

        // LevelRoot locks the player and fades in over 3 before the load starts, so the sound
        // plays over the fade.
        _levelRoot.TryLoadNextLevel();
    }

    /// <summary>
    /// Like every play method below, this skips an unassigned clip without a warning and sends the
    /// clip to the audio service as a sound effect.
    /// </summary>
    public void PlayPaperSound()
    {
        if (_paperSound != null)
        {
            _audioService.PlaySfx(_paperSound);
        }
    }

    public void PlaySwitchOnLampSound()
    {
        if(_switchOnLampSound != null)
        {
            _audioService.PlaySfx(_switchOnLampSound);
        }
    }

    public void PlayTakeLampSound()
    {
        if(_takeLampSound != null)
        {
            _audioService.PlaySfx(_takeLampSound);
        }
    }

    public void PlayCarpetSound()
    {
        if(_carpetSound != null)
        {
            _audioService.PlaySfx(_carpetSound);
        }
    }
    
    public void PlayKeySound()
    {
        if(_keySound != null)
        {
            _audioService.PlaySfx(_keySound);
        }
    }
    
    /// <summary>
    /// Plays the door-open clip; TryLoadNextLevel uses it for scenes without their own transition
    /// sound.
    /// </summary>
    public void PlayNextLocationSound()
    {
        if(_doorOpenSound != null)
        {
            _audioService.PlaySfx(_doorOpenSound);
        }
    }
    
    public void PlayTurnPhotoSound()
    {
        if(_turnPhotoSound != null)
        {
            _audioService.PlaySfx(_turnPhotoSound);
        }
    }

    public void PlayLockButtonSound()
    {
        if(_lockButtonSound != null)
        {
            _audioService.PlaySfx(_lockButtonSound);
        }
    }

    public void PlayLockOpendSound()
    {
        if (_lockOpendSound != null)
        {
            _audioService.PlaySfx(_lockOpendSound);
        }
    }

    public void PlayEaselSound()
    {
        if (_easelSound != null)
        {
            _audioService.PlaySfx(_easelSound);
        }
    }

    public void PlayLukeDownSound()
    {
        if (_lukeDownSound != null)
        {
            _audioService.PlaySfx(_lukeDownSound);
        }
    }

    public void PlayLukeUpSound()
    {
        if (_lukeUpSound != null)
        {
            _audioService.PlaySfx(_lukeUpSound);
        }
    }

    public void PlayTakeShovleSound()
    {
        if (_takeShovleSound != null)
        {
            _audioService.PlaySfx(_takeShovleSound);
        }
    }

    /// <summary>
    /// Goes through PlaySfx, not through PlayMusic as LevelRoot's background clip does.
    /// </summary>
    public void PlayAllWarkMusic()
    {
        if (_allWorkSound != null)
        {
            _audioService.PlaySfx(_allWorkSound);
        }
    }

    /// <summary>
    /// The index must be within _notesSound or the access throws; a null entry is skipped.
    /// </summary>
    public void PlayNoteSoundByIndex(int index)
    {
        if(_notesSound[index] != null)
        {
            _audioService.PlaySfx(_notesSound[index]);
        }
    }

    public void PlayFinalOneSound()
    {
        if(_finalOneSound != null)
        {
            _audioService.PlaySfx(_finalOneSound);
        }
    }

    public void PlayFinalTwoSound()
    {
        if (_finakTwoSound != null)
        {
            _audioService.PlaySfx(_finakTwoSound);
        }
    }

    /// <summary>
    /// Runs Dispose on each Interactable collected in Compose, the same set that Initialize was
    /// called on.
    /// </summary>
    public void Shutdown()
    {
        foreach (var interactable in _interactables)
        {
            interactable.Dispose();
        }
    }
}
