/*
 * Lets a separate component move one digit of a CodeLock up or down by one when Press is called.
 * Press does nothing once the lock is open.
 */
using UnityEngine;

public class CodeLockButton : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private CodeLock _codeLock;

    [SerializeField] private bool _increase = true;
    [Header("Button Settings")]
    [SerializeField, Range(0,4)] private int _digitIndex;

    public void Press()
    {
        if (_codeLock == null || _codeLock.IsUnlocked)
        {
            return;
        }

        int value = _increase ? 1 : -1;
        _codeLock.ChangeDigit(_digitIndex, value);
    }
}
