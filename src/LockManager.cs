/*
 * Holds named lock flags as counters in a dictionary, where a value above 0 means the lock is set.
 * The counters come either from a saved dictionary or from the global locks database plus the
 * current location's rooms, characters and trucks. Changes are broadcast through the static
 * LockChanged event, but only when a lock's boolean state flips. Constructing a LockManager sets
 * the static Instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A database entry pairing a lock key, taken from the Settings base, with its default state.
/// </summary>
[Serializable]
public class Lock : Settings
{
    public bool val;
}

public class LockManager
{
    public static LockManager Instance;

    /// <summary>
    /// Only handlers subscribed before construction receive the initial states broadcast by the
    /// constructor.
    /// </summary>
    public static event Action<string, bool> LockChanged; //lock name, new state

    private Dictionary<string, int> locks;

    public LockManager(Dictionary<string, int> data = null)
    {
        Instance = this;

        if (data != null)
        {
            Debug.Log("[LockManger]Loading from save");
            
            // The saved dictionary is used directly, and GetPersistantData hands back this same
            // object.
            locks = data;
            foreach (var pair in locks)
            {
                if (LockChanged != null)
                {
                    LockChanged(pair.Key, pair.Value > 0);
                }
            }
        }
        else
        {
            Debug.Log("[LockManger]Init from default");
            //Initialize locks from global settings
            locks = new Dictionary<string, int>();
            // All keys from the database, rooms, characters and trucks must be distinct, because
            // Dictionary.Add throws on a repeated key.
            foreach (var l in StreamingAssetManager.Instance.GetSettings<GlobalSettings>().locksDatabase)
            {
                locks.Add(l.key, l.val ? 1 : 0);
                if (LockChanged != null)
                {
                    LockChanged(l.key, l.val);
                }
            }

            // Location rooms, characters and trucks start at 1, and no LockChanged is raised for
            // them.
            if (Location.Instance.currentLocationSettings.rooms != null)
            {
                foreach (var room in Location.Instance.currentLocationSettings.rooms)
                {
                    locks.Add(room, 1);
                }
            }
            if (Location.Instance.currentLocationSettings.characters != null)
            {
                foreach (var character in Location.Instance.currentLocationSettings.characters)
                {
                    locks.Add(character, 1);
                }
            }
            if (Location.Instance.currentLocationSettings.trucks != null)
            {
                foreach (var truck in Location.Instance.currentLocationSettings.trucks)
                {
                    locks.Add(truck, 1);
                }
            }
        }
    }

    public Dictionary<string, int> GetPersistantData()
    {
        return locks;
    }

    //semaphore - if last state is true and we trying to set it as true - just increment counter lock[key]
    public void ChangeLockState(string key, bool state, bool semaphore = false) 
    {
        // Unknown keys start at 0. In semaphore mode a count of 2 released once becomes 1, stays
        // set and raises no event; a second release makes it 0 and raises the event. Non-semaphore
        // mode overwrites the count with 1 or 0.
        Debug.Log("[Lock::LockManager] change lock state: " + key + " - " + state);
      
        if (!locks.ContainsKey(key))
        {
            locks.Add(key, 0);
        }

        bool currentState = locks[key] > 0;

        if (semaphore)
        {
            locks[key] += state ? 1 : -1;
            // Clamps at 0, so extra releases cannot drive the count negative.
            locks[key] = Mathf.Max(locks[key], 0);
        }
        else
        {
            locks[key] = state ? 1 : 0;
        }

        bool newState = locks[key] > 0;

        // When the state flips, the passed state always equals the new state.
        if (currentState != newState)
        {
            if (LockChanged != null)
                LockChanged(key, state);
        }
    }

    /// <summary>
    /// Uses non-semaphore mode, so any stacked count is replaced by 1 or 0.
    /// </summary>
    public void ResetLockState(string key)
    {
        ChangeLockState(key, GetDefaultLockState(key));
    }

    /// <summary>
    /// Linear search of the database. An unknown key logs an error and reads as false.
    /// </summary>
    public bool GetDefaultLockState(string key)
    {
        var gs = StreamingAssetManager.Instance.GetSettings<GlobalSettings>();
        foreach (Lock l in gs.locksDatabase)
        {
            if (l.key == key)
            {
                return l.val;
            }
        }

        Debug.LogError("[Lock::LockManager] no such lock key: " + key);
        return false;
    }

    /// <summary>
    /// Keys not yet in the dictionary fall back to their default without being added.
    /// </summary>
    public bool GetLockState(string key)
    {
        return locks.ContainsKey(key) ? locks[key] > 0 : GetDefaultLockState(key);
    }
}
