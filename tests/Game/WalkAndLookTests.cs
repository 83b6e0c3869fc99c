/*
 * Starts a level through the GameTest helpers and feeds look, movement and key input. The tests
 * check the camera pitch limits, walking distance and footstep sounds, the interaction prompt and
 * outline on a faced object, and what happens when the player is deactivated.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;

public class WalkAndLookTests : GameTest
{
    [Fact]
    public void WalkingWithWMovesThePlayerAndPlaysSteps()
    {
        Transform player = StartLevel().Player.transform;
        Transform eye = Find("PlayerCamera").transform;
        Vector3 start = player.position;

        // A pitch input of 100 overshoots, yet the camera ends at exactly 80°, so pitch is
        // clamped; the -200 below is clamped to -80° in the same way.
        Turn(0f, 100f);
        // The two forward vectors are compared by their distance, rounded to 2 decimals, instead
        // of by Euler angles.
        Assert.Equal(0f, Vector3.Distance(Quaternion.Euler(80f, 0f, 0f) * Vector3.forward, eye.localRotation * Vector3.forward), 2);
        Turn(45f, -200f);
        Assert.Equal(0f, Vector3.Distance(Quaternion.Euler(-80f, 0f, 0f) * Vector3.forward, eye.localRotation * Vector3.forward), 2);

        // Turned 45° right, 0.6 s at 3.5 m/s and steps every 0.5 s: two steps, then none standing.
        InputHost.SetControl("<Keyboard>/w", 1f);
        // 0.6 s at 3.5 m/s covers 2.1 m; on a 45° heading that is 2.1 × 0.707 ≈ 1.48 m on each of
        // x and z, which the range checks below accept.
        EngineHost.RunSeconds(0.6f);
        InputHost.SetControl("<Keyboard>/w", 0f);
        EngineHost.RunFrame();
        Assert.Equal(2, Sounds.FindAll(sound => sound.StartsWith("step_")).Count);
        // A further second standing still must add no footstep, so the count stays at two.
        EngineHost.RunSeconds(1f);

        Assert.Equal(2, Sounds.FindAll(sound => sound.StartsWith("step_")).Count);
        Assert.InRange(player.position.x - start.x, 1.4f, 1.6f);
        Assert.InRange(player.position.z - start.z, 1.4f, 1.6f);
        // Walking must not change the height, checked to 3 decimals.
        Assert.Equal(start.y, player.position.y, 3);
    }

    [Fact]
    public void FacingAnInteractableShowsItsPromptAndInteractReachesIt()
    {
        StartLevel();
        Text prompt = Find("PromptText").GetComponent<Text>();
        MeshRenderer renderer = Find("Picture_1").GetComponent<MeshRenderer>();
        // The level starts facing Picture_1, so the prompt shows and the renderer carries Outline
        // as its second material.
        Assert.Equal("Осмотреть картину", prompt.text);
        Assert.True(Find("PromptPanel").activeSelf);
        Assert.Equal("Outline", renderer.sharedMaterials[1].name);

        // Looking 60 away hides the panel, empties the text and strips the outline back to a
        // single material; turning back aims at the picture again before interacting.
        Turn(0f, 60f);
        Assert.False(Find("PromptPanel").activeSelf);
        Assert.Equal("", prompt.text);
        Assert.Single(renderer.sharedMaterials);
        Turn(0f, -60f);

        Press("<Keyboard>/e");

        Assert.True(Find("InspectionPanel").activeInHierarchy);
        Assert.Contains("voice_03", Sounds);
    }

    [Fact]
    public void DeactivatingThePlayerClearsThePromptAndOutline()
    {
        // Deactivation alone, with no look change, must also clear the prompt and outline after a
        // frame.
        StartLevel().PlayerRoot.TogglePlayerActivation(false);
        EngineHost.RunFrame();

        Assert.False(Find("PromptPanel").activeSelf);
        Assert.Single(Find("Picture_1").GetComponent<MeshRenderer>().sharedMaterials);
    }
}
