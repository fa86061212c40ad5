using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Picks which event chain an EventObjectEventChain starts.
/// </summary>
public class EventObjectEventChainDetailPanel : EventObjectDetailPanel
{
    [SerializeField]
    private Dropdown eventChainIdDropdown;

    /// <summary>
    /// Since Event chains while editing can be assigned new ids, we can not store event chains by their ids in objects.
    /// Thus, we generate new ids after editing and store them here to keep correspondence.
    /// </summary>
    private List<string> eventChainIds;
    private EventObjectEventChain currentEventObject;
    public override Type GetAssociatedType()
    {
        return typeof(EventObjectEventChain);
    }

    public override void Setup(EventObject eventObject)
    {
        isSetting = true;
        base.Setup(eventObject);
        currentEventObject = eventObject as EventObjectEventChain;

        eventChainIdDropdown.ClearOptions();
        // Only chains that are not location-bound are offered.
        eventChainIds = new List<string>(Database<EventChain>.GetInstance()
            .GetAllKeys(e => !e.is_location_bound));
        eventChainIdDropdown.AddOptions(eventChainIds);
        // An empty or unknown key leaves the dropdown value as it is, not cleared.
        if (!string.IsNullOrEmpty(currentEventObject.eventChainKey) &&
            eventChainIds.Contains(currentEventObject.eventChainKey))
        {
            eventChainIdDropdown.value = eventChainIds.IndexOf(currentEventObject.eventChainKey);
        }
        isSetting = false;
    }

    public override void OnApply()
    {
        if (isSetting)
        {
            return;
        }
        base.OnApply();
        // The key is written only when the selection differs, and that change is logged.
        if (currentEventObject.eventChainKey != eventChainIds[eventChainIdDropdown.value])
        {
            currentEventObject.eventChainKey = eventChainIds[eventChainIdDropdown.value];
            Debug.Log($"Changed eventchain to {currentEventObject.eventChainKey}");
        }
    }
}
