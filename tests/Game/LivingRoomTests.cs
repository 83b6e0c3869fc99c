/*
 * Plays through the living room. A picture's close-up changes the input profile and cursor, can be
 * left by button or Escape, turns under a mouse drag and is picked with the action button.
 * Paintings picked up make the carpet usable, which frees the key that opens the locked door and
 * leads to MainMenu. The table view clamps dragged paintings to the table, and a second inspection
 * opened over the first is ignored.
 */
using System;
using System.Collections.Generic;
using DrameLor.Framework.Core.Events;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class LivingRoomTests : GameTest
{
    [Fact]
    public void PictureCloseUpTurnsLeavesAndPicksUp()
    {
        PlayerRoot root = StartLevel().PlayerRoot;
        var picked = new List<string>();
        // Records each pickup's item id, to show the action button picks exactly one picture.
        FrameworkKit.Service<IEventBus>().Subscribe<ItemPickUpEvent>(e => picked.Add(e.PickupItem.ItemId));

        Press("<Keyboard>/e");
        Assert.Equal("ItemInspection", root.InputService.ProfileName);
        Assert.True(Cursor.visible);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Assert.True(UIHost.Click("LeaveButton"));
        Assert.Equal("FirstPerson", root.InputService.ProfileName);
        // Reopened and closed with Escape this time, which must also hide the panel and lock the
        // cursor.
        Press("<Keyboard>/e");
        Press("<Keyboard>/escape");
        Assert.False(Find("InspectionPanel").activeSelf);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);

        Press("<Keyboard>/e");
        AssertCloseUpTurnsAbout(Vector3.up);

        Assert.True(UIHost.Click("ActionButton"));
        Assert.Equal(new List<string> { "picture_1" }, picked);
        Assert.False(Find("Picture_1").activeSelf);
        Assert.Equal("FirstPerson", root.InputService.ProfileName);
        Assert.False(Cursor.visible);
        // The close-up was opened three times, yet its voice line plays once.
        Assert.Single(Sounds, "voice_03");
    }

    [Fact]
    public void PaintingsOnTheTableFreeTheCarpetKeyAndDoor()
    {
        GameScenes.Level level = StartLevel();
        PickAhead();
        Assert.True(Find("Painting_1").activeSelf);
        Assert.Contains("sfx_paper", Sounds);
        Assert.False(Find("Carpet").GetComponent<KeyCarpet>().IsActive);

        // The door is 6 m ahead: walk up, try it locked twice, walk back.
        Walk("<Keyboard>/w");
        Press("<Keyboard>/e");
        Press("<Keyboard>/e");
        Assert.Equal("Заперто", Find("MessageText").GetComponent<Text>().text);
        // Two tries show the locked message but give the voice line only once.
        Assert.Single(Sounds, "voice_01");
        Walk("<Keyboard>/s");

        Turn(-90f, 0f);
        PickAhead();
        Assert.True(Find("Carpet").GetComponent<KeyCarpet>().IsActive);

        // Turning 180 from the left faces the table on the right, with 25 degrees of pitch.
        Turn(180f, 25f);
        Press("<Keyboard>/e");
        Assert.Equal(Find("TableCamera").transform.position, Camera.main.transform.position);
        Assert.Equal("Inspection", level.PlayerRoot.InputService.ProfileName);
        Transform painting = Find("Painting_1").transform;
        // The painting must end on the dropped point, to two decimals.
        Drag(painting.position, new Vector3(2f, 0.825f, 0.3f));
        Assert.Equal(0f, Vector3.Distance(new Vector3(2f, 0.825f, 0.3f), painting.position), 2);
        Press("<Keyboard>/escape");
        Assert.False(Find("TableCamera").activeSelf);

        // Another 90 faces behind with 40 degrees of pitch in all; the first E reveals the key and
        // the second opens its close-up.
        Turn(90f, 15f);
        Press("<Keyboard>/e");
        Assert.True(Find("Key").activeSelf);
        Press("<Keyboard>/e");
        Assert.True(UIHost.Click("ActionButton"));
        Assert.True(Find("ItemIcon").activeSelf);

        // 180 degrees faces the door ahead again, and -40 levels the view.
        Turn(180f, -40f);
        Walk("<Keyboard>/w");
        Press("<Keyboard>/e");
        Assert.Contains("sfx_doorOpen", Sounds);
        EngineHost.RunSeconds(1.5f);
        // Mid-fade 1.5 s after the door opens; by 3.5 s MainMenu is active.
        Assert.InRange(Find("ScreenFade").GetComponent<CanvasGroup>().alpha, 0.3f, 0.7f);
        EngineHost.RunSeconds(2f);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void CloseUpTurnsAboutTheAxisItsSettingsGive()
    {
        StartLevel();
        // Settings with the X axis on the close-up visual replace the Y axis the first test sees.
        GameScenes.Set(Find("PictureVisual_1").AddComponent<InspectionItemSettings>(), "_rotationAxis", Vector3.right);
        Press("<Keyboard>/e");
        AssertCloseUpTurnsAbout(Vector3.right);
    }

    /// <summary>
    /// Drags 100 px right over the open close-up, which at sensitivity 0.35 turns it by -35 degrees.
    /// </summary>
    private static void AssertCloseUpTurnsAbout(Vector3 axis)
    {
        // The open preview is the instantiated copy, hence the (Clone) suffix.
        Transform preview = Find("PictureVisual_1(Clone)").transform;
        InputHost.SetControl("<Mouse>/position", new Vector2(900f, 500f));
        InputHost.SetControl("<Mouse>/leftButton", 1f);
        EngineHost.RunFrame();
        InputHost.SetControl("<Mouse>/position", new Vector2(1000f, 500f));
        EngineHost.RunFrame();
        InputHost.SetControl("<Mouse>/leftButton", 0f);
        // 100 px at 0.35 is -35 degrees; the preview's forward must match forward turned that far
        // about the axis, to two decimals.
        Assert.Equal(0f, Vector3.Distance(Quaternion.AngleAxis(-35f, axis) * Vector3.forward, preview.localRotation * Vector3.forward), 2);
    }

    [Fact]
    public void SecondOpenDuringInspectionIsIgnored()
    {
        StartLevel();
        Press("<Keyboard>/e");
        // A second Open called straight on the controller while the first picture is still up.
        Find("ItemInspection").GetComponent<ItemInspectionController>()
            .Open(Find("Picture_2").GetComponent<PickablePicture>(), Find("PictureVisual_2"));
        // No clone of the second visual exists, so that call built nothing.
        Assert.Throws<ArgumentException>(() => Find("PictureVisual_2(Clone)"));
        UIHost.Click("ActionButton");

        // The action button then picks only the first picture.
        Assert.False(Find("Picture_1").activeSelf);
        Assert.True(Find("Picture_2").activeSelf);
    }

    [Fact]
    public void TableDragIsClampedToTheTableBounds()
    {
        StartLevel();
        PickAhead();
        Turn(90f, 25f);
        Press("<Keyboard>/e");
        Transform painting = Find("Painting_1").transform;
        // Aimed past the table edge at x 3.5 and z 0.8, the painting stops at x 2.9 and z 0.45,
        // the bounds on those axes, with y unchanged at 0.825.
        Drag(painting.position, new Vector3(3.5f, 0.825f, 0.8f));
        Assert.Equal(0f, Vector3.Distance(new Vector3(2.9f, 0.825f, 0.45f), painting.position), 2);
    }

    /// <summary>
    /// 1.2 s at 3.5 m/s: 4.2 m, in reach of the door from the start, or back.
    /// </summary>
    private static void Walk(string key)
    {
        InputHost.SetControl(key, 1f);
        EngineHost.RunSeconds(1.2f);
        InputHost.SetControl(key, 0f);
        EngineHost.RunFrame();
    }
}
