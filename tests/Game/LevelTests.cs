/*
 * Starts three levels with only a door added and checks their state at 1 s, mid-fade: controller
 * present, door tied to the room root, icon and panel hidden, crosshair shown, first-person input,
 * cursor locked and hidden. At 2.2 s the fade is clear and the player active. The background music
 * loops and the thunder has played, and only the level's own voice line has been spoken.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class LevelTests : GameTest
{
    /// <summary>
    /// Each level name takes its own branch for the opening voice line.
    /// </summary>
    [Theory]
    [InlineData("Level_1_LivingRoom", "voice_00")]
    [InlineData("Level_3_FirstFloor", "voice_10")]
    [InlineData("Level_4_Basement", "voice_12")]
    public void LevelStartsComposedLockedAndFadesOut(string scene, string voice)
    {
        GameScenes.Level level = null;
        RoomDoor door = null;
        LoadScene(scene, () =>
        {
            level = GameScenes.BuildLevel("MainMenu");
            door = GameScenes.Box(null, "Door", new Vector3(0f, 1f, 6f), Vector3.one).AddComponent<RoomDoor>();
        });
        // One second in, the opening fade is about half way, hence the 0.3 to 0.7 range.
        EngineHost.RunSeconds(1f);

        Assert.NotNull(level.Player.Controller);
        Assert.Same(level.RoomRoot, GameScenes.Field(door, "_root").GetValue(door));
        Assert.False(Find("ItemIcon").activeSelf);
        Assert.False(Find("InspectionPanel").activeSelf);
        Assert.True(Find("Crosshair").activeSelf);
        Assert.Equal("FirstPerson", level.PlayerRoot.InputService.ProfileName);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Assert.False(Cursor.visible);
        CanvasGroup fade = Find("ScreenFade").GetComponent<CanvasGroup>();
        Assert.InRange(fade.alpha, 0.3f, 0.7f);

        EngineHost.RunSeconds(1.2f);
        Assert.Equal(0f, fade.alpha);
        Assert.True(level.Player.IsActive);
        Assert.Contains(Object.FindObjectsByType<AudioSource>(), source =>
            source.clip?.name == "music_background" && source.loop && source.isPlaying);
        Assert.Contains("sfx_lightning", Sounds);
        // Exactly one voice line, the one picked by this level name.
        Assert.Equal(new List<string> { voice }, Sounds.FindAll(sound => sound.StartsWith("voice_")));
    }
}
