/*
 * Runs the main menu: Compose covers the screen with the fade and fetches the scene transition
 * service, Run fades out, TryLoadNextLevel fades in and then loads the configured scene while
 * logging a failed load, and ExitGame quits.
 */
using DrameLor.Framework.Core.Lifecycle;
using DrameLor.Framework.Core.SceneManagement;
using System.Threading.Tasks;
using UnityEngine;

public class MainMenuRoot : FrameworkRoot, IComposable, IRunnable, IShutdownable
{
    [SerializeField] private ScreenFade _fade;
    [SerializeField] private string _nextLevelSceneName;

    private SceneTransitionService _sceneTransitionService;

    public void Compose()
    {
        _fade.Initialize();
        _fade.SetAlpha(1f);

        _sceneTransitionService = Context.GetService<SceneTransitionService>();
    }

    public void Run()
    {
        _fade.FadeOut(3f, null);
    }

    public void Shutdown()
    {
    }

    public void TryLoadNextLevel()
    {
        _fade.FadeIn(3f, () => LoadNextLevel(_nextLevelSceneName));
    }

    private async Task LoadNextLevel(string name)
    {
        var result = await _sceneTransitionService.LoadSceneAsync(name);

        if (result.Success == false)
            Debug.LogException(result.Error);
    }

    /// <summary>
    /// Application.Quit has no effect inside the Unity editor.
    /// </summary>
    public void ExitGame() => Application.Quit();
}
