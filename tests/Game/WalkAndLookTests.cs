using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;

public class WalkAndLookTests : GameTest
{
    [Fact]
    public void WalkingWithWMovesThePlayerAndPlaysSteps()
    {
        StartLevel();
        Transform player = Find("Player").transform;
        Vector3 start = player.position;

        InputHost.SetControl("<Keyboard>/w", 1f);
        EngineHost.RunSeconds(0.3f);
        InputHost.SetControl("<Keyboard>/w", 0f);
        EngineHost.RunFrame();

        Assert.InRange(player.position.z - start.z, 0.9f, 1.2f);
        Assert.Equal(start.y, player.position.y, 3);
        Assert.Contains(Sounds, sound => sound.StartsWith("step_"));
    }

    [Fact]
    public void FacingAnInteractableShowsItsPromptAndInteractReachesIt()
    {
        StartLevel();
        Text prompt = Find("PromptText").GetComponent<Text>();
        Assert.Equal("Осмотреть картину", prompt.text);
        Assert.True(Find("PromptPanel").activeSelf);

        Press("<Keyboard>/e");

        Assert.True(Find("InspectionPanel").activeInHierarchy);
        Assert.Contains("voice_03", Sounds);
    }
}
