/*
 * Runs the startup flow and scene-level frameworks on the test engine. The startup scene plays a
 * splash and then loads the main menu, or logs an error and stays put when no ready global
 * framework exists. A scene bootstrapper composes its roots on a child of the global context and
 * stops on StopAsync or destroy. SceneTransitionService stops the current scene framework, loads
 * the next and starts it, and fails with a logged error on bad requests. Scenes are built by
 * lambdas that also capture the components the asserts read later.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DrameLor.Framework.Core;
using DrameLor.Framework.Core.Events;
using DrameLor.Framework.Core.Lifecycle;
using DrameLor.Framework.Core.SceneManagement;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static FrameworkKit;

public class SceneTests : EngineTest
{
    [Fact]
    public void StartupPlaysSplashOnUnscaledTimeThenLoadsMainMenu()
    {
        CanvasGroup group = null;
        EngineHost.RegisterScene("MainMenu", () => new GameObject("Menu"));
        Load("Startup", () =>
        {
            GameScenes.Framework(typeof(EventBusRoot));
            group = new GameObject("Logo").AddComponent<CanvasGroup>();
            var logos = new GameObject("Logos").AddComponent<StartupLogoSequence>();
            // Each splash phase lasts 0.2 s, so the logo needs about 0.6 s of unscaled time in
            // all.
            GameScenes.Set(logos, "_splashes", new[] { new StartupSplash { CanvasGroup = group, FadeInDuration = 0.2f, DisplayDuration = 0.2f, FadeOutDuration = 0.2f } });
            GameScenes.Set(new GameObject("Startup").AddComponent<GameStartup>(), "_logoSequence", logos);
        });
        // The logo is already hidden once the scene is built, before any frame has run.
        Assert.False(group.gameObject.activeSelf);

        // A paused game must not stall the splash.
        Time.timeScale = 0f;
        var alphas = new List<float>();
        bool shown = true;

        // Runs at most 200 frames and stops as soon as the active scene changes.
        for (int i = 0; i < 200 && SceneManager.GetActiveScene().name == "Startup"; i++)
        {
            EngineHost.RunFrame();

            // Unity's bool conversion of an object is false once it is destroyed, so alphas stop
            // being recorded after the startup scene unloads.
            if (group)
            {
                alphas.Add(group.alpha);
                shown = group.gameObject.activeSelf;
            }
        }

        // The first alpha of exactly 1 marks full display. Partial values before it show a fade
        // in, and partial values after it show a fade out.
        int peak = alphas.IndexOf(1f);
        Assert.Contains(alphas.Take(peak), a => a > 0f && a < 1f);
        Assert.Contains(alphas.Skip(peak), a => a > 0f && a < 1f);
        // The last recorded alpha is 0 and the logo is inactive, so the splash ended hidden.
        Assert.Equal(0f, alphas.Last());
        Assert.False(shown);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
    }

    /// <summary>
    /// The two cases are no global framework at all, and one whose roots depend on each other and
    /// so fail to start.
    /// </summary>
    [Theory]
    [InlineData(false, "GlobalFrameworkBootstrapper was not found")]
    [InlineData(true, "Circular dependency")]
    public void StartupWithoutReadyGlobalFrameworkLogsAndLoadsNothing(bool brokenGlobal, string error)
    {
        EngineHost.RegisterScene("MainMenu", () => new GameObject("Menu"));
        Load("Startup", () =>
        {
            if (brokenGlobal)
                GameScenes.Framework(typeof(CycleA), typeof(CycleB));

            new GameObject("Startup").AddComponent<GameStartup>();
        });

        // A full second gives startup time to act, yet the active scene must still be Startup.
        EngineHost.RunSeconds(1f);

        AssertLogged(error);
        Assert.Equal("Startup", SceneManager.GetActiveScene().name);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void SceneRootsRunOnGlobalContextUntilStoppedOrDestroyed(bool destroy)
    {
        GlobalFrameworkBootstrapper global = StartGlobal(typeof(EventBusRoot));
        FrameworkBootstrapper scene = null;
        Load("Level", () => scene = Level());
        // The scene framework may need several frames to become ready, so the test pumps frames
        // instead of checking once.
        Pump(() => scene.IsReady);

        // Level builds exactly one SceneRoot, so Single finds it.
        var root = (SceneRoot)scene.Lifecycle.GetRootsSnapshot().Single();
        // The scene's context is a child of the global one, which is how SceneRoot got the global
        // bus.
        Assert.Same(global.Context, scene.Lifecycle.Context.Parent);
        Assert.Same(global.Context.GetService<IEventBus>(), root.Bus);

        if (destroy)
            Object.Destroy(scene.gameObject);
        else
            scene.StopAsync();

        // Both paths, destroy and StopAsync, must end in Stopped with SceneRoot's Shutdown as the
        // last call.
        Pump(() => scene.Lifecycle.State == FrameworkState.Stopped);
        Assert.Equal("SceneRoot.Shutdown", Calls.Last());
        // Stopping a scene framework leaves the global one ready.
        Assert.True(global.IsReady);
    }

    [Fact]
    public void TransitionStopsCurrentSceneFrameworkAndRunsNextOne()
    {
        StartGlobal(typeof(EventBusRoot), typeof(SceneManagementRoot));
        FrameworkBootstrapper first = null;
        FrameworkBootstrapper second = null;
        // Second is only registered here and is built later by the transition, which is when
        // second gets set.
        EngineHost.RegisterScene("Second", () => second = Level());
        Load("First", () => first = Level());
        Pump(() => first.IsReady);
        var service = Service<SceneTransitionService>();
        // Transition states are written into Calls beside the root phases, and Calls is cleared so
        // First's startup calls drop out.
        service.StateChanged += state => Calls.Add(state.ToString());
        Calls.Clear();

        // Done runs frames until the load task ends.
        Assert.True(Done(service.LoadSceneAsync("Second")).Success);

        Assert.Equal(FrameworkState.Stopped, first.Lifecycle.State);
        Assert.Equal(FrameworkState.Running, second.Lifecycle.State);
        Assert.Equal("Second", SceneManager.GetActiveScene().name);
        // The old scene stops before the load; the new one may start before the service resumes.
        Assert.StartsWith("Stopping SceneRoot.Shutdown Loading SceneRoot.Compose", string.Join(" ", Calls));
        // Initializing then Completed come last, after the new scene's phases.
        Assert.EndsWith("Initializing Completed", string.Join(" ", Calls));
    }

    [Fact]
    public void TransitionFailsCleanlyOnBadRequests()
    {
        StartGlobal(typeof(EventBusRoot), typeof(SceneManagementRoot));
        EngineHost.RegisterScene("Empty", () => new GameObject("Nothing"));
        FrameworkBootstrapper level = null;
        Load("Level", () => level = Level());
        Pump(() => level.IsReady);
        var service = Service<SceneTransitionService>();

        // A name of only whitespace counts as empty and fails without touching the running level.
        Assert.False(Done(service.LoadSceneAsync(" ")).Success);
        Assert.False(Done(service.LoadSceneAsync("Missing")).Success);
        AssertLogged("Scene name cannot be empty");
        AssertLogged("'Missing' is not available in the build");
        Assert.True(level.IsReady);

        // This load is started but not awaited, so the next request arrives while it is still
        // running and is refused.
        Task<SceneTransitionResult> load = service.LoadSceneAsync("Empty");
        SceneTransitionResult overlap = Done(service.LoadSceneAsync("Level"));

        Assert.Contains("already in progress", overlap.Error.Message);
        // Empty loads but has no FrameworkBootstrapper, so that first transition fails too.
        Assert.False(Done(load).Success);
        AssertLogged("FrameworkBootstrapper not found in 'Empty'");
        // After the failure the service reports Failed and no longer counts as transitioning.
        Assert.Equal(SceneTransitionState.Failed, service.State);
        Assert.False(service.IsTransitioning);
    }

    /// <summary>
    /// FrameworkBootstrapper and SceneRoot sit on the same GameObject, which is how the
    /// bootstrapper finds its one root.
    /// </summary>
    private static FrameworkBootstrapper Level() =>
        new GameObject("Level", typeof(FrameworkBootstrapper), typeof(SceneRoot)).GetComponent<FrameworkBootstrapper>();
}
