/*
 * Player HUD that passes interaction hints and messages to an InteractionInfoPanel and shows a
 * taken-item icon. Initialize supplies the event bus. SubscribeToEvents then routes interactor
 * detected and lost events into the hint panel. UnsubscribeFromEvents drops those handlers through
 * the shared subscription bag.
 */
using System;
using DrameLor.Framework.Core.Events;
using UnityEngine;


public class PlayerInterface : MonoBehaviour, IDisposable
{
    [SerializeField] private GameObject _panel;

    [SerializeField] private InteractionInfoPanel _interactionInfo;

    [SerializeField] private GameObject _itemIcon;
    
    
    private PlayerRoot _root;
    private IEventBus _eventBus;

    /// <summary>
    /// Collects every bus subscription, so UnsubscribeFromEvents can remove them all with one Clear
    /// call.
    /// </summary>
    private readonly SubscriptionBag _subscriptionBag = new SubscriptionBag();

    public void Initialize(PlayerRoot root, IEventBus eventBus)
    {
        _root = root;
        _eventBus = eventBus;
        _itemIcon.gameObject.SetActive(false);
        ToggleInteractionInfo(false, "");
    }

    public void ToggleVisibility(bool value)
    {
        _panel.gameObject.SetActive(value);
        // Any visibility change also hides the hint, so a stale prompt is not shown when the panel
        // returns.
        ToggleInteractionInfo(false, "");
    }

    public void OnItemTaked() {
        _itemIcon.gameObject.SetActive(true);
    }
    // === Panels ===
    public void ToggleInteractionInfo(bool value, string info = "")
    {
        _interactionInfo.ToggleVisibility(value, info);
    }
    public void ShowInteractionMessage(string msg) {
        _interactionInfo.ShowMessage(msg);
    }


    /// Subscribes to relevant events on the event bus.
    public void SubscribeToEvents()
    {
        // Uses the bus given to Initialize, so Initialize must be called before this.
        _subscriptionBag.Subscribe<InteractiorDetectedEvent>(_eventBus, OnInteractorDetected);
        _subscriptionBag.Subscribe<InteractorLostEvent>(_eventBus, OnInteractorLost);
    }

    /// Unsubscribes from all events on the event bus.
    public void UnsubscribeFromEvents()
    {
        _subscriptionBag.Clear();
    }

    private void OnInteractorDetected(InteractiorDetectedEvent eventData)
    {
        ToggleInteractionInfo(true,eventData.InteractorText);
    }

    private void OnInteractorLost(InteractorLostEvent eventData)
    {
        ToggleInteractionInfo(false);
    }

    public void Dispose()
    {
        
    }
}
