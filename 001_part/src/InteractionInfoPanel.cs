/*
 * Shows or hides an interaction hint with its text, and flashes messages that clear themselves
 * after _showTime seconds.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;


public class InteractionInfoPanel : MonoBehaviour
{
    [SerializeField] private GameObject _panel;
    [SerializeField] private Text _infoText;
    
    [SerializeField] private float _showTime = 3f;
    [Header("Message Settings")]
    [SerializeField] private Text _msgText;
    
    private Coroutine _showMsgRountine;

    public void ToggleVisibility(bool value, string info = "")
    {
        _panel.gameObject.SetActive(value);
        _infoText.text = info ?? "";
    }

    public void ShowMessage(string msg)
    {
        // Stopping the previous routine keeps its pending clear from blanking the new message
        // early.
        if (_showMsgRountine != null)
        {
            _msgText.text = "";
            StopCoroutine(_showMsgRountine);
        }

        _showMsgRountine = StartCoroutine(ShowMsgRoutnie(msg));
    }

    private IEnumerator ShowMsgRoutnie(string msg)
    {
      
        _msgText.text = msg;
        
        // Realtime wait ignores Time.timeScale, so messages still clear while the game is paused.
        yield return new WaitForSecondsRealtime(_showTime);
        
        _msgText.text = "";
    }
}
