/*
 * Unity component holding one inspector-assigned panel object and no logic.
 */
using UnityEngine;



public class FinalPanel: MonoBehaviour
{
    [SerializeField] private GameObject _panel;
}
