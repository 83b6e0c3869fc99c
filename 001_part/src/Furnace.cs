/*
 * Counts shovel loads of coal fed to the furnace and drives the room's progress from that count.
 * Interact needs a loaded shovel in hand. Each load plays particles and a note sound, and the
 * first four loads also play a voice line. The eighth load switches on the lights, takes back the
 * shovel and lamp, reveals the letter and deactivates coal and furnace. The coal pile calls
 * UpdateNote after filling the shovel to show the text for the current count.
 */
using UnityEngine;
using UnityEngine.UI;

public class Furnace : Interactable
{
    [Header("VFX")]
    [SerializeField]
    private ParticleSystem _particles;
    [Header("Notes")]
    [SerializeField]
    private Text _noteText;
    [Header("other")]
    [SerializeField]
    private Letter _letter;
    [SerializeField]
    private Shovle _shovle;
    [SerializeField]
    private Lamp _lamp;
    [SerializeField]
    private Coal _coal;
    [SerializeField]
    private GameObject _light;
    [SerializeField]
    private GameObject _letterLight;

    private RoomRoot _root;

    private Player _player;

    private int _shovleCount;

    public override void Initialize(RoomRoot root)
    {
        _root = root;
        _shovleCount = 0;
        // The letter stays hidden until the furnace is fully fed.
        _letter.gameObject.SetActive(false);
    }

    public override void Interact(Player player)
    {
        _player = player;
        if (player.IsShovleOnHand && !player.Shovle.IsEmpty)
        {
            OnCoalPutOn();
            player.RemoveCoal();
        }
        else player.ShowInteractionMessage("Горячо. Нужна лопата.");
    }

    private void OnCoalPutOn()
    {
        _shovleCount++;
        _particles.Play();
        // Note sounds are indexed from zero, so the first load plays note 0.
        _root.PlayNoteSoundByIndex(_shovleCount - 1);
        PlayCommentByIndex();
        CheckSwitchOn();
    }
    public void UpdateNote()
    {
        // Counts 1 to 7 set a text; 0 and 8 or more leave the note unchanged.
        switch (_shovleCount)
        {
            case 1:
                _noteText.text = "НАСЫПАТЬ УГЛЯ В ПЕЧЬ";
                break;
            case 2:
                _noteText.text = "ДАТЬ ТАБЛЕТКУ ПЕРЕД СНОМ";
                break;
            case 3:
                _noteText.text = "ДАТЬ ДВЕ ТАБЛЕТКИ ПЕРЕД СНОМ";
                break;
            case 4:
                _noteText.text = "...";
                break;
            case 5:
                _noteText.text = "ПОСАДИТЬ ЦВЕТОК У ОГРАДКИ";
                break;
            case 6:
                _noteText.text = "ПОЧИСТИТЬ ТРОПУ К МОГИЛКЕ";
                break;
            case 7:
                _noteText.text = "ЗАЖЕЧЬ МАЯК";
                break;
        }
    }

    private void PlayCommentByIndex()
    {
        switch (_shovleCount)
        {
            case 1:
                _player.PlayVoiceByIndex(13);
                break;
            case 2:
                _player.PlayVoiceByIndex(14);
                break;
            case 3:
                _player.PlayVoiceByIndex(15);
                break;
            case 4:
                _player.PlayVoiceByIndex(16);
                break;
        }
    }

    private void CheckSwitchOn()
    {
        // True only on the eighth load, since the count must exceed 7.
        if (_shovleCount > 7)
        {
            RemoveShovle();
            RemoveLamp();
            ActivateLetter();
            DeactivateCoal();
            _root.PlayAllWarkMusic();
            _root.PlaySwitchOnLampSound();
            _light.gameObject.SetActive(true);
            _letterLight.gameObject.SetActive(true);
            IsActive = false;

        }
    }

    private void RemoveShovle()
    {
        // The shovel leaves the player's hands and the world shovel object reappears with IsActive
        // cleared.
        _player.ToggleShovleVisibility(false);
        _shovle.gameObject.SetActive(true);
        _shovle.IsActive = false;
    }
    private void RemoveLamp()
    {
        _player.ToggleLampLight(false);
        _lamp.gameObject.SetActive(true);
        _lamp.IsActive = false;
    }
    private void ActivateLetter()
    {
        _letter.gameObject.SetActive(true);
        _letter.IsActive = true;
    }
    private void DeactivateCoal()
    {
        _coal.IsActive = false;
    }
    public override void Dispose()
    {

    }
}
