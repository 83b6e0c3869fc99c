/*
 * Plays through the basement furnace puzzle. The lamp is lit and taken, then the shovel is taken
 * in its place, and eight trips carry coal from the left to the furnace behind. Each load plays
 * the next note. The eighth load lights the room, writes the note text, starts the furnace
 * particles, lights and activates the letter, and returns the shovel and lamp as inactive. Without
 * a shovel, or with a full one, the coal and furnace answer with a message instead.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FurnaceTests : GameTest
{
    private Furnace _furnace;
    private Coal _coal;
    private Shovle _shovle;
    private Lamp _lamp;
    private Letter _letter;

    [Fact]
    public void EightLoadsOfCoalLightTheRoomAndRevealTheLetter()
    {
        GameScenes.Level level = StartLevel("Level_4_Basement", Furnish);
        // The first E lights the lamp's flame; the second takes the lamp, shown as LampLight while
        // the lamp object hides.
        Press("<Keyboard>/e");
        Assert.True(Find("LampFlame").activeSelf);
        Press("<Keyboard>/e");
        Assert.True(Find("LampLight").activeSelf && !_lamp.gameObject.activeSelf);

        // The shovel lies to the right; taking it puts the lamp back and turns LampLight off.
        Turn(90f, 0f);
        Press("<Keyboard>/e");
        Assert.True(level.Player.IsShovleOnHand && !_shovle.gameObject.activeSelf);
        Assert.True(_lamp.gameObject.activeSelf && !Find("LampLight").activeSelf);

        // 180 degrees from the right faces the coal on the left; each trip then turns -90 to face
        // the furnace behind and 90 back.
        Turn(180f, 0f);
        for (int load = 1; load <= 8; load++)
        {
            Press("<Keyboard>/e");
            Assert.True(Find("HandCoal").activeSelf);
            Turn(-90f, 0f);
            Press("<Keyboard>/e");
            Assert.False(Find("HandCoal").activeSelf);
            // Only the eighth load switches the room light on.
            Assert.Equal(load == 8, Find("RoomLight").activeSelf);
            Turn(90f, 0f);

            // A trip takes a while: back-to-back presses would fill the effect pool with 1 s clips.
            EngineHost.RunSeconds(1f);
        }

        Assert.Equal("ЗАЖЕЧЬ МАЯК", Find("Note").GetComponent<Text>().text);
        // Eight loads give eight notes, in order.
        Assert.Equal(new[] { "sfx_note_1", "sfx_note_2", "sfx_note_3", "sfx_note_4", "sfx_note_5", "sfx_note_6", "sfx_note_7", "sfx_note_8" },
            Sounds.FindAll(sound => sound.StartsWith("sfx_note_")));
        Assert.Equal(new[] { "voice_12", "voice_13", "voice_14", "voice_15", "voice_16" }, Sounds.FindAll(sound => sound.StartsWith("voice_")));
        Assert.True(Find("RoomLight").activeSelf && Find("LetterLight").activeSelf && Find("Particles").GetComponent<ParticleSystem>().isPlaying);
        Assert.True(_letter.gameObject.activeSelf && _letter.IsActive);
        Assert.True(_shovle.gameObject.activeSelf && !_shovle.IsActive && !level.Player.IsShovleOnHand);
        Assert.True(_lamp.gameObject.activeSelf && !_lamp.IsActive && !Find("LampLight").activeSelf);
        Assert.Contains("sfx_allWork", Sounds);
    }

    [Fact]
    public void CoalAndFurnaceRefuseWithoutAShovelOrWithAFullOne()
    {
        GameScenes.Level level = StartLevel("Level_4_Basement", Furnish);
        Player player = level.Player;
        Text message = Find("MessageText").GetComponent<Text>();

        // With no shovel in hand, both the coal and the furnace answer with a message.
        _coal.Interact(player);
        Assert.Equal("Нужна лопата", message.text);
        _furnace.Interact(player);
        Assert.Equal("Горячо. Нужна лопата.", message.text);

        // An empty shovel is not a load either: the first real load still plays the first note.
        _shovle.Interact(player);
        _furnace.Interact(player);
        Assert.Equal("Горячо. Нужна лопата.", message.text);
        _coal.Interact(player);
        // A second scoop onto a full shovel is refused with its own message.
        _coal.Interact(player);
        Assert.Equal("Больше не взять", message.text);
        Assert.DoesNotContain("sfx_note_1", Sounds);
        _furnace.Interact(player);
        // The one real load plays only the first note.
        Assert.Equal(new[] { "sfx_note_1" }, Sounds.FindAll(sound => sound.StartsWith("sfx_note_")));
    }

    /// <summary>
    /// Lamp ahead, shovel on the right (each put back when the other is taken), coal on the left,
    /// furnace behind, letter ahead-right; the player's hand holds a hidden shovel.
    /// </summary>
    private void Furnish(GameScenes.Level level)
    {
        // The hand shovel and the coal on it start hidden; the player holds the shovel through its
        // _shovle field.
        GameObject hand = GameScenes.Child(level.Player.gameObject, "ShovleOnHand", typeof(ShovleOnHand));
        GameObject handCoal = GameScenes.Child(hand, "HandCoal");
        handCoal.SetActive(false);
        hand.SetActive(false);
        GameScenes.Set(hand.GetComponent<ShovleOnHand>(), "_coal", handCoal);
        GameScenes.Set(level.Player, "_shovle", hand.GetComponent<ShovleOnHand>());

        // Each object lies 1.5 m from the player in its own direction, and the letter about 1.56 m
        // away on the diagonal, so one turn aims at one object.
        _lamp = Place<Lamp>("Lamp", new Vector3(0f, 1.6f, 1.5f));
        _shovle = Place<Shovle>("Shovle", new Vector3(1.5f, 1.6f, 0f));
        _coal = Place<Coal>("Coal", new Vector3(-1.5f, 1.6f, 0f));
        _furnace = Place<Furnace>("Furnace", new Vector3(0f, 1.6f, -1.5f));
        _letter = Place<Letter>("Letter", new Vector3(1.1f, 1.6f, 1.1f));
        // The lamp and shovel each hold the other, since taking one puts the other back.
        GameScenes.Set(_lamp, "_light", Off(_lamp.gameObject, "LampFlame"));
        GameScenes.Set(_lamp, "_shovle", _shovle);
        GameScenes.Set(_shovle, "_lamp", _lamp);
        GameScenes.Set(_coal, "_furnance", _furnace);
        GameScenes.Set(_letter, "_inspectionVisual", GameScenes.Child(level.Prefabs, "LetterVisual"));
        GameScenes.Set(_letter, "_door", GameScenes.Box(null, "Door", new Vector3(3f, 1f, 3f), Vector3.one).AddComponent<RoomDoor>());

        // Furnace fields are set by name in one loop; the room and letter lights start off, so the
        // eighth load's effect shows.
        var fields = new (string, object)[]
        {
            ("_particles", GameScenes.Child(_furnace.gameObject, "Particles", typeof(ParticleSystem)).GetComponent<ParticleSystem>()),
            ("_noteText", GameScenes.Text(null, "Note", "")), ("_letter", _letter), ("_shovle", _shovle), ("_lamp", _lamp),
            ("_coal", _coal), ("_light", Off(null, "RoomLight")), ("_letterLight", Off(null, "LetterLight"))
        };
        foreach ((string field, object value) in fields)
            GameScenes.Set(_furnace, field, value);
    }

    private static T Place<T>(string name, Vector3 position) where T : Interactable =>
        GameScenes.Box(null, name, position, new Vector3(0.5f, 0.5f, 0.5f)).AddComponent<T>();

    /// <summary>
    /// A child object that starts inactive, used for the lights the puzzle switches on.
    /// </summary>
    private static GameObject Off(GameObject parent, string name)
    {
        GameObject child = GameScenes.Child(parent, name);
        child.SetActive(false);
        return child;
    }
}
