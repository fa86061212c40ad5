/*
 * Event-chain node that hands its weighted list of random events to the event manager as the new
 * set, then continues to its single exit in the same call.
 */
using UnityEngine;
using System.Collections.Generic;

public class EventObjectSetRandomEvents : EventObject
{
    /// <summary>
    /// The constructor does not create this list, so it stays null until it is assigned or
    /// deserialized.
    /// </summary>
    public List<WeightedSettings> randomEventsSet;

    public EventObjectSetRandomEvents()
    {
        key = "SetRandomEvents";
        exitNamesArray = new string[] { "OnExit" };
        exitNodes = new EventObject[exitNamesArray.Length];
    }

    protected override void OnEnter()
    {
        base.OnEnter();
        Debug.Log("[SetRandomEvents]Start");
        EventManager.Instance.UpdateSet(randomEventsSet);
        OnExit();
    }

    public override void OnExit()
    {
        base.OnExit();
        exitNodes[0].OnPreEnter(eventChainKeyTag);
    }

    public override EventObject GetNewInstance()
    {
        return new EventObjectSetRandomEvents();
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
    }

    public override EventObject Clone()
    {
        EventObjectSetRandomEvents clone = base.Clone() as EventObjectSetRandomEvents;
        clone.randomEventsSet = new List<WeightedSettings>();
        // A null list clones to an empty list, not null, because the loop condition checks for
        // null before reading Count.
        for (int i = 0; randomEventsSet != null && i < randomEventsSet.Count; ++i)
        {
            clone.randomEventsSet.Add(randomEventsSet[i].Clone() as WeightedSettings);
        }
        return clone;
    }
}
