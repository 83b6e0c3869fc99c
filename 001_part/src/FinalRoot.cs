/*
 * Runs the closing scene. Compose covers the screen with the fade at alpha 1. Run plays a one-shot
 * clip and fades out over 3. After a further 9 real-time seconds it fades back in over 3, then
 * asks the scene transition service to load the configured next scene and logs a failed load.
 */
using DrameLor.Framework.Core.Lifecycle;
using DrameLor.Framework.Core.SceneManagement;
using System.Collections;
using System.Threading.Tasks;
using UnityEngine;

public class FinalRoot : FrameworkRoot, IComposable, IRunnable
{
    [SerializeField] private ScreenFade _fade;
    [SerializeField] private FinalPanel _finalPanel;

    [SerializeField] private AudioClip _sound_1;
    [SerializeField] private string _nextSceneName;

    [SerializeField] private AudioSource _source;

    private SceneTransitionService _sceneTransitionService;

    public void Compose()
    {
        _sceneTransitionService = Context.GetService<SceneTransitionService>();

        _fade.Initialize();
        _fade.SetAlpha(1f);
    }

    public void Run()
    {
        _source.PlayOneShot(_sound_1);
        _fade.FadeOut(3, () => StartCoroutine(EndingRoutine()));
    }

    private IEnumerator EndingRoutine()
    {
        // WaitForSecondsRealtime ignores Time.timeScale, so this wait still ends while the game is
        // paused.
        yield return new WaitForSecondsRealtime(9f);

        LoadSceneByName(_nextSceneName);
    }

    public void LoadSceneByName(string name) => _fade.FadeIn(3, () => LoadSceneAsync(name));

    private async Task LoadSceneAsync(string name)
    {
        var result = await _sceneTransitionService.LoadSceneAsync(name);

        if(result.Success == false)
            Debug.LogException(result.Error);
    }
}
