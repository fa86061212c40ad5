/*
 * Tracks active event nodes and random event weights, and its constructor sets the static Instance
 * that nodes register with. On load it re-enters each saved node under its stored chain tag, which
 * registers it again in a fresh list; on a new game it starts a clone of the location's main quest
 * chain. A repeating daily schedule adds each event's base weight to its current weight, and
 * LaunchRandomEvent picks a weighted key, sets its weight to zero and starts a clone of that
 * chain.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

public class EventManager
{
    public EventManagerPersistentData data;
    public static EventManager Instance;
    public EventObject currentRandomEvent;
    public EventManager(EventManagerPersistentData saveData = null)
    {
        Instance = this;
        data = saveData ?? new EventManagerPersistentData();

        if (saveData != null)
        {
            List<EventObject> savedNodes = data.activeEventObjects;
            // The list is replaced before re-entering because OnPreEnter calls RegisterObject,
            // which adds to this new list while the loop reads the saved one.
            data.activeEventObjects = new List<EventObject>();
            foreach(var node in savedNodes)
            {
                node.OnPreEnter(node.eventChainKeyTag);
            }
        }
        else if (!string.IsNullOrEmpty(Location.Instance.currentLocationSettings.mainQuest))
        {
            Database<EventChain>
                .GetInstance()
                .GetItem(Location.Instance.currentLocationSettings.mainQuest).Clone().OnPreEnter(Location.Instance.currentLocationSettings.mainQuest);
        }

        TimeManager.ScheduleEvent(new ScheduledEvent(TimeSpan.FromDays(1d), WeightUpdate, true));
    }

    public void RegisterObject(EventObject obj)
    {
        if (!(obj is EventChain))
        {
            Debug.Log("[EventManager] Registering " + obj);
            data.activeEventObjects.Add(obj);
        }
    }

    public void DeregisterObject(EventObject obj)
    {
        Debug.Log("[EventManager] Deregistering " + obj);
        data.activeEventObjects.Remove(obj);
    }

    public void KillNode(string key)
    {
        int i = 0;
        // The index only advances when nothing matches, because OnDestroy deregisters the node and
        // the next node moves into index i; nodes match by description or chain tag.
        while (i < data.activeEventObjects.Count)
        {
            if (data.activeEventObjects[i].description == key || data.activeEventObjects[i].eventChainKeyTag == key)
            {
                Debug.Log("[EventManager]Killing node" + key);
                data.activeEventObjects[i].OnDestroy();
            }
            else
            {
                i++;
            }
        }
    }

    public void LaunchRandomEvent()
    {
        var str = HelperClass.WeightedRandom(data.randomEvents);

        if (str != null)
        {
            Debug.Log($"[RandomEvent] key: {str}");
            currentRandomEvent = Database<EventChain>.GetInstance().GetItem(str).Clone();

            // Only the first entry with this key is set to zero, and WeightUpdate grows it back
            // afterwards.
            for (int i = 0; i < data.randomEvents.Count; i++)
            {
                if (data.randomEvents[i].key == str)
                {
                    data.randomEvents[i].weight = 0;
                    break;
                }
            }
            Debug.Log($"[RandomEvent] start: " + currentRandomEvent.key);
            currentRandomEvent.OnPreEnter(currentRandomEvent.key);
        }
    }

    public void UpdateSet(List<WeightedSettings> newSet)
    {
        data.UpdateRandomEventSet(newSet);
    }

    public void WeightUpdate()
    {
        foreach(var setting in data.randomEvents)
        {
            // With a base of 0.5, a launched event's weight goes from 0 to 1.0 after two days; a
            // key missing from randomEventsSet throws.
            setting.weight += data.randomEventsSet[setting.key];
        }
    }

    public EventManagerPersistentData GetPersistentData()
    {
        return data;
    }
}
