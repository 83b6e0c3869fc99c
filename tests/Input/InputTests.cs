/*
 * Tests the framework's input service and the NewInputProvider directly: profile switching,
 * per-frame movement and look values, button edges, named-action queries, interactive rebinding,
 * constructor checks, failed profile switches and disposal. Controls are set through InputHost,
 * and frame values only update after EngineHost.RunFrame.
 */
using System;
using DrameLor.Framework.Input;
using DrameLor.Framework.Input.Providers;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

public class InputTests : EngineTest
{
    /// <summary>
    /// Sets the control and nothing more, with no frame run; a value of 0 releases it.
    /// </summary>
    private static void Press(string path, float value = 1f) => InputHost.SetControl(path, value);

    /// <summary>
    /// The action map defaults to the profile name, so Profile("FirstPerson") uses the map of that
    /// name.
    /// </summary>
    private static InputProfileConfig Profile(string name, string map = null) =>
        new InputProfileConfig { ProfileName = name, ActionMapName = map ?? name };

    [Fact]
    public void InputRootServesProfilesFrameValuesQueriesAndRebinding()
    {
        FrameworkKit.StartGlobal(GameScenes.BuildFramework);
        IInputService input = FrameworkKit.Service<IInputService>();
        input.SetProfile("FirstPerson");
        Assert.Equal(InputBackend.NewInputSystem, input.Backend);
        foreach (string key in new[] { "<Keyboard>/w", "<Keyboard>/d", "<Keyboard>/space", "<Keyboard>/leftShift", "<Keyboard>/E" })
            Press(key);
        InputHost.SetControl("<Mouse>/delta", new Vector2(3f, -2f));
        EngineHost.RunFrame();
        // W and D together give a diagonal normalized to length 1: (1,1)/√2 ≈ 0.7071 on each axis.
        Assert.Equal(0.7071f, input.Move.x, 3);
        Assert.Equal(0.7071f, input.Move.y, 3);
        Assert.Equal(new Vector2(3f, -2f), input.Look);
        Assert.True(input.JumpPressed && input.SprintHeld && input.InteractPressed);
        // With no new mouse delta, Look falls back to zero, and Jump and Interact only report the
        // frame they went down, while Sprint stays held because shift is still down.
        EngineHost.RunFrame();
        Assert.Equal(Vector2.zero, input.Look);
        Assert.False(input.JumpPressed || input.InteractPressed);
        Assert.True(input.SprintHeld);
        Assert.Equal("W/A/S/D", input.GetBindingDisplayName("Move"));
        Assert.Equal("Left Shift", input.GetBindingDisplayName("Sprint"));

        // Under UIOnly the service is inactive, and Move reads zero even though W and D are still
        // held.
        input.SetProfile("UIOnly");
        Assert.False(input.IsActive);
        Assert.Equal("UIOnly", input.ProfileName);
        Assert.Equal(Vector2.zero, input.Move);

        input.SetProfile("Inspection");
        InputHost.SetControl("<Mouse>/position", new Vector2(100f, 50f));
        Press("<Mouse>/leftButton");
        EngineHost.RunFrame();
        // Inspection has no Move action; its actions are read by name through the generic queries.
        Assert.False(input.HasAction("Move"));
        Assert.Equal(new Vector2(100f, 50f), input.ReadValue<Vector2>("PointerPosition"));
        Assert.True(input.WasPressedThisFrame("Drag") && input.IsPressed("Drag"));
        Press("<Mouse>/leftButton", 0f);
        EngineHost.RunFrame();
        Assert.True(input.WasReleasedThisFrame("Drag"));

        input.SetProfile("FirstPerson");
        string completed = null;
        bool cancelled = false;
        // The completion callback gets the new binding's display name, and it fires on the key
        // press itself, before any frame runs.
        input.StartRebind("Interact", 0, name => completed = name);
        Assert.True(input.IsRebinding);
        Press("<Keyboard>/q");
        Assert.Equal("Q", completed);
        // Q is released and pressed again across frames so that it counts as a fresh press of the
        // rebound Interact.
        Press("<Keyboard>/q", 0f);
        EngineHost.RunFrame();
        Press("<Keyboard>/q");
        EngineHost.RunFrame();
        Assert.True(input.InteractPressed);
        // Escape cancels the rebind: the cancel callback runs, rebinding ends, and Jump keeps
        // Space.
        input.StartRebind("Jump", 0, null, () => cancelled = true);
        Press("<Keyboard>/escape");
        Assert.True(cancelled && !input.IsRebinding);
        Assert.Equal("Space", input.GetBindingDisplayName("Jump"));
        input.ResetBinding("Interact", 0);
        Assert.Equal("E", input.GetBindingDisplayName("Interact"));
    }

    [Fact]
    public void ProviderRejectsReservedDuplicateAndUnmappedProfiles()
    {
        InputActionAsset asset = GameScenes.LoadActions();
        // In turn: the reserved UIOnly name is refused even with a valid map, a repeated profile
        // name is refused, and a profile whose map is missing from the asset is refused.
        Assert.Throws<ArgumentException>(() => new NewInputProvider(asset, new[] { Profile("UIOnly", "FirstPerson") }));
        Assert.Throws<ArgumentException>(() => new NewInputProvider(asset, new[] { Profile("FirstPerson"), Profile("FirstPerson", "Inspection") }));
        Assert.Throws<ArgumentException>(() => new NewInputProvider(asset, new[] { Profile("Menu") }));
        var provider = new NewInputProvider(asset, new[] { Profile("FirstPerson") });
        // A profile that was not given to the constructor fails at switch time, with
        // InvalidOperationException rather than ArgumentException.
        Assert.Throws<InvalidOperationException>(() => provider.SetProfile("Inspection"));
    }

    [Fact]
    public void WrongActionTypeLeavesTheOldProfileInPlace()
    {
        // Both maps define Jump, but in Bad it is an axis value rather than a button.
        InputActionAsset asset = InputActionAsset.FromJson("""
            {"name":"T","maps":[
              {"name":"Good","actions":[{"name":"Jump","type":"Button"}],"bindings":[{"path":"<Keyboard>/space","action":"Jump"}]},
              {"name":"Bad","actions":[{"name":"Jump","type":"Value","expectedControlType":"Axis"}],"bindings":[]}]}
            """);
        var provider = new NewInputProvider(asset, new[] { Profile("Good"), Profile("Bad") });
        provider.SetProfile("Good");
        provider.Activate();
        // The failed switch must leave Good fully working, which the space press below proves.
        Assert.Throws<InvalidOperationException>(() => provider.SetProfile("Bad"));
        Press("<Keyboard>/space");
        EngineHost.RunFrame();
        Assert.True(provider.ReadFrame().Jump);
    }

    [Fact]
    public void CompositeHeaderIsNotRebindableAndDisposeCancelsAndEndsUse()
    {
        var provider = new NewInputProvider(GameScenes.LoadActions(), new[] { Profile("FirstPerson") });
        provider.SetProfile("FirstPerson");
        provider.Activate();
        // Index 0 of the Move composite is its header and cannot be rebound; index 1 is one of its
        // parts.
        Assert.Throws<InvalidOperationException>(() => provider.StartRebind("Move", 0, null, null));
        Press("<Keyboard>/w");
        EngineHost.RunFrame();
        Assert.Equal(Vector2.up, provider.ReadFrame().Move);

        bool cancelled = false;
        provider.StartRebind("Move", 1, null, () => cancelled = true);
        // Disposing with a rebind pending runs the cancel callback, and afterwards every call
        // throws ObjectDisposedException.
        provider.Dispose();
        Assert.True(cancelled);
        Assert.Throws<ObjectDisposedException>(() => provider.ReadFrame());
        Assert.Throws<ObjectDisposedException>(() => provider.SetProfile("FirstPerson"));
    }
}
