/*
 * Editor version of a location layout that keeps the location settings' building key and position
 * lists in step with the buildings and their views. Placing a building appends its id and x
 * position, and InitBuilding then gives it a unique key in that list; removing one drops its key
 * and view and raises OnBuildingRemoved. SaveLocationData renames the location, saves its main
 * event chain, orders buildings by x, saves each under a location-specific key and then saves a
 * copy of the settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Location layout WorldEditor version.
/// </summary>
public class WorldEditorLocationLayout : LocationLayout
{
    #region names
    const string defaultBuildingId = "defaultBuilding";
    #endregion
    #region events
    /// <summary>
    /// Event when building is placed.
    /// </summary>
    public event Action<Building> OnBuildingPlaced;
    /// <summary>
    /// Event when building is removed.
    /// </summary>
    public event Action<Building> OnBuildingRemoved;
    #endregion
    /// <summary>
    /// Init this layout with settings and parent game object.
    /// </summary>
    public WorldEditorLocationLayout(LocationSettings settings, GameObject parentGameObject)
        : base(settings, parentGameObject, null)
    {
        PlaceBorders();
    }
    protected override Building InitBuilding(int id, Vector3 pos, BuildingSettings buildingSettingsDraft)
    {
        // Works on a clone of the draft; the settings list still holds the draft's original key at
        // this point.
        var bs = buildingSettingsDraft.Clone() as BuildingSettings;
        Debug.Log("Init building " + bs.key);
        // Finds the settings entry holding the original key, which is overwritten with the new key
        // below.
        int bId = locationSettings.buildings.IndexOf(bs.key);
        // Prefixes _location_ only when the key doesn't already contain the location key, then
        // appends a GUID; for example key shop in location city gives _city_shop_ followed by a
        // GUID.
        bs.key = (bs.key.Contains(locationSettings.key) ? string.Empty : "_" + locationSettings.key + "_") + bs.key + "_" + Guid.NewGuid().ToString();
        locationSettings.buildings[bId] = bs.key;
        var b = new Building();
        b.Init(bs);
        buildings.Add(b);
        // The view is placed at pos under the layout's parent and indexed by building in
        // buildingViews.
        var v = UnityEngine.Object.Instantiate(Database<NamedGameObject>.GetInstance().GetItem("WorldEditorBuildingView").gameObject);
        v.transform.parent = parent.transform;
        v.transform.localPosition = pos;
        var view = v.GetComponent<WorldEditorBuildingView>();
        view.Setup(b);
        buildingViews.Add(b, v);
        return b;
    }
    /// <summary>
    /// Destroy and place borders.
    /// </summary>
    public void PlaceBorders()
    {
        foreach (var o in GameObject.FindGameObjectsWithTag("Border"))
        {
            UnityEngine.Object.DestroyImmediate(o);
        }
        var e1 = UnityEngine.Object.Instantiate(Database<NamedGameObject>.GetInstance().GetItem("WorldEditorEdge").gameObject);
        e1.transform.SetParent(parent.transform, false);
        // Pivot x of 1 puts the left edge's rect to the left of 0, and pivot x of 0 below puts the
        // right edge past maxLocationWidth, so both frame the span from 0 to that width.
        e1.GetComponentInChildren<RectTransform>().pivot = new Vector2(1f, 0.5f);
        e1.transform.localPosition = Vector3.zero;
        e1.tag = "Border";

        var e2 = UnityEngine.Object.Instantiate(Database<NamedGameObject>.GetInstance().GetItem("WorldEditorEdge").gameObject);
        e2.transform.SetParent(parent.transform, false);
        e2.GetComponentInChildren<RectTransform>().pivot = new Vector2(0f, 0.5f);
        e2.transform.localPosition = Vector3.right * StreamingAssetManager.Instance.GetSettings<GlobalSettings>().maxLocationWidth;
        e2.tag = "Border";
    }
    /// <summary>
    /// Places a building.
    /// </summary>
    public void PlaceBuilding(Vector3 pos, string buildingSettingsId)
    {
        if (string.IsNullOrEmpty(buildingSettingsId))
        {
            buildingSettingsId = defaultBuildingId;
        }

        // Id and x position are appended together so the two lists keep matching indices;
        // InitBuilding then swaps in the unique key.
        locationSettings.buildings.Add(buildingSettingsId);
        locationSettings.buildingsPos.Add(pos.x);
        var newBuildingSettings = Database<BuildingSettings>.GetInstance().GetItem(buildingSettingsId).Clone() as BuildingSettings;
        var b = InitBuilding(GetBuildingCount(), pos, newBuildingSettings);
        if (OnBuildingPlaced != null)
        {
            OnBuildingPlaced(b);
        }
    }
    /// <summary>
    /// Removes the building.
    /// </summary>
    /// <param name="building">Building.</param>
    public void RemoveBuilding(Building building)
    {
        // there is no way we will not have it in buildings list. Right? Right!?
        locationSettings.buildings.Remove(building.buildingSettings.key);
        // The view is cleared before its GameObject is destroyed, then both collections drop the
        // building.
        buildingViews[building].GetComponent<WorldEditorBuildingView>().Clear();
        UnityEngine.Object.Destroy(buildingViews[building].gameObject);
        buildingViews.Remove(building);
        buildings.Remove(building);
        if (OnBuildingRemoved != null)
        {
            OnBuildingRemoved(building);
        }
    }

    /// <summary>
    /// Saves the building data.
    /// </summary>
    /// <param name="key">Key.</param>
    /// <param name="building">Building.</param>
    public void SaveBuildingData(string key, Building building)
    {
        Debug.Log("[Settings] save building data: " + key);
        // The snapshot's current key locates the settings entry, which is renamed to key before
        // the snapshot is saved under it.
        var snapshot = buildingViews[building].GetComponent<WorldEditorBuildingView>().GetSnapshot();
        locationSettings.buildings[locationSettings.buildings.IndexOf(snapshot.key)] = key;
        snapshot.key = key;
        StreamingAssetManager.Instance.SaveData(snapshot);
    }

    void SaveBuildingDataWithinLocationSubfolder(string key, Building building, bool toPersistentData = false)
    {
        var snapshot = buildingViews[building].GetComponent<WorldEditorBuildingView>().GetSnapshot();
        int id = locationSettings.buildings.IndexOf(snapshot.key);
        // The passed key is replaced by the location key, _building_ and the building's current
        // index; index 2 in location city gives city_building_2.
        key = locationSettings.key + "_building_" + id;
        locationSettings.buildings[id] = key;
        snapshot.key = key;
        Debug.Log("[Settings] save building data: " + snapshot.key);
        StreamingAssetManager.Instance.SaveData(snapshot, locationSettings.key, toPersistentData, true);
    }
    /// <summary>
    /// Save location data with EventChain creation as a side affect.
    /// </summary>
    public void SaveLocationData(string key, bool temp = false, bool toPersistentData = false)
    {
        // When the main quest chain is missing, a stub chain with an EventObjectStub root is
        // created and saved under the editor's current location key.
        if (!Database<EventChain>.GetInstance().HasItem(locationSettings.mainQuest))
        {
            Debug.LogError("Should not be called");
            EventChain eventChain = new EventChain();
            eventChain.rootNode = new EventObjectStub();
            eventChain.key = WorldEditor.Instance.currentLocationSettings.mainQuest;
            Debug.Log("Creating new ECkey = " + key + " locSetMQ= " + locationSettings.mainQuest + " ECKEy" + eventChain.key);
            StreamingAssetManager.Instance.SaveData(eventChain, WorldEditor.Instance.currentLocationSettings.key, toPersistentData);
        }
        var eC = Database<EventChain>.GetInstance().GetItem(locationSettings.mainQuest).Clone() as EventChain;
        // The location key changes here, before the buildings are saved, so their keys and
        // subfolder use the new key.
        locationSettings.key = key;
        eC.key = locationSettings.mainQuest;
        StreamingAssetManager.Instance.SaveData(eC, key, toPersistentData);

        // save us a list of buildings in appropriate order

        List<Building> buildingSequence = new List<Building>();
        List<float> buildingPosSequence = new List<float>();
        float minX = float.MaxValue;

        // Selection by x: each pass picks the leftmost building not yet taken, ties going to the
        // later one. With views at x 3, 1 and 2, the passes pick 1, then 2, then 3.
        while (buildingSequence.Count != buildingViews.Keys.Count)
        {
            Building bld = null;
            foreach (var building in buildingViews.Keys)
            {
                if (!buildingSequence.Contains(building))
                {
                    if (minX >= buildingViews[building].transform.position.x || bld == null)
                    {
                        bld = building;
                        minX = buildingViews[building].transform.position.x;
                    }
                }
            }

            buildingSequence.Add(bld);
            buildingPosSequence.Add(bld.buildingView.transform.position.x);

        }



        foreach (var building in buildingSequence)
        {
            SaveBuildingDataWithinLocationSubfolder(building.buildingSettings.key, building, toPersistentData);
        }
        // Both lists are rebuilt from the sorted sequence so loading reads them in the same order.
        locationSettings.buildingsPos = buildingPosSequence;
        locationSettings.buildings = buildingSequence.Select(x => x.buildingSettings.key).ToList();

        // we need to save it in same way we are reading it (according to buildings settings array)
        // A copy goes to the database, so a later save under another key (a play-test) does not
        // rename the entry saved here.
        StreamingAssetManager.Instance.SaveData(locationSettings.Clone() as LocationSettings, null, toPersistentData);

    }
}
