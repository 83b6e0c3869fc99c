using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Runs the game as the example does: the persistent framework, then a level scene built by the
/// example's builders, input through the device stand-in and frames through the loop. Records
/// the sounds started.
/// </summary>
public abstract class GameTest : EngineTest
{
    protected readonly List<string> Sounds = new List<string>();

    protected GameTest()
    {
        EngineHost.SoundStarted += OnSound;
    }

    public override void Dispose()
    {
        EngineHost.SoundStarted -= OnSound;
        base.Dispose();
    }

    private void OnSound(AudioSource source, AudioClip clip) => Sounds.Add(clip.name);

    /// <summary>
    /// Loads the framework, then the scene the builder makes; MainMenu is there to go back to.
    /// </summary>
    protected static void LoadScene(string sceneName, Action build)
    {
        EngineHost.RegisterScene("MainMenu", GameScenes.BuildMainMenu);
        EngineHost.RegisterScene(sceneName, build);
        FrameworkKit.StartGlobal(GameScenes.BuildFramework);
        EngineHost.LoadScene(sceneName);
    }

    /// <summary>
    /// Loads a level and runs until its opening fade has ended. Without a furnish action the level
    /// is furnished as the example's living room.
    /// </summary>
    protected static GameScenes.Level StartLevel(string sceneName = "Level_1_LivingRoom", Action<GameScenes.Level> furnish = null,
        string nextLevel = "MainMenu")
    {
        GameScenes.Level level = null;
        LoadScene(sceneName, () => (furnish ?? GameScenes.FurnishLivingRoom)(level = GameScenes.BuildLevel(nextLevel)));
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
    /// Picks up what lies ahead through its close-up, as the player does.
    /// </summary>
    protected static void PickAhead()
    {
        Press("<Keyboard>/e");
        Assert.True(UIHost.Click("ActionButton"));
    }

    /// <summary>
    /// A picture to pick up on the player's left, at the given distance, with its close-up visual.
    /// </summary>
    protected static void PictureOnTheLeft(GameScenes.Level level, string itemId, float distance)
    {
        var picture = GameScenes.Box(null, itemId, new Vector3(-distance, 1.6f, 0f), new Vector3(0.1f, 0.3f, 0.3f)).AddComponent<PickablePicture>();
        GameScenes.Set(picture, "_itemId", itemId);
        GameScenes.Set(picture, "_inspectionVisual", GameScenes.Child(level.Prefabs, itemId + "Visual"));
    }

    /// <summary>
    /// Puts the mouse over a world point as the main camera, or the one given, sees it (1920x1080,
    /// fov 60).
    /// </summary>
    protected static void PointAt(Vector3 world, Camera view = null)
    {
        Transform camera = (view ?? Camera.main).transform;
        Vector3 local = Quaternion.Inverse(camera.rotation) * (world - camera.position);
        float half = Mathf.Tan(30f * Mathf.Deg2Rad);
        InputHost.SetControl("<Mouse>/position", new Vector2((local.x / local.z / half / (16f / 9f) + 1f) * 960f, (local.y / local.z / half + 1f) * 540f));
    }

    /// <summary>
    /// Presses over one world point, moves to another and releases.
    /// </summary>
    protected static void Drag(Vector3 from, Vector3 to)
    {
        PointAt(from);
        InputHost.SetControl("<Mouse>/leftButton", 1f);
        EngineHost.RunFrame();
        PointAt(to);
        EngineHost.RunFrame();
        InputHost.SetControl("<Mouse>/leftButton", 0f);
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
}
