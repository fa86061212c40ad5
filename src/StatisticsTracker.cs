/*
 * Records named game statistics as TrackedEvent values in a static StatisticsTrackerData. Each
 * value tracked under a name is also forwarded to the objective trackers registered for that name.
 * Constructing a StatisticsTracker replaces the static data with saved or fresh data, so it must
 * run before any static method. The objective lists are marked JsonIgnore, so only the totals
 * travel with JSON data and objective registrations are not stored with them.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

[Serializable]
public class TrackedEvent
{
    public EventTrackingStrategy trackingStrategy;
    public string name;
    public int val;

    /// <summary>
    /// Raised after every Track call, whether or not the value changed.
    /// </summary>
    public event Action<TrackedEvent> OnTrack;

    public TrackedEvent(string name, int startval, EventTrackingStrategy strategy = EventTrackingStrategy.Add)
    {
        this.name = name;
        this.val = startval;
        this.trackingStrategy = strategy;
    }

    /// <summary>
    /// From a value of 5, tracking 3 gives 8 under Add, stays 5 under Max and becomes 3 under
    /// Update. An unknown strategy throws.
    /// </summary>
    public void Track(int val)
    {
        switch (trackingStrategy)
        {
            case EventTrackingStrategy.Add:
                this.val += val;
                break;
            case EventTrackingStrategy.Max:
                this.val = Mathf.Max(this.val, val);
                break;
            case EventTrackingStrategy.Update:
                this.val = val;
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        if (OnTrack != null)
        {
            OnTrack(this);
        }
    }
}

public class StatisticsTrackerData
{
    public Dictionary<string, TrackedEvent> registeredEvents;

    [JsonIgnore]
    public Dictionary<string, List<EventObjectTrack>> registeredEventObjectTracks;

    public StatisticsTrackerData()
    {
        registeredEvents = new Dictionary<string, TrackedEvent>();
        registeredEventObjectTracks = new Dictionary<string, List<EventObjectTrack>>();
    }
}

public class StatisticsTracker
{
    private static StatisticsTrackerData trackData;

    public StatisticsTracker(StatisticsTrackerData data = null)
    {
        trackData = data ?? new StatisticsTrackerData();
    }

    /// <summary>
    /// The first call for a name stores val as the start value with the given strategy. Later calls
    /// apply the stored event's own strategy and ignore the strategy argument.
    /// </summary>
    public static void TrackEvent(string eventName, int val, EventTrackingStrategy strategy = EventTrackingStrategy.Add)
    {
        Debug.Log("[Track::StatisticsTracker] tracked: " + eventName + " = " + val);
        if (!trackData.registeredEvents.ContainsKey(eventName))
        {
            trackData.registeredEvents.Add(eventName, new TrackedEvent(eventName, val, strategy));
        }
        else
        {
            trackData.registeredEvents[eventName].Track(val);
        }

        TrackObjectivesProgress(eventName, val, strategy);
    }

    /// <summary>
    /// Each objective's own TrackedEvent applies its own strategy to the raw value.
    /// </summary>
    private static void TrackObjectivesProgress(string eventName, int val, EventTrackingStrategy strategy)
    {
        if (trackData.registeredEventObjectTracks.ContainsKey(eventName))
        {
            Debug.Log("[Track::StatisticsTracker] tracked objective: " + eventName + " = " + val);
            for (var i = 0; i < trackData.registeredEventObjectTracks[eventName].Count; i++)
            {
                trackData.registeredEventObjectTracks[eventName][i].trackedEvent.Track(val);
            }
        }
    }

    /// <summary>
    /// With usePrevTrack, the stored total is replayed once: a total of 7 becomes Track(7) on the
    /// objective. Registering the same object twice adds it twice, so each value is then applied
    /// twice.
    /// </summary>
    public static void RegisterTaskTracking(EventObjectTrack eventObjectTrack, bool usePrevTrack)
    {
        Debug.Log("[Track::StatisticsTracker] registering task tracking: " + eventObjectTrack.trackedEventName);
        if (!trackData.registeredEventObjectTracks.ContainsKey(eventObjectTrack.trackedEventName))
        {
            trackData.registeredEventObjectTracks[eventObjectTrack.trackedEventName] = new List<EventObjectTrack>();
        }

        trackData.registeredEventObjectTracks[eventObjectTrack.trackedEventName].Add(eventObjectTrack);
        Debug.Log("[Track::StatisticsTracker] adding task tracking: " + eventObjectTrack.trackedEventName);

        if (usePrevTrack && trackData.registeredEvents.ContainsKey(eventObjectTrack.trackedEventName))
        {
            eventObjectTrack.trackedEvent.Track(trackData.registeredEvents[eventObjectTrack.trackedEventName].val);
        }
    }

    /// <summary>
    /// Removes one occurrence. An emptied list stays in the dictionary.
    /// </summary>
    public static void DeregisterTaskTracking(EventObjectTrack eventObjectTrack)
    {
        if (trackData.registeredEventObjectTracks.ContainsKey(eventObjectTrack.trackedEventName))
        {
            Debug.Log("[Track::StatisticsTracker] removing task tracking: " + eventObjectTrack.trackedEventName);
            trackData.registeredEventObjectTracks[eventObjectTrack.trackedEventName].Remove(eventObjectTrack);
        }
        else
        {
            Debug.LogWarning("[Track::StatisticsTracker] no such task: " + eventObjectTrack.trackedEventName);
        }
    }

    /// <summary>
    /// Returns 0 for an unknown event. Otherwise it is the value produced by the event's strategy,
    /// which need not be a count.
    /// </summary>
    public static int GetEventOccurancies(string eventName)
    {
        return trackData.registeredEvents.ContainsKey(eventName) ? trackData.registeredEvents[eventName].val : 0;
    }

    public static StatisticsTrackerData GetPersistantData()
    {
        return trackData;
    }
}
