/*
 * Checks the boiler view: E moves the main camera to the boiler's virtual camera and deactivates
 * the player. Escape brings the camera back to the player and reactivates the player. A second
 * entry still leaves just one voice line.
 */
using Cinemachine;
using UnityEngine;
using Xunit;

public class BoilerTests : GameTest
{
    [Fact]
    public void TheViewOpensWithItsCameraCommentsOnceAndExitReturns()
    {
        // The boiler, its controller and its camera are wired through their private fields, and
        // the controller is registered on the room root.
        GameScenes.Level level = StartLevel("Level_4_Boiler", level =>
        {
            var boiler = GameScenes.Box(null, "Boiler", new Vector3(0f, 1.2f, 2f), new Vector3(1f, 2.4f, 1f)).AddComponent<Boiler>();
            var camera = new GameObject("BoilerCamera", typeof(CinemachineVirtualCamera));
            camera.transform.position = new Vector3(0f, 1.5f, 1f);
            var controller = boiler.gameObject.AddComponent<BoilerInspectionController>();
            GameScenes.Set(controller, "_boiler", boiler);
            GameScenes.Set(boiler, "_boilerCamera", camera);
            GameScenes.Set(boiler, "_controller", controller);
            GameScenes.Set(boiler, "_needComment", true);
            // Index 13 is matched below by the single voice_13 entry among the recorded sounds.
            GameScenes.Set(boiler, "_commentIndex", 13);
            GameScenes.Set(level.RoomRoot, "_boilerController", controller);
        });
        Transform view = Camera.main.transform;
        Player player = level.Player;

        Press("<Keyboard>/e");
        Assert.Equal(new Vector3(0f, 1.5f, 1f), view.position);
        Assert.False(player.IsActive);

        Press("<Keyboard>/escape");
        // This is the player's own eye point, 1.6 m up at the origin, so the view has left the
        // boiler camera.
        Assert.Equal(new Vector3(0f, 1.6f, 0f), view.position);
        Assert.True(player.IsActive);

        Press("<Keyboard>/e");
        Assert.Equal(new Vector3(0f, 1.5f, 1f), view.position);
        Assert.Single(Sounds, "voice_13");
    }
}
