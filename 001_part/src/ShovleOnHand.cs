/*
 * Shows or hides the coal on the held shovel and tracks whether it is empty, which starts as true.
 */
using UnityEngine;

public class ShovleOnHand : MonoBehaviour
{
    [SerializeField]
    private GameObject _coal;

    public void AddCoal()
    {
        _coal.gameObject.SetActive(true);
        IsEmpty = false;
    }
    public void RemoveCoal()
    {
        _coal.gameObject.SetActive(false);
        IsEmpty = true;
    }
    public bool IsEmpty { get; set; } = true;
}
