/*
 * Drives the startup scene through the splash and into the main menu by stepping engine time, and
 * checks the screen fade's alpha, whether menu buttons take clicks, and what the Play and Exit
 * buttons do. Each test first calls ToMenu, which registers the game scenes, runs the splash and
 * returns the menu fade's CanvasGroup. The timings add up across calls, so changing one step
 * shifts every later check.
 */
using DrameLor.Framework.Core.Lifecycle;
using DrameLor.Framework.Core.SceneManagement;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MenuTests : EngineTest
{
    [Fact]
    public void SplashThenMenuFadesOutAndPlayMovesToTheFirstLevel()
    {
        // ToMenu returns one frame after the menu became active, so the fade is still almost fully
        // opaque.
        CanvasGroup fade = ToMenu();
        Assert.True(fade.alpha > 0.95f);
        EngineHost.RunSeconds(1.5f);
        // Midway through the fade-in, after 1.5 s, alpha sits near one half.
        Assert.InRange(fade.alpha, 0.3f, 0.7f);
        // The fade still covers the buttons: the click doesn't reach Play.
        Assert.False(UIHost.Click("PlayButton"));
        // 1.5 s plus 1.6 s gives 3.1 s, by which point the fade must be fully clear;
        // ExitButtonQuits waits the same 3.1 s before clicking.
        EngineHost.RunSeconds(1.6f);
        Assert.Equal(0f, fade.alpha);

        Assert.True(UIHost.Click("PlayButton"));
        EngineHost.RunSeconds(1.5f);
        // Play starts a fade-out, and halfway through it the menu is still the active scene.
        Assert.InRange(fade.alpha, 0.3f, 0.7f);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        EngineHost.RunSeconds(2f);

        // After another 2 s, both the fade-out and the load of the first level have finished.
        Assert.Equal("Level_1_LivingRoom", SceneManager.GetActiveScene().name);
        var transition = FrameworkKit.Service<SceneTransitionService>();
        Assert.Equal(SceneTransitionState.Completed, transition.State);
        Assert.True(Object.FindAnyObjectByType<FrameworkBootstrapper>().IsReady);
    }

    [Fact]
    public void ExitButtonQuits()
    {
        ToMenu();
        EngineHost.RunSeconds(3.1f);
        Assert.True(UIHost.Click("ExitButton"));
        Assert.True(EngineHost.QuitRequested);
    }

    /// <summary>
    /// Starts as the example does; the splash is up midway, the menu follows it.
    /// </summary>
    private static CanvasGroup ToMenu()
    {
        GameScenes.RegisterAll();
        EngineHost.LoadScene("Startup");
        EngineHost.RunSeconds(1.5f);
        // 1.5 s after Startup loads, the CanvasGroup found here is fully opaque, which is the
        // splash at its peak.
        Assert.Equal(1f, Object.FindAnyObjectByType<CanvasGroup>().alpha);
        EngineHost.RunSeconds(1.7f);
        // At 3.2 s in total, the menu scene has replaced the splash.
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        // One more frame runs before the ScreenFade lookup, and the opacity check that follows in
        // the tests is made on this frame.
        EngineHost.RunFrame();
        return Object.FindAnyObjectByType<ScreenFade>().GetComponent<CanvasGroup>();
    }
}
