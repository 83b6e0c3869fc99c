/*
 * Checks the framework's services. Some tests fetch a service from a global bootstrapper started
 * with one root, and others build the service directly and drive it by hand. The services covered
 * are the event bus with SubscriptionBag, the log service and its outputs, the engine and manual
 * time services, the audio service, and the framework info string. Engine state such as time
 * scale, console logs and started sounds is shared and static, and EngineTest resets it around
 * each test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DrameLor.Framework.Audio;
using DrameLor.Framework.Core;
using DrameLor.Framework.Core.Events;
using DrameLor.Framework.Core.Lifecycle;
using DrameLor.Framework.Core.Logging;
using DrameLor.Framework.Core.Time;
using UnityEngine;
using Xunit;
using static FrameworkKit;

public class ServiceTests : EngineTest
{
    [Fact]
    public void EventBusFromRootDeliversUntilHandleOrBagEnds()
    {
        StartGlobal(typeof(EventBusRoot));
        var bus = Service<IEventBus>();
        var got = new List<string>();
        // The handle ends after the first publish and the bag after the second, so "handle"
        // appears once and "bag" twice.
        IDisposable handle = bus.Subscribe<Ping>(ping => got.Add("handle " + ping.Id));
        var bag = new SubscriptionBag();
        bag.Subscribe<Ping>(bus, ping => got.Add("bag " + ping.Id));

        bus.Publish(new Ping { Id = 1 });
        handle.Dispose();
        bus.Publish(new Ping { Id = 2 });
        bag.Clear();
        bus.Publish(new Ping { Id = 3 });

        Assert.Equal(new[] { "handle 1", "bag 1", "bag 2" }, got);
    }

    [Fact]
    public void BusDeliversExactTypeOnlyPastThrowingHandlersAndBagSubscribesOnce()
    {
        var bus = new EventBus();
        var bag = new SubscriptionBag();
        var got = new List<string>();
        Action<Ping> counted = _ => got.Add("counted");
        // A BasePing handler never hears a Ping, because delivery matches the exact published type
        // only.
        bus.Subscribe<BasePing>(_ => got.Add("base"));
        // This handler is subscribed before counted, yet its throw is logged and counted still
        // runs.
        bus.Subscribe<Ping>(_ => throw new InvalidOperationException("handler broke"));
        bag.Subscribe(bus, counted);
        // The same delegate goes through the bag twice but is kept once, so bag.Count is 1 and
        // "counted" appears once.
        bag.Subscribe(bus, counted);

        bus.Publish(new Ping());

        Assert.Equal(new[] { "counted" }, got);
        Assert.Equal(1, bag.Count);
        AssertLogged("handler broke");
    }

    [Fact]
    public void LogServiceFromRootWritesEntriesAtOrAboveMinimumToConsole()
    {
        StartGlobal(typeof(LoggingRoot));
        var log = Service<ILogService>();
        // Clears the entries logged during startup, so only this test's writes are compared.
        Logs.Clear();

        // Info is below Warning and is dropped. Warning is written with its "[Game]" category. The
        // error has no category and gets "[Framework]", with the exception added on a new line as
        // its type name and message.
        log.MinimumLevel = LogLevel.Warning;
        log.Info("hidden", "Game");
        log.Warning("low light", "Game");
        log.Error("broke", exception: new InvalidOperationException("why"));

        Assert.Equal(
            new[] { (LogType.Warning, "[Game] low light"), (LogType.Error, "[Framework] broke\nInvalidOperationException: why") },
            Logs);
    }

    [Fact]
    public void LogOutputsGetEachEntryOnceWithoutNestedOrFailingOnesInterfering()
    {
        var echo = new EchoOutput();
        var service = new LogService(new FailingOutput(), echo);
        echo.Service = service;

        // The failing output comes first, yet echo still sees each entry. The nested Info raised
        // inside Write never arrives, while the next Debug does.
        service.Debug("outer");
        service.Debug("second");

        Assert.Equal(new[] { "outer", "second" }, echo.Seen);
        AssertLogged("output broke");
    }

    [Fact]
    public void TimeServiceFromRootReadsEngineClockAndRestoresScaleOnStop()
    {
        GlobalFrameworkBootstrapper global = StartGlobal(typeof(TimeRoot));
        var time = Service<ITimeService>();

        // The service writes through to the engine. A 0.1 s frame at scale 0.5 gives a scaled
        // delta of 0.05 and an unscaled delta of 0.1.
        time.TimeScale = 0.5f;
        EngineHost.RunFrame(0.1f);

        Assert.Equal(0.5f, Time.timeScale);
        Assert.Equal((0.05f, 0.1f), (time.DeltaTime, time.UnscaledDeltaTime));
        Assert.Equal((Time.time, Time.unscaledTime, Time.fixedDeltaTime), (time.ElapsedTime, time.UnscaledElapsedTime, time.FixedDeltaTime));

        // Destroying the global bootstrapper stops TimeRoot, which puts the engine's scale back to
        // 1.
        UnityEngine.Object.Destroy(global.gameObject);
        EngineHost.RunFrame();

        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void ManualTimeAdvancesByScaleAndResetsToDefaults()
    {
        var time = new ManualTimeService { TimeScale = 0.5f };

        // At scale 0.5, the two steps give scaled deltas of 0.05 and 0.15. The last step is 0.15
        // scaled and 0.3 unscaled, and the totals are 0.2 and 0.4.
        time.Advance(0.1f);
        time.Advance(0.3f);

        Assert.Equal((0.15f, 0.3f, 0.2f, 0.4f), (time.DeltaTime, time.UnscaledDeltaTime, time.ElapsedTime, time.UnscaledElapsedTime));

        time.Reset();

        // Reset zeroes both totals and restores scale 1 and a fixed step of 0.02.
        Assert.Equal((0f, 0f, 1f, 0.02f), (time.ElapsedTime, time.UnscaledElapsedTime, time.TimeScale, time.FixedDeltaTime));
    }

    [Fact]
    public void TimeScaleRejectsNegativeAndNaN()
    {
        // Both implementations throw on a bad scale and keep the previous value of 1.
        foreach (ITimeService time in new ITimeService[] { new UnityTimeService(), new ManualTimeService() })
        {
            Assert.Throws<ArgumentOutOfRangeException>(() => time.TimeScale = -1f);
            Assert.Throws<ArgumentOutOfRangeException>(() => time.TimeScale = float.NaN);
            Assert.Equal(1f, time.TimeScale);
        }
    }

    [Fact]
    public void AudioFromRootLoopsMusicUntilStoppedAtInspectorVolumes()
    {
        StartGlobal(() =>
        {
            // The volumes are set on the root while the scene is built, which is before
            // StartGlobal runs its first frame.
            var root = GameScenes.Framework(typeof(AudioRoot)).GetComponentInChildren<AudioRoot>();
            GameScenes.Set(root, "_masterVolume", 0.5f);
            GameScenes.Set(root, "_musicVolume", 0.8f);
            GameScenes.Set(root, "_sfxVolume", 0.6f);
        });
        var audio = Service<IAudioService>();
        var started = new List<(AudioSource Source, AudioClip Clip)>();
        EngineHost.SoundStarted += (source, clip) => started.Add((source, clip));
        AudioClip music = GameScenes.Clip("music");
        AudioClip click = GameScenes.Clip("click");

        audio.PlayMusic(music);
        audio.PlaySfx(click);
        // After 2 seconds the looping music is still playing and the click has ended.
        EngineHost.RunSeconds(2f);

        Assert.Equal(new[] { music, click }, started.Select(s => s.Clip));
        // Music volume is master times music, 0.5 × 0.8 = 0.4. The effect's volume is 0.5 × 0.6 =
        // 0.3.
        Assert.Equal((true, 0.4f), (started[0].Source.isPlaying, started[0].Source.volume));
        Assert.Equal((false, 0.3f), (started[1].Source.isPlaying, started[1].Source.volume));

        audio.StopMusic();

        Assert.False(started[0].Source.isPlaying);
    }

    [Fact]
    public void EffectsReuseIdleSourcesGrowToCapThenDropAndVolumesClampAndMultiply()
    {
        // With these arguments the pool holds at most two effect sources, as SfxSourceCount shows
        // below.
        var audio = new AudioService(null, 1, 2);
        var started = new List<AudioSource>();
        EngineHost.SoundStarted += (source, _) => started.Add(source);

        // The first play starts one source and the second adds another. The third finds both busy
        // with the pool full and is dropped.
        for (int i = 0; i < 3; i++)
            audio.PlaySfx(GameScenes.Clip("hit"));

        EngineHost.RunSeconds(1.5f);
        // By now both sources are idle, so this play reuses the first one, which makes started[2]
        // the same as started[0].
        audio.PlaySfx(GameScenes.Clip("hit"));
        // Master volume 1.5 clamps to 1 and music volume -1 clamps to 0. Sfx volume 0.5 then gives
        // 1 × 0.5 on every source, even the idle one, so the new volumes are applied to existing
        // sources.
        audio.SetMasterVolume(1.5f);
        audio.SetSfxVolume(0.5f);
        audio.SetMusicVolume(-1f);

        Assert.Equal(3, started.Count);
        Assert.Equal(2, started.Distinct().Count());
        Assert.Same(started[0], started[2]);
        Assert.Equal((2, 1), (audio.SfxSourceCount, audio.ActiveSfxCount));
        Assert.Equal((1f, 0.5f, 0f), (audio.MasterVolume, audio.SfxVolume, audio.EffectiveMusicVolume));
        Assert.All(started, source => Assert.Equal(0.5f, source.volume));
    }

    [Fact]
    public void FrameworkInfoNamesVersion()
    {
        Assert.Equal("DrameLor Unity Framework v0.5.0", FrameworkInfo.GetInfo());
    }

    private class BasePing
    {
    }

    private sealed class Ping : BasePing
    {
        public int Id;
    }

    private sealed class FailingOutput : ILogOutput
    {
        public void Write(LogEntry entry) => throw new InvalidOperationException("output broke");
    }

    /// <summary>
    /// Logs again from inside Write, which the service must drop.
    /// </summary>
    private sealed class EchoOutput : ILogOutput
    {
        /// <summary>
        /// Set after the service is built, because the service takes the output in its constructor.
        /// </summary>
        public LogService Service;
        public readonly List<string> Seen = new List<string>();

        public void Write(LogEntry entry)
        {
            Seen.Add(entry.Message);
            Service.Info("nested");
        }
    }
}
