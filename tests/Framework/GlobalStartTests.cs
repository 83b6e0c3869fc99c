/*
 * Starts the framework from a startup scene, then checks that the persistent bootstrapper is
 * running, serves each core service by type, and lives outside the loaded scene.
 */
using DrameLor.Framework.Audio;
using DrameLor.Framework.Core.Events;
using DrameLor.Framework.Core.Lifecycle;
using DrameLor.Framework.Core.Logging;
using DrameLor.Framework.Core.SceneManagement;
using DrameLor.Framework.Core.Time;
using DrameLor.Framework.Input;
using Xunit;

public class GlobalStartTests : EngineTest
{
    [Fact]
    public void GlobalBootstrapperRunsFrameworkRootsAndServesTheirServices()
    {
        // Passes a build action rather than root types, so the scene holds whatever
        // GameScenes.BuildFramework creates; StartGlobal runs one frame before these checks.
        var bootstrapper = FrameworkKit.StartGlobal(GameScenes.BuildFramework);
        Assert.True(bootstrapper.IsReady);
        Assert.Equal(FrameworkState.Running, bootstrapper.Lifecycle.State);
        Assert.NotNull(bootstrapper.Context.GetService<IEventBus>());
        Assert.NotNull(bootstrapper.Context.GetService<ILogService>());
        Assert.NotNull(bootstrapper.Context.GetService<ITimeService>());
        Assert.NotNull(bootstrapper.Context.GetService<SceneTransitionService>());
        Assert.NotNull(bootstrapper.Context.GetService<IAudioService>());
        Assert.NotNull(bootstrapper.Context.GetService<IInputService>());
        // The object sits in Unity's DontDestroyOnLoad scene, so it outlives later scene loads.
        Assert.Equal("DontDestroyOnLoad", bootstrapper.gameObject.scene.name);
    }
}
