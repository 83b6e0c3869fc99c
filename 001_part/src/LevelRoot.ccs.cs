/*
 * Drives a playable level. Compose fetches the player root and services and covers the screen with
 * the fade. Run fades out and starts the level audio. Both load methods lock the player, fade in,
 * then load a scene through the transition service.
 */
using DrameLor.Framework.Audio;
using DrameLor.Framework.Core.Lifecycle;
using DrameLor.Framework.Core.SceneManagement;
using System.Threading.Tasks;
using UnityEngine;

[DependsOn(typeof(PlayerRoot))]
[DependsOn(typeof(AudioRoot))]
public class LevelRoot : FrameworkRoot, IComposable, IRunnable
{
    [SerializeField] private string _nextLevelSceneName;
    [SerializeField] private ScreenFade _screenFade;

    [Header("Sounds")]
    [SerializeField] private AudioClip _backgroundSound;
    [SerializeField] private AudioClip _lightningSound;

    private SceneTransitionService _sceneTransitionService;
    private IAudioService _audioService;
    private PlayerRoot _playerRoot;

    public void Compose()
    {
        _playerRoot = Context.GetRoot<PlayerRoot>();
        _sceneTransitionService = Context.GetService<SceneTransitionService>();
        _audioService = Context.GetService<IAudioService>();

        _screenFade.Initialize();
        _screenFade.SetAlpha(1f);
    }

    public void Run()
    {
        // The player is switched on only in the fade-out callback, so it cannot move while the
        // screen is still covered.
        _screenFade.FadeOut(2f, () => _playerRoot.TogglePlayerActivation(true));
        PlayBackgroundSound();
    }

    public void TryLoadNextLevel()
    {
        // Locking the player before the fade-in keeps it still for the whole transition;
        // LoadSceneByName does the same with a fade of 4 instead of 3.
        _playerRoot.TogglePlayerActivation(false);
        _screenFade.FadeIn(3f, () => LoadNextLevel(_nextLevelSceneName));
    }

    public void LoadSceneByName(string name)
    {
        _playerRoot.TogglePlayerActivation(false);
        _screenFade.FadeIn(4f, () => LoadNextLevel(name));
    }

    private async Task LoadNextLevel(string name)
    {
        var result = await _sceneTransitionService.LoadSceneAsync(name);

        if (result.Success == false)
            Debug.LogException(result.Error);
    }

    /// <summary>
    /// Each clip is optional and an unassigned one is skipped; the background clip goes through
    /// PlayMusic, the lightning clip through PlaySfx.
    /// </summary>
    private void PlayBackgroundSound()
    {
        if(_backgroundSound != null)
        {
            _audioService.PlayMusic(_backgroundSound, true);
        }

        if(_lightningSound != null)
        {
            _audioService.PlaySfx(_lightningSound);
        }
    }
}
