/*
 * Drives the five-wheel code lock through its UI buttons and its scene key boxes. Each test builds
 * a lock with a start code and a correct code, enters its view with E, changes wheels and runs 0.3
 * s before reading the code. Wheels wrap between 0 and 9. A matching code opens the door once, and
 * after that neither kind of button changes the code or makes a sound. Scene keys are hit from
 * whichever camera the controller is given.
 */
using Cinemachine;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CodeLockTests : GameTest
{
    [Fact]
    public void TheRightCodeFromUiAndSceneButtonsOpensTheDoor()
    {
        // Going from 02345 to 12344 takes the first wheel up one and the last wheel down one, so
        // exactly two presses are needed, one of each kind.
        CodeLock codeLock = EnterLock("02345", "12344");

        Assert.True(UIHost.Click("Up0"));
        ClickRay("Down4Key");
        EngineHost.RunSeconds(0.3f);

        Assert.Equal("12344", codeLock.CurrentCode);
        Assert.True(Find("Door").GetComponent<RoomDoor>().IsOpen);
        Assert.True(Find("Door").GetComponent<Animator>().GetBool("Open"));
        Assert.Single(Sounds, "sfx_lockOpend");
        // One lock-button sound per press, and opening the lock adds no extra one.
        Assert.Equal(2, Sounds.FindAll(s => s == "sfx_lockButton").Count);
    }

    [Fact]
    public void DigitsWrapAround()
    {
        CodeLock codeLock = EnterLock("09000", "55555");

        // Down on a 0 gives 9 and Up on a 9 gives 0, so 09000 becomes 90000.
        UIHost.Click("Down0");
        UIHost.Click("Up1");
        EngineHost.RunSeconds(0.3f);

        Assert.Equal("90000", codeLock.CurrentCode);
        // The wheel's text shows the new digit as well as the code string.
        Assert.Equal("9", Find("Digit0").GetComponent<Text>().text);
        Assert.Equal("0", Find("Digit1").GetComponent<Text>().text);
    }

    [Fact]
    public void OnlyTheRightCodeUnlocksOnceAndTheButtonsDieAfter()
    {
        // 01100 needs wheels 1 and 2 raised once each; raising only wheel 2 gives 00100, which
        // must leave the lock and door shut.
        CodeLock codeLock = EnterLock("00000", "01100");
        UIHost.Click("Up2");
        EngineHost.RunSeconds(0.3f);
        Assert.False(codeLock.IsUnlocked);
        Assert.False(Find("Door").GetComponent<RoomDoor>().IsOpen);

        UIHost.Click("Up1");
        EngineHost.RunSeconds(0.3f);
        Assert.True(codeLock.IsUnlocked);

        // Click returning false shows the UI button no longer takes input once unlocked; the scene
        // key below must not change the code either.
        Assert.False(UIHost.Click("Down1"));
        ClickRay("Up0Key");
        EngineHost.RunSeconds(0.3f);
        Assert.Equal("01100", codeLock.CurrentCode);
        Assert.Single(Sounds, "sfx_lockOpend");
        // Still two sounds: the presses made after unlocking played nothing.
        Assert.Equal(2, Sounds.FindAll(s => s == "sfx_lockButton").Count);
    }

    [Fact]
    public void SceneButtonsAreClickedThroughTheAssignedInspectionCamera()
    {
        CodeLock codeLock = EnterLock("00000", "55555");
        // A camera other than the main one, placed between the player and the lock, so the hit
        // counts only if the controller casts from it.
        var view = new GameObject("InspectionCamera", typeof(Camera)).GetComponent<Camera>();
        view.transform.position = new Vector3(0f, 1.6f, 0.5f);
        GameScenes.Set(Find("CodeLock").GetComponent<CodeLockController>(), "_inspectionCamera", view);

        // The mouse goes over Up4Key as this camera sees it, not as the main camera does.
        PointAt(Find("Up4Key").transform.position, view);
        Press("<Mouse>/leftButton");
        EngineHost.RunSeconds(0.3f);

        // Only the last wheel rose, from 0 to 1.
        Assert.Equal("00001", codeLock.CurrentCode);
    }

    /// <summary>
    /// A lock ahead of the player: five digit wheels with UI buttons, a scene button above and below
    /// each wheel, its camera, the door it opens and the door's animator; then the view entered.
    /// </summary>
    private CodeLock EnterLock(string start, string code)
    {
        CodeLock codeLock = null;
        StartLevel("Level_3_CodeLock", level =>
        {
            var lockObject = GameScenes.Box(null, "CodeLock", new Vector3(0f, 1.6f, 2f), new Vector3(0.8f, 0.4f, 0.1f));
            codeLock = lockObject.AddComponent<CodeLock>();
            var canvas = GameScenes.Child(lockObject, "LockCanvas");
            // One section per wheel; StartDigit is the character's value, e.g. '3' - '0' = 3.
            var sections = new DigitSection[5];
            for (int i = 0; i < 5; i++)
            {
                sections[i] = new DigitSection
                {
                    UpButton = GameScenes.Button(canvas, $"Up{i}", "+"),
                    DownButton = GameScenes.Button(canvas, $"Down{i}", "-"),
                    CurrentText = GameScenes.Text(canvas, $"Digit{i}", ""),
                    NextText = GameScenes.Text(canvas, $"Next{i}", ""),
                    StartDigit = start[i] - '0'
                };
                // up 0 makes the Down key at y 1.5 and up 1 the Up key 0.2 higher; x runs -0.3,
                // -0.15, 0, 0.15, 0.3 across the wheels, and z 1.93 is just in front of the lock's
                // face at 1.95.
                for (int up = 0; up < 2; up++)
                {
                    var key = GameScenes.Box(lockObject, (up == 1 ? "Up" : "Down") + i + "Key",
                        new Vector3(0.15f * i - 0.3f, 1.5f + 0.2f * up, 1.93f), new Vector3(0.1f, 0.06f, 0.02f));
                    // The keys sit on the draggable layer, the one layer in the button mask given
                    // to the controller below.
                    key.layer = GameScenes.DraggableLayer;
                    var button = key.AddComponent<CodeLockButton>();
                    GameScenes.Set(button, "_codeLock", codeLock);
                    GameScenes.Set(button, "_increase", up == 1);
                    GameScenes.Set(button, "_digitIndex", i);
                }
            }

            var camera = new GameObject("LockCamera", typeof(CinemachineVirtualCamera));
            camera.transform.position = new Vector3(0f, 1.6f, 1.2f);
            var door = GameScenes.Box(null, "Door", new Vector3(3f, 1f, 0f), new Vector3(1f, 2f, 0.2f));
            var controller = lockObject.AddComponent<CodeLockController>();
            GameScenes.Set(controller, "_codeLock", codeLock);
            GameScenes.Set(controller, "_buttonLayer", (LayerMask)(1 << GameScenes.DraggableLayer));
            GameScenes.Set(codeLock, "_lockCamera", camera);
            GameScenes.Set(codeLock, "_correctCode", code);
            GameScenes.Set(codeLock, "_sections", sections);
            GameScenes.Set(codeLock, "_door", door.AddComponent<RoomDoor>());
            GameScenes.Set(codeLock, "_animator", door.AddComponent<Animator>());
            GameScenes.Set(level.RoomRoot, "_codeLockController", controller);
        });
        Press("<Keyboard>/e");
        return codeLock;
    }

    /// <summary>
    /// Clicks a scene object through the mouse as seen from the lock camera.
    /// </summary>
    private static void ClickRay(string name)
    {
        PointAt(Find(name).transform.position);
        Press("<Mouse>/leftButton");
    }
}
