/*
 * Checks FrameworkLifecycle through the global bootstrapper and on its own. Each phase runs on
 * every root before the next phase starts, roots go in dependency order and shut down in reverse.
 * A throwing Compose, or a root set that cannot be resolved, leaves the lifecycle Failed. A child
 * context disposes only the services it owns and shadows its parent's. RecordingRoot writes each
 * phase call into FrameworkKit.Calls, so the expected strings read as call logs.
 */
using System;
using DrameLor.Framework.Core.Lifecycle;
using UnityEngine;
using Xunit;
using static FrameworkKit;

public class LifecycleTests : EngineTest
{
    [Fact]
    public void RootsRunPhaseByPhaseInDependencyOrderAndShutDownInReverse()
    {
        // ARoot is listed first but depends on ZRoot, so ZRoot must come first in every phase.
        GlobalFrameworkBootstrapper global = StartGlobal(typeof(ARoot), typeof(ZRoot));
        Assert.True(global.IsReady);

        // Destroy takes effect in the next frame, which is why RunFrame comes before the state
        // check.
        UnityEngine.Object.Destroy(global.gameObject);
        EngineHost.RunFrame();

        Assert.Equal(FrameworkState.Stopped, global.Lifecycle.State);
        Assert.Equal(
            "ZRoot.Compose ARoot.Compose ZRoot.Initialize ARoot.Initialize ZRoot.Run ARoot.Run ARoot.Shutdown ZRoot.Shutdown",
            string.Join(" ", Calls));
    }

    [Fact]
    public void ThrowingComposeFailsStartupAndShutsDownStartedRootsInReverse()
    {
        // The dependency chain ThrowingRoot to ARoot to ZRoot fixes the order Z, A, Throwing. The
        // throw stops startup before any Initialize. Shutdown still reaches every root that
        // composed, the throwing one included, in reverse order.
        GlobalFrameworkBootstrapper global = StartGlobal(typeof(ThrowingRoot), typeof(ARoot), typeof(ZRoot));

        Assert.False(global.IsReady);
        Assert.True(global.InitializationTask.IsFaulted);
        Assert.Equal(FrameworkState.Failed, global.Lifecycle.State);
        Assert.Equal("Compose failed", global.Lifecycle.LastError.Message);
        Assert.Equal(
            "ZRoot.Compose ARoot.Compose ThrowingRoot.Compose ThrowingRoot.Shutdown ARoot.Shutdown ZRoot.Shutdown",
            string.Join(" ", Calls));
    }

    /// <summary>
    /// The three cases are two roots that depend on each other, a dependency missing from the list,
    /// and the same root type listed twice.
    /// </summary>
    [Theory]
    [InlineData("Circular dependency", typeof(CycleA), typeof(CycleB))]
    [InlineData("depends on ZRoot, but it was not found", typeof(ARoot))]
    [InlineData("Duplicate root type: ZRoot", typeof(ZRoot), typeof(ZRoot))]
    public void UnresolvableRootsFailStartupBeforeAnyPhase(string error, params Type[] roots)
    {
        GlobalFrameworkBootstrapper global = StartGlobal(roots);

        Assert.False(global.IsReady);
        Assert.Equal(FrameworkState.Failed, global.Lifecycle.State);
        Assert.Contains(error, global.Lifecycle.LastError.Message);
        // ARoot and ZRoot record their Compose, so an empty log shows that resolution fails before
        // any phase runs.
        Assert.Empty(Calls);
    }

    [Fact]
    public void ContextDisposesOwnedServicesOnceAndChildShadowsParent()
    {
        var inherited = new Disposable();
        var owned = new Disposable();
        var borrowed = new Disposable();
        // The parent owns inherited. The child owns owned, registered under two types, and holds
        // borrowed with owned: false, so it must never dispose it.
        FrameworkLifecycle parent = Start(null, context => context.RegisterService(inherited));
        FrameworkLifecycle child = Start(parent.Context, context =>
        {
            context.RegisterService(owned);
            context.RegisterService<IDisposable>(owned);
            context.RegisterService<object>(borrowed, owned: false);
        });

        Assert.Same(owned, child.Context.GetService<Disposable>());
        // A second instance under a type already registered in this context is rejected.
        Assert.Throws<InvalidOperationException>(() => child.Context.RegisterService(new Disposable()));
        // An instance the context already owns is also rejected when it comes again under a new
        // type with owned: false.
        Assert.Throws<InvalidOperationException>(() => child.Context.RegisterService<ICloneable>(owned, owned: false));

        // StopAsync is not awaited, but the next line expects Stopped, so stopping these roots
        // finishes at once.
        child.StopAsync();

        Assert.Equal(FrameworkState.Stopped, child.State);
        // owned is disposed once although it is registered twice. borrowed and the parent's
        // inherited are not disposed.
        Assert.Equal((1, 0, 0), (owned.Count, borrowed.Count, inherited.Count));
        // The child gave owned for Disposable earlier, yet the parent still gives its own
        // instance, so the child shadowed it without replacing it.
        Assert.Same(inherited, parent.Context.GetService<Disposable>());
    }

    /// <summary>
    /// Runs a one-root lifecycle without awaiting it and expects Running at once, because this root
    /// has no asynchronous work.
    /// </summary>
    private static FrameworkLifecycle Start(FrameworkContext parent, Action<FrameworkContext> compose)
    {
        var root = new GameObject("Services").AddComponent<ServiceRoot>();
        root.OnCompose = compose;
        var lifecycle = new FrameworkLifecycle(new[] { root }, parent);
        lifecycle.StartAsync();
        Assert.Equal(FrameworkState.Running, lifecycle.State);
        return lifecycle;
    }

    private sealed class ServiceRoot : FrameworkRoot, IComposable
    {
        public Action<FrameworkContext> OnCompose;

        public void Compose() => OnCompose(Context);
    }

    private sealed class Disposable : IDisposable, ICloneable
    {
        /// <summary>
        /// Counts Dispose calls, which is how the test checks that each service is disposed exactly
        /// once.
        /// </summary>
        public int Count;

        public void Dispose() => Count++;

        /// <summary>
        /// Clone is there only so the type implements ICloneable for the rejected registration
        /// above.
        /// </summary>
        public object Clone() => this;
    }
}
