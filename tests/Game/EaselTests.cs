/*
 * Tests the bedroom easel puzzle: picture pieces are picked up on the left, the easel view is
 * entered with E, and each piece is dragged to its slot. With every piece placed the easel
 * completes and plays voice_07. Over the next seconds it hides the bed, opens the door, runs the
 * fall animation and swaps in the fallen easel. A piece dropped too far off does not snap, and a
 * piece never picked up keeps the puzzle unsolved.
 */
using Cinemachine;
using UnityEngine;
using Xunit;

public class EaselTests : GameTest
{
    private Easel _easel;
    private EaselPiece[] _pieces;
    private RoomDoor _door;

    [Fact]
    public void PlacingEveryPickedPieceCompletesTheEasel()
    {
        GameScenes.Level level = StartLevel("Level_2_Bedroom", Furnish);
        // Picking both pictures makes both pieces show, each scattered at least 0.3 from its slot.
        PickUp(2);
        Assert.All(_pieces, piece => Assert.True(piece.gameObject.activeSelf && piece.DistanceToCorrectPosition() >= 0.3f));

        Press("<Keyboard>/e");
        // A zero offset drops the piece right on its slot.
        Drag(_pieces[0], Vector3.zero);
        Drag(_pieces[1], Vector3.zero);

        Assert.True(_easel.IsCompleted);
        Assert.Contains("voice_07", Sounds);
        // 2.1 s after completion the bed is gone and the door open; the fallen easel shows 2 s
        // after that.
        EngineHost.RunSeconds(2.1f);
        Assert.False(Find("Bed").activeSelf);
        Assert.True(_door.IsActive && _door.IsOpen);
        EngineHost.RunSeconds(2f);
        Assert.True(Find("EaselFall").GetComponent<EaselFallAnimation>().HasFallen);
        Assert.True(Find("FallenEasel").activeSelf);
        Assert.False(_easel.gameObject.activeSelf);
        Assert.True(level.Player.IsActive);
    }

    [Fact]
    public void APieceSnapsOnlyWithinTheDistanceAndAHiddenPieceBlocksCompletion()
    {
        StartLevel("Level_2_Bedroom", Furnish);
        PickUp(1);
        Press("<Keyboard>/e");

        // 0.2 off the slot does not snap but 0.1 does, so the snap distance lies between the two.
        Drag(_pieces[0], new Vector3(0.2f, 0f, 0f));
        Assert.False(_pieces[0].IsPlaced);
        Drag(_pieces[0], new Vector3(0.1f, 0f, 0f));
        Assert.True(_pieces[0].IsPlaced);
        // Within 0.3 s the snapped piece has moved to within 0.01 of its slot.
        EngineHost.RunSeconds(0.3f);
        Assert.True(_pieces[0].DistanceToCorrectPosition() < 0.01f);

        // Piece 2 was never picked up, so the easel stays unsolved.
        EngineHost.RunSeconds(2.5f);
        Assert.False(_easel.IsCompleted);
        Assert.True(Find("Bed").activeSelf);
    }

    /// <summary>
    /// Turns left, picks up that many of the pieces lying there, nearest first, and turns back.
    /// </summary>
    private static void PickUp(int count)
    {
        // -90 degrees of yaw faces the left, where the pictures lie at 1.5 m and 2 m; 90 turns the
        // player back to the easel.
        Turn(-90f, 0f);
        for (int i = 0; i < count; i++)
            PickAhead();
        Turn(90f, 0f);
    }

    /// <summary>
    /// Drags the piece to its slot plus offset, seen as the main camera sees the easel.
    /// </summary>
    private static void Drag(EaselPiece piece, Vector3 offset) => Drag(piece.transform.position, piece.CorrectPosition + offset);

    private void Furnish(GameScenes.Level level)
    {
        _door = GameScenes.Box(null, "Door", new Vector3(3f, 1f, 0f), Vector3.one).AddComponent<RoomDoor>();
        GameObject box = GameScenes.Box(null, "Easel", new Vector3(0f, 1.6f, 2f), new Vector3(1.6f, 1.2f, 0.2f));
        _easel = box.AddComponent<Easel>();
        GameObject surface = GameScenes.Child(box, "Surface");
        _pieces = new EaselPiece[2];
        for (int i = 0; i < 2; i++)
        {
            // Piece 2 lies a little in front, so it is grabbed even if scattered over piece 1's slot.
            GameObject piece = GameScenes.Box(surface, $"Piece_{i + 1}", new Vector3(0.6f * i - 0.3f, 1.6f, 2f - 0.06f * i), new Vector3(0.3f, 0.3f, 0.05f));
            piece.layer = GameScenes.DraggableLayer;
            _pieces[i] = piece.AddComponent<EaselPiece>();
            // The ids piece_1 and piece_2 match the pictures laid out below, which is what ties a
            // picked picture to its piece.
            GameScenes.Set(_pieces[i], "_itemId", $"piece_{i + 1}");
        }

        var camera = new GameObject("EaselCamera", typeof(CinemachineVirtualCamera));
        camera.transform.position = new Vector3(0f, 1.6f, 0.5f);
        var fall = new GameObject("EaselFall", typeof(EaselFallAnimation)).GetComponent<EaselFallAnimation>();
        GameScenes.Set(fall, "_easel", _easel);
        GameObject fallen = GameScenes.Child(null, "FallenEasel");
        fallen.SetActive(false);
        var drag = box.AddComponent<EaselDragController>();
        GameScenes.Set(drag, "_easel", _easel);
        GameScenes.Set(drag, "_easelSurface", surface.transform);
        GameScenes.Set(drag, "_pieceLayer", (LayerMask)(1 << GameScenes.DraggableLayer));
        GameScenes.Set(level.RoomRoot, "_easelController", drag);
        PictureOnTheLeft(level, "piece_1", 1.5f);
        PictureOnTheLeft(level, "piece_2", 2f);

        // The remaining easel fields are set by name in one loop; comment index 7 matches the
        // voice_07 expected on completion.
        var fields = new (string, object)[]
        {
            ("_easelCamera", camera), ("_pieces", _pieces), ("_easelSurface", surface.transform), ("_controller", drag),
            ("_fallAnimation", fall), ("_fallVisual", fallen), ("_bedModel", GameScenes.Child(null, "Bed")), ("_door", _door),
            ("_needComment", true), ("_commentIndex", 7)
        };
        foreach ((string field, object value) in fields)
            GameScenes.Set(_easel, field, value);
    }
}
