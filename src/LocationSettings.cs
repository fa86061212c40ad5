using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class LocationSettings : StreamedSettings
{
    //localization names
    public string nameKey;
    /// <exclude />
    public string descKey;

    /// <summary>
    /// Money for business.
    /// </summary>
    public int initialMoney;

    /// <summary>
    /// For device performance optimization.
    /// </summary>
    public int aiComplexity;

    [Newtonsoft.Json.JsonIgnore]
    public string mainQuest
    {
        get
        {
            return key + "_main_quest";
        }
    }

    /// <summary>
    /// Pixel art settings: default_location's when the key is empty or names no preset (one
    /// removed in the editor).
    /// </summary>
    [Newtonsoft.Json.JsonIgnore]
    public LocationBackgroundSettings background
    {
        get
        {
            return Database<LocationBackgroundSettings>.GetInstance().GetItem(backgroundKey) ?? Database<LocationBackgroundSettings>.GetInstance().GetItem("default_location");
        }
    }

    public string backgroundKey;

    /// <summary>
    /// Prefab names that contained in this location.
    /// </summary>
    public List<string> buildings;
    public List<float> buildingsPos;

    /// <exclude />
    public List<string> characters;
    /// <exclude />
    public List<string> rooms;
    /// <exclude />
    public List<string> items;
    /// <exclude />
    public List<string> junks;
    /// <exclude />
    public List<string> cops;
    /// <exclude />
    public List<string> trucks;

    /// <summary>
    /// For random quest generation
    /// </summary>
    public List<LocationAISettings> locationAISettings;
    [Newtonsoft.Json.JsonIgnore]
    public bool randEventsEnabled = true;

    public override Settings Clone()
    {
        LocationSettings val = MemberwiseClone() as LocationSettings;
        val.buildings = HelperClass.Clone(buildings);
        val.buildingsPos = HelperClass.Clone(buildingsPos);
        val.characters = HelperClass.Clone(characters);
        val.rooms = HelperClass.Clone(rooms);
        val.items = HelperClass.Clone(items);
        val.junks = HelperClass.Clone(junks);
        val.cops = HelperClass.Clone(cops);
        val.trucks = HelperClass.Clone(trucks);
        val.locationAISettings = HelperClass.CloneSettings(locationAISettings);
        return val;
    }
}
