using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

/// <summary>
/// Runs the game as the example does: the persistent framework, then a level scene built by the
/// example's builders, input through the device stand-in and frames through the loop. Records
/// the sounds started and the log.
/// </summary>
public abstract class GameTest : EngineTest
{
    protected readonly List<string> Sounds = new List<string>();
    protected readonly List<string> Logs = new List<string>();

    protected GameTest()
    {
        EngineHost.SoundStarted += OnSound;
        Application.logMessageReceived += OnLog;
        EngineHost.RegisterScene("Boot", GameScenes.BuildFramework);
    }

    public override void Dispose()
    {
        EngineHost.SoundStarted -= OnSound;
        Application.logMessageReceived -= OnLog;
        base.Dispose();
    }

    private void OnSound(AudioSource source, AudioClip clip) => Sounds.Add(clip.name);

    private void OnLog(string condition, string stackTrace, LogType type) => Logs.Add(condition);

    /// <summary>
    /// Loads the framework, then the level, and runs until its opening fade has ended. Without a
    /// furnish action the level is the example's living room.
    /// </summary>
    protected GameScenes.Level StartLevel(string sceneName = "Level_1_LivingRoom", Action<GameScenes.Level> furnish = null,
        string nextLevel = "MainMenu")
    {
        GameScenes.Level level = null;
        EngineHost.RegisterScene("MainMenu", GameScenes.BuildMainMenu);
        EngineHost.RegisterScene(sceneName, () =>
        {
            if (furnish == null)
            {
                GameScenes.BuildLivingRoom();
                return;
            }

            level = GameScenes.BuildLevel(nextLevel);
            furnish(level);
        });
        EngineHost.LoadScene("Boot");
        EngineHost.LoadScene(sceneName);
        EngineHost.RunSeconds(2.2f);
        return level;
    }

    /// <summary>
    /// A key or button pressed for one frame and released in the next.
    /// </summary>
    protected static void Press(string controlPath)
    {
        InputHost.SetControl(controlPath, 1f);
        EngineHost.RunFrame();
        InputHost.SetControl(controlPath, 0f);
        EngineHost.RunFrame();
    }

    /// <summary>
    /// Turns the player by degrees through the mouse (the movement's sensitivity is 0.12).
    /// </summary>
    protected static void Turn(float yaw, float pitch)
    {
        InputHost.SetControl("<Mouse>/delta", new Vector2(yaw / 0.12f, -pitch / 0.12f));
        EngineHost.RunFrame();
        EngineHost.RunFrame();
    }

    /// <summary>
    /// Any object of the active scene by name, active or not.
    /// </summary>
    protected static GameObject Find(string name)
    {
        foreach (GameObject root in SceneManager.GetActiveScene().GetRootGameObjects())
        {
            foreach (Transform node in root.GetComponentsInChildren<Transform>(true))
            {
                if (node.name == name)
                    return node.gameObject;
            }
        }

        throw new ArgumentException($"No object '{name}' in the scene.");
    }

    protected static T Get<T>(object target, string field)
    {
        for (Type type = target.GetType(); type != null; type = type.BaseType)
        {
            FieldInfo info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (info != null)
                return (T)info.GetValue(target);
        }

        throw new MissingFieldException(target.GetType().Name, field);
    }
}
