/*
 * A lamp used in two steps. The first interaction lights it and changes the prompt. The second
 * hides the lamp, turns on the player's hand lamp light and, if a shovel is linked, shows that
 * shovel.
 */
using UnityEngine;

public class Lamp : Interactable
{
    [SerializeField] private GameObject _light;
    [SerializeField] private bool _isSwitchOn;
    [Header("optional")]
    [SerializeField] private Shovle _shovle;

    private RoomRoot _root;

    public bool IsSwitchOn => _isSwitchOn;

    public override void Initialize(RoomRoot root)
    {
        // Overrides the serialized switch state, so every lamp starts unlit whatever _isSwitchOn
        // was set to in the inspector.
        ToggleLight(false);
        _root = root;
        _interactionText = "Зажечь лампу";
    }

    public override void Interact(Player player)
    {
        if (_isSwitchOn)
        {
            player.ToggleLampLight(true);
            gameObject.SetActive(false);
            _root.PlayTakeLampSound();
            if (_shovle != null)
            {
                _shovle.gameObject.SetActive(true);
                return;
            }
        }
        else
        {
            ToggleLight(true);
            _root.PlaySwitchOnLampSound();
            _interactionText = "Взять лампу";
        }
    }

    private void ToggleLight(bool value)
    {
        _light.gameObject.SetActive(value);
        _isSwitchOn = value;
    }

    public override void Dispose()
    {

    }
}
