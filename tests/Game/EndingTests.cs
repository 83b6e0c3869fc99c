/*
 * Covers the ending paths. An active letter opens its inspection, speaks voice_17 and opens a
 * door. A final door plays its own ending sound, deactivates the player and loads the named ending
 * scene after a fade. The ending scene fades out, waits, fades in and moves to MainMenu. Leaving a
 * level plays that level's transition sound, if it has one, and a load of an unregistered scene is
 * logged.
 */
using DrameLor.Framework.Core.Lifecycle;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class EndingTests : GameTest
{
    /// <summary>
    /// The name of the scene active right now, read after each step to tell whether a load has
    /// happened.
    /// </summary>
    private static string Active => SceneManager.GetActiveScene().name;

    [Fact]
    public void ReadingTheLetterPlaysVoice17AndUnlocksTheDoor()
    {
        RoomDoor door = null;
        Letter letter = null;
        StartLevel("Level_4_Basement", level =>
        {
            door = Ahead<RoomDoor>("Door", new Vector3(3f, 1f, 0f));
            letter = Ahead<Letter>("Letter", new Vector3(0f, 1.6f, 1.5f));
            GameScenes.Set(letter, "_door", door);
            GameScenes.Set(letter, "_inspectionVisual", GameScenes.Child(level.Prefabs, "LetterVisual"));
        });

        // The furnace's eighth load makes the letter usable.
        letter.IsActive = true;
        Press("<Keyboard>/e");

        Assert.True(Find("InspectionPanel").activeInHierarchy);
        Assert.Contains("voice_17", Sounds);
        Assert.True(door.IsOpen);
    }

    [Theory]
    [InlineData("Final_1", "sfx_finalOne")]
    [InlineData("Final_2", "sfx_finakTwo")]
    public void TheFinalDoorPlaysItsEndingSoundAndFadesToTheEnding(string ending, string sound)
    {
        // The ending scene is registered before the level starts, so the final door has a scene to
        // load.
        EngineHost.RegisterScene(ending, BuildEnding);
        GameScenes.Level level = StartLevel("Level_5_FinalFloor",
            _ => GameScenes.Set(Ahead<FinalDoor>("FinalDoor", new Vector3(0f, 1f, 1.5f)), "_endingSceneName", ending));

        Press("<Keyboard>/e");

        // Filtering on the shared prefix catches both ending sounds, proving the door played only
        // its own.
        Assert.Equal(new[] { sound }, Sounds.FindAll(name => name.StartsWith("sfx_fina")));
        Assert.False(level.Player.IsActive);
        // At 3.8 s the level is still shown; by 4.3 s the ending is active.
        EngineHost.RunSeconds(3.8f);
        Assert.Equal("Level_5_FinalFloor", Active);
        EngineHost.RunSeconds(0.5f);
        Assert.Equal(ending, Active);
    }

    [Fact]
    public void TheEndingFadesOutWaitsFadesInAndLoadsTheNextScene()
    {
        // Loaded directly rather than through StartLevel, so no level's opening fade runs first.
        LoadScene("Final_1", BuildEnding);
        EngineHost.RunFrame();
        CanvasGroup fade = Find("EndingFade").GetComponent<CanvasGroup>();

        // After one frame only the ending sound has played.
        Assert.Equal(new[] { "sfx_ending" }, Sounds);
        // Timeline: clear at 3.1 s, still clear at 11.8 s, nearly dark at 14.8 s, and MainMenu
        // active by 15.3 s.
        EngineHost.RunSeconds(3.1f);
        Assert.Equal(0f, fade.alpha);
        EngineHost.RunSeconds(8.7f);
        Assert.Equal(0f, fade.alpha);
        EngineHost.RunSeconds(3f);
        Assert.True(fade.alpha > 0.9f);
        Assert.Equal("Final_1", Active);
        EngineHost.RunSeconds(0.5f);
        Assert.Equal("MainMenu", Active);
    }

    [Theory]
    [InlineData("Level_2_Bedroom", "sfx_doorOpen")]
    [InlineData("Level_3_FirstFloor", "sfx_lukeDown")]
    [InlineData("Level_4_Basement", "sfx_lukeUp")]
    [InlineData("Level_5_FinalFloor", null)]
    public void LeavingALevelPlaysItsTransitionSoundFadesAndLoadsTheNext(string scene, string sound)
    {
        // A bare scene holding only the framework, enough to show that the load reached it.
        EngineHost.RegisterScene("Next", () => new GameObject("SceneFramework", typeof(FrameworkBootstrapper)));
        // Next becomes the level's next scene, and the opening sounds are cleared so only the
        // transition sound remains.
        GameScenes.Level level = StartLevel(scene, _ => { }, "Next");
        Sounds.Clear();

        level.RoomRoot.TryLoadNextLevel();

        // For the final floor no sound at all is expected.
        Assert.Equal(sound == null ? new string[0] : new[] { sound }, Sounds);
        Assert.False(level.Player.IsActive);
        // The level stays for 2.8 s and is replaced by 3.3 s.
        EngineHost.RunSeconds(2.8f);
        Assert.Equal(scene, Active);
        EngineHost.RunSeconds(0.5f);
        Assert.Equal("Next", Active);
    }

    [Fact]
    public void AFailedLevelLoadIsLogged()
    {
        // Missing is never registered, so loading it has to fail.
        GameScenes.Level level = StartLevel("Level_2_Bedroom", _ => { }, "Missing");

        level.RoomRoot.TryLoadNextLevel();
        EngineHost.RunSeconds(3.5f);

        Assert.Equal("Level_2_Bedroom", Active);
        // Logged once by the transition service and once by the level.
        Assert.Equal(2, FrameworkKit.Logs.FindAll(log => log.Text.Contains("'Missing' is not available")).Count);
    }

    private static T Ahead<T>(string name, Vector3 position) where T : Component =>
        GameScenes.Box(null, name, position, new Vector3(1f, 2f, 0.2f)).AddComponent<T>();

    /// <summary>
    /// An ending scene: its framework, the FinalRoot with fade, panel, sound and MainMenu after it.
    /// </summary>
    private static void BuildEnding()
    {
        // The scene's own framework object comes first, then a FinalRoot whose fade, panel, clip,
        // next scene and audio source are set by field name.
        new GameObject("SceneFramework", typeof(FrameworkBootstrapper));
        var root = new GameObject("FinalRoot", typeof(FinalRoot), typeof(AudioSource)).GetComponent<FinalRoot>();
        GameScenes.Set(root, "_fade", new GameObject("EndingFade", typeof(ScreenFade)).GetComponent<ScreenFade>());
        GameScenes.Set(root, "_finalPanel", new GameObject("FinalPanel", typeof(FinalPanel)).GetComponent<FinalPanel>());
        GameScenes.Set(root, "_sound_1", GameScenes.Clip("sfx_ending"));
        GameScenes.Set(root, "_nextSceneName", "MainMenu");
        GameScenes.Set(root, "_source", root.GetComponent<AudioSource>());
    }
}
