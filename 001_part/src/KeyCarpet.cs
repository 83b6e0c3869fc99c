/*
 * A covering that hides a key. Both start inactive; opening it swaps the closed visual for the
 * open one, reveals and activates the key, and deactivates the carpet itself.
 */
using UnityEngine;

public class KeyCarpet : Interactable
{
    [Header("Visual")]
    [SerializeField] private GameObject _normalVisual;
    [SerializeField] private GameObject _opendVisual;
    [Header("Key")]
    [SerializeField] private Key _key;
    private RoomRoot _root;

    public override void Initialize(RoomRoot root)
    {
        _root = root;
        _key.Initialize(root);
        _key.IsActive = false;
        // Starts inactive; Table sets IsActive once every painting is shown on the table.
        IsActive = false;

        _normalVisual.gameObject.SetActive(true);
        _opendVisual.gameObject.SetActive(false);
    }

    public override void Interact(Player player)
    {
        OpenCarpet();
    }

    private void OpenCarpet()
    {
        _root.PlayCarpetSound();
        _normalVisual.gameObject.SetActive(false);
        _opendVisual.gameObject.SetActive(true);

        _key.gameObject.SetActive(true);
        _key.IsActive = true;
        IsActive = false;
    }

    public override void Dispose()
    {

    }
}
