/*
 * Saved item counts by key. The constructor starts every item in the current location's settings
 * at zero.
 */
using System.Collections.Generic;
using UnityEngine;
using Torretix.UI;

public class CharacterItemManagerPersistantData : Settings
{
    public Dictionary<string, int> items;

    public CharacterItemManagerPersistantData()
    {
        items = new Dictionary<string, int>();
        foreach(string itm in Location.Instance.currentLocationSettings.items)
        {
            items.Add(itm, 0);
        }
    }
}
