/*
 * Keeps a per-name item count in a persistent data object and records every change with the
 * statistics tracker. Only names the CharacterItem database knows are added or removed. The most
 * recently constructed manager becomes the static Instance.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterItemManager
{
    public static CharacterItemManager Instance;
    private CharacterItemManagerPersistantData persistantData;

    public CharacterItemManager(CharacterItemManagerPersistantData data = null)
    {
        // Every new manager overwrites this static reference, so Instance always points to the
        // last one built.
        Instance = this;

        // With null input a new empty store is used; otherwise the given object is kept as is and
        // returned by GetPersistantData.
        persistantData = (data != null) ? data : new CharacterItemManagerPersistantData();
    }

    // dict itemName, quantity
    public Dictionary<string, int> items { get { return persistantData.items; } }

    public void AddItem(string itemName, int q = 1)
    {
        if (Database<CharacterItem>.GetInstance().HasItem(itemName))
        {
            // An unseen name gets a zero entry first so the += below has a key to update.
            if (!persistantData.items.ContainsKey(itemName))
                persistantData.items.Add(itemName, 0);

            StatisticsTracker.TrackEvent("item_available_" + itemName + "_count", 1, EventTrackingStrategy.Add);
            persistantData.items[itemName] += q;
        }
    }

    public void RemoveItem(string itemName, int q = 1)
    {
        if (Database<CharacterItem>.GetInstance().HasItem(itemName) && persistantData.items.ContainsKey(itemName))
        {
            StatisticsTracker.TrackEvent("item_available_" + itemName + "_count", -1, EventTrackingStrategy.Add);
            // Removal is clamped to what is held, so a count never goes below zero. For example,
            // holding 2 with q = 5 subtracts 2 and leaves 0, and the key stays in the dictionary.
            persistantData.items[itemName] -= Mathf.Min(persistantData.items[itemName], q);
        }
    }

    public CharacterItemManagerPersistantData GetPersistantData()
    {
        return persistantData;
    }
}
