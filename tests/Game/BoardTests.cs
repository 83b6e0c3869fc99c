/*
 * Plays the evidence board through the game's scene and input helpers. EnterBoard builds a board
 * with two draggable photos, picks up the second photo's picture, and enters the board view. The
 * tests then check the outline shown on pointing, the flip on E, dragging within the board's
 * bounds, and leaving with Escape. Flips are ignored while one is already turning and while the
 * mouse button is held. Positions and rotations are compared through Near, which allows 1e-3 of
 * error.
 */
using Cinemachine;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

public class BoardTests : GameTest
{
    /// <summary>
    /// One shared instance, so the tests can check by identity that the highlight puts this
    /// material second on the renderer.
    /// </summary>
    private static readonly Material Outline = new Material { name = "Outline" };

    [Fact]
    public void PickedPhotoAppearsAndTheViewHighlightsFlipsDragsAndExits()
    {
        BoardItem[] items = EnterBoard();
        Assert.True(items[1].gameObject.activeSelf);
        Assert.Contains("sfx_paper", Sounds);

        // Pointing at the photo and running a frame adds the outline as a second material.
        PointAt(items[1].transform.position);
        EngineHost.RunFrame();
        Assert.Same(Outline, items[1].GetComponent<MeshRenderer>().sharedMaterials[1]);

        Press("<Keyboard>/e");
        EngineHost.RunSeconds(0.6f);
        // After 0.6 s the photo's local forward points backwards, so it has turned half a circle.
        Assert.Equal(-Vector3.forward, items[1].transform.localRotation * Vector3.forward, new Near());
        Assert.Single(Sounds, "sfx_turnPhoto");

        Drag(items[1].transform.position, new Vector3(0.6f, 1.4f, 1.9f));
        Assert.Equal(new Vector3(0.6f, 1.4f, 1.9f), items[1].transform.position, new Near());

        // Escape turns the board camera off, gives control back to the player, and takes the
        // outline away again.
        Press("<Keyboard>/escape");
        Assert.False(Find("BoardCamera").activeSelf);
        Assert.True(Find("Player").GetComponent<Player>().IsActive);
        Assert.Single(items[1].GetComponent<MeshRenderer>().sharedMaterials);
    }

    [Fact]
    public void FlipIsIgnoredWhileRotatingAndWhileDragging()
    {
        Transform photo = EnterBoard()[0].transform;
        PointAt(photo.position);
        Press("<Keyboard>/e");
        // The second E arrives while the photo is still turning. Had it counted, the photo would
        // face forward again.
        Press("<Keyboard>/e");
        EngineHost.RunSeconds(0.6f);
        Assert.Equal(-Vector3.forward, photo.localRotation * Vector3.forward, new Near());

        // The left button is held, so the photo counts as dragged and this E is ignored; only one
        // turn sound plays in all.
        InputHost.SetControl("<Mouse>/leftButton", 1f);
        EngineHost.RunFrame();
        Press("<Keyboard>/e");
        EngineHost.RunSeconds(0.6f);
        Assert.Equal(-Vector3.forward, photo.localRotation * Vector3.forward, new Near());
        Assert.Single(Sounds, "sfx_turnPhoto");
    }

    [Fact]
    public void DragIsClampedToTheBoardBounds()
    {
        Transform photo = EnterBoard()[0].transform;
        Drag(photo.position, new Vector3(1.5f, 0.8f, 1.9f));
        // The expected point matches half sizes of 0.8 by 0.4 around the board's centre (0, 1.6).
        // The x of 1.5 clamps to 0.8 and the y of 0.8 clamps to 1.2, while z stays 1.9.
        Assert.Equal(new Vector3(0.8f, 1.2f, 1.9f), photo.position, new Near());
    }

    /// <summary>
    /// A board ahead of the player with two photos; the second is picked up from the left, then
    /// the view entered.
    /// </summary>
    private BoardItem[] EnterBoard()
    {
        var items = new BoardItem[2];
        StartLevel("Level_2_Board", level =>
        {
            var board = GameScenes.Box(null, "Board", new Vector3(0f, 1.6f, 2f), new Vector3(2f, 1.2f, 0.1f));
            var surface = GameScenes.Child(board, "Surface");
            for (int i = 0; i < 2; i++)
            {
                // With i at 0 and 1 the photos sit at x = -0.4 and x = 0.4, just in front of the
                // board's face.
                var photo = GameScenes.Box(surface, $"Photo_{i + 1}", new Vector3(0.8f * i - 0.4f, 1.6f, 1.9f), new Vector3(0.3f, 0.3f, 0.02f));
                photo.layer = GameScenes.DraggableLayer;
                // Each photo starts with one material, so a second slot appears only while it is
                // highlighted.
                photo.AddComponent<MeshRenderer>().sharedMaterials = new[] { new Material() };
                items[i] = photo.AddComponent<BoardItem>();
                GameScenes.Set(items[i], "_itemId", $"photo_{i + 1}");
                GameScenes.Set(items[i], "_outlineMaterial", Outline);
            }

            var camera = new GameObject("BoardCamera", typeof(CinemachineVirtualCamera));
            camera.transform.position = new Vector3(0f, 1.6f, 0.6f);
            var drag = board.AddComponent<BoardDragController>();
            GameScenes.Set(drag, "_board", board.AddComponent<Board>());
            GameScenes.Set(drag, "_boardSurface", surface.transform);
            // A mask with only the draggable layer's bit set, so drags hit just the photos.
            GameScenes.Set(drag, "_itemLayer", (LayerMask)(1 << GameScenes.DraggableLayer));
            GameScenes.Set(drag, "_boardSize", new Vector2(1.6f, 0.8f));
            GameScenes.Set(board.GetComponent<Board>(), "_boardCamera", camera);
            GameScenes.Set(board.GetComponent<Board>(), "_items", items);
            GameScenes.Set(board.GetComponent<Board>(), "_dragController", drag);
            GameScenes.Set(level.RoomRoot, "_boardDragController", drag);
            PictureOnTheLeft(level, "photo_2", 1.5f);
        });
        // The second photo stays hidden until its picture is picked up.
        Assert.False(items[1].gameObject.activeSelf);

        Turn(-90f, 0f);
        PickAhead();
        Turn(90f, 0f);
        Press("<Keyboard>/e");
        return items;
    }

    private sealed class Near : System.Collections.Generic.IEqualityComparer<Vector3>
    {
        public bool Equals(Vector3 a, Vector3 b) => Vector3.Distance(a, b) < 1e-3f;

        /// <summary>
        /// Every vector hashes alike, which keeps the hash consistent with an equality that allows
        /// a tolerance.
        /// </summary>
        public int GetHashCode(Vector3 v) => 0;
    }
}
