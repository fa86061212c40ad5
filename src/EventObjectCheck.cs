/*
 * Event-chain node that branches on a condition, leaving by exit 0 (OnYes) when it holds and by
 * exit 1 (OnNo) otherwise. On entry it saves the location. It then either checks for AI buildings
 * when the tracked event name is has_ai, or compares the tracked statistic with trackedEventVal
 * according to tts. OnYes and OnNo store the chosen exit in exitNode and then call OnExit, which
 * forwards to it.
 */
using Newtonsoft.Json;
using UnityEngine;

public class EventObjectCheck : EventObject
{
    public string taskName;
    public string trackedEventName;
    public int trackedEventVal;
    public TaskTrackingStrategy tts;

    /// <summary>
    /// Set by OnYes or OnNo; OnExit reads it, so it has to be set before OnExit runs.
    /// </summary>
    private EventObject exitNode;

    public EventObjectCheck()
    {
        key = "Check";
        exitNamesArray = new string[] { "OnYes", "OnNo" };
        exitNodes = new EventObject[exitNamesArray.Length];
    }

    public override EventObject Clone()
    {
        EventObjectCheck clone = base.Clone() as EventObjectCheck;
        clone.taskName = taskName;
        clone.trackedEventName = trackedEventName;
        clone.trackedEventVal = trackedEventVal;
        clone.tts = tts;
        return clone;
    }

    protected override void OnEnter()
    {
        Debug.Log("[Track::EventObjectCheck] OnEnter: " + tts);
        base.OnEnter();


        // The save runs on every entry, before any branch is chosen.
        Location.Instance.Save(true);

        if (trackedEventName == "has_ai")
        {
            if (Location.Instance != null && Location.Instance.locationAIManager.AIBuildingsCount() > 0)
                OnYes();
            else
                OnNo();
            return;
        }
        // More and Less are strict; Equal (the same value as MoreOrEqual) passes on any value at
        // or above the threshold, so 5 passes for a threshold of 3.
        var currVal = StatisticsTracker.GetEventOccurancies(trackedEventName);
        Debug.Log("[Track::EventObjectCheck] currVal " + currVal);
        // With threshold 3, More passes on 4, Less passes on 2, and exactly 3 passes only under
        // Equal; any strategy not listed here goes to OnNo.
        if (tts == TaskTrackingStrategy.More && currVal > trackedEventVal)        
            OnYes();        
        else if (tts == TaskTrackingStrategy.Less && currVal < trackedEventVal)
            OnYes();     
        else if (tts == TaskTrackingStrategy.Equal && currVal >= trackedEventVal)
            OnYes();     
        else    
            OnNo();    
    }

    public void OnYes()
    {
        Debug.Log("[Track::EventObjectCheck] +: "+ trackedEventName);
        exitNode = exitNodes[0];
        OnExit();
    }

    public void OnNo()
    {
        Debug.Log("[Track::EventObjectCheck] -: " + trackedEventName);
        exitNode = exitNodes[1];
        OnExit();
    }

    public override void OnExit()
    {
        Debug.Log("[Track::EventObjectCheck] OnExit");
        base.OnExit();
        exitNode.OnPreEnter(eventChainKeyTag);
    }

    public override EventObject GetNewInstance()
    {
        return new EventObjectCheck();
    }
}
