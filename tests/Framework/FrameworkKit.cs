using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using DrameLor.Framework.Core.Events;
using DrameLor.Framework.Core.Lifecycle;
using UnityEngine;
using Xunit;

/// <summary>
/// Shared helpers for the framework tests: scenes, frames and the console.
/// </summary>
internal static class FrameworkKit
{
    public static readonly List<(LogType Type, string Text)> Logs = new List<(LogType, string)>();
    public static readonly List<string> Calls = new List<string>();

    /// <summary>
    /// Runs at assembly load, so the console is watched before any test logs.
    /// </summary>
    [ModuleInitializer]
    internal static void WatchEngine()
    {
        Application.logMessageReceived += (text, _, type) => Logs.Add((type, text));
        EngineHost.Resetting += () =>
        {
            Logs.Clear();
            Calls.Clear();
        };
    }

    public static void Load(string scene, Action build)
    {
        EngineHost.RegisterScene(scene, build);
        EngineHost.LoadScene(scene);
    }

    public static GlobalFrameworkBootstrapper StartGlobal(params Type[] roots) => StartGlobal(() => GameScenes.Framework(roots));

    /// <summary>
    /// Loads a startup scene that builds the persistent framework, and runs its first frame.
    /// </summary>
    public static GlobalFrameworkBootstrapper StartGlobal(Action build)
    {
        Load("Startup", build);
        EngineHost.RunFrame();
        return GlobalFrameworkBootstrapper.Instance;
    }

    public static T Service<T>() where T : class => GlobalFrameworkBootstrapper.Instance.Context.GetService<T>();

    public static void Pump(Func<bool> done)
    {
        for (int i = 0; i < 300 && !done(); i++)
            EngineHost.RunFrame();

        Assert.True(done());
    }

    /// <summary>
    /// Runs frames until the task ends and gives its result.
    /// </summary>
    public static T Done<T>(Task<T> task)
    {
        Pump(() => task.IsCompleted);
        return task.Result;
    }

    public static void AssertLogged(string fragment) =>
        Assert.Contains(Logs, log => log.Type == LogType.Exception && log.Text.Contains(fragment));
}

/// <summary>
/// Writes each phase call as "Type.Phase" into FrameworkKit.Calls.
/// </summary>
internal abstract class RecordingRoot : FrameworkRoot, IComposable, IInitializable, IRunnable, IShutdownable
{
    protected void Record(string phase) => FrameworkKit.Calls.Add(GetType().Name + "." + phase);

    public virtual void Compose() => Record("Compose");

    public Task InitializeAsync(CancellationToken cancellationToken)
    {
        Record("Initialize");
        return Task.CompletedTask;
    }

    public void Run() => Record("Run");

    public void Shutdown() => Record("Shutdown");
}

internal sealed class ZRoot : RecordingRoot
{
}

/// <summary>
/// Sorts before ZRoot by name, so only its dependency puts it after.
/// </summary>
[DependsOn(typeof(ZRoot))]
internal sealed class ARoot : RecordingRoot
{
}

[DependsOn(typeof(ARoot))]
internal sealed class ThrowingRoot : RecordingRoot
{
    public override void Compose()
    {
        base.Compose();
        throw new InvalidOperationException("Compose failed");
    }
}

[DependsOn(typeof(CycleB))]
internal sealed class CycleA : FrameworkRoot
{
}

[DependsOn(typeof(CycleA))]
internal sealed class CycleB : FrameworkRoot
{
}

/// <summary>
/// A scene root that depends on a global root and takes its service.
/// </summary>
[DependsOn(typeof(EventBusRoot))]
internal sealed class SceneRoot : RecordingRoot
{
    public IEventBus Bus { get; private set; }

    public override void Compose()
    {
        base.Compose();
        Bus = Context.GetService<IEventBus>();
        Context.GetRoot<EventBusRoot>();
    }
}
