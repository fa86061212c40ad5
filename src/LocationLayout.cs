/*
 * Builds one location as a row of buildings, taken from the location settings or from saved
 * building data, and creates a view object for each under a parent object. It also attaches a
 * background and spawns outdoor citizens. The constructor runs InitLocation, then InitBackground,
 * then SpawnCitizens, and the last needs the buildings list already filled. The buildings list
 * keeps settings order, and the left, right, width and centre helpers read its first and last
 * entries. posSortedBuildings holds the same buildings ordered by x, and the sort-index lookups
 * use it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LocationLayout
{
    public const float LOCATION_DECOR_OFFSET = 0.49f;
    
    /// <summary>
    /// Maps each Building model to the view object created for it in InitBuilding. Count,
    /// nearest-view and view lookups all read this dictionary.
    /// </summary>
    protected Dictionary<Building, GameObject> buildingViews;

    /// <summary>
    /// Kept in the same order as locationSettings.buildings, so index 0 and Count - 1 mean first
    /// and last in settings order.
    /// </summary>
    protected List<Building> buildings;
    protected GameObject background;

    protected LocationSettings locationSettings;
    protected GameObject parent;

    /// <summary>
    /// Tallest upper part and deepest lower part over all buildings. Both start at 0 and only grow,
    /// so they are never negative.
    /// </summary>
    protected float locationHeight;
    protected float locationDepth;

    /// <summary>
    /// Pairs each building with its spawn position, ordered by ascending x once InitLocation
    /// finishes.
    /// </summary>
    private PosBuilding[] posSortedBuildings;

    /// <summary>
    /// When saveData is given, it must hold an entry for every building in locationSettings, in the
    /// same order.
    /// </summary>
    public LocationLayout(LocationSettings settings, GameObject parentGameObject, List<BuildingSettings> saveData = null)
    {
        locationSettings = settings;
        parent = parentGameObject;

        InitLocation(saveData);
        InitBackground();

        // Must come after InitLocation, because citizens are shared out over the filled buildings
        // list.
        SpawnCitizens();
    }

    // Building related shit ==============================================================

    public void SetupCharacters()
    {
        // Characters are set up first, so a building already in a fight can check its end against
        // its loaded characters.
        foreach (var building in buildings)
        {
            building.layout.InitCharacters();

            if(building.fightingManager.IsFighting())
            {
                building.fightingManager.CheckFightEnd();
            }
        }
    }

    /// <summary>
    /// One entry per building in settings order. This matches the saveData[i] indexing in
    /// InitLocation, so a reload puts each building back at its position.
    /// </summary>
    public List<BuildingSettings> GetPersistentData()
    {
        var list = new List<BuildingSettings>();
        foreach (var building in buildings)
        {
            list.Add(building.GetPersistentData());
        }
        return list;
    }

    /// <summary>
    /// Only view and background objects are destroyed. The buildings list and buildingViews keep
    /// their entries.
    /// </summary>
    public void Clear()
    {
        if (buildingViews != null)
        {
            foreach (var buildingView in buildingViews.Values)
            {
                UnityEngine.Object.Destroy(buildingView.gameObject);
            }
        }

        UnityEngine.Object.Destroy(background);
    }

    /// <summary>
    /// Throws if the location has no buildings.
    /// </summary>
    public Vector3 GetMostLeftBuildingPos()
    {
        return buildingViews[buildings[0]].transform.localPosition;
    }

    public Vector3 GetMostRightBuildingPos()
    {
        return buildingViews[buildings[buildings.Count - 1]].transform.localPosition;
    }

    /// <summary>
    /// With the first building at x = 2 and the last at x = 10, the width is 8. A single building
    /// gives 0.
    /// </summary>
    public float GetWidth()
    {
        return GetMostRightBuildingPos().x - GetMostLeftBuildingPos().x;
    }

    public float GetHeight()
    {
        return locationHeight;
    }

    public float GetDepth()
    {
        return locationDepth;
    }

    /// <summary>
    /// With x values -4 and 6 the centre is 1. A single building returns its own x.
    /// </summary>
    public float GetCenterX()
    {
        if (buildings.Count == 1)
        {
            return GetMostLeftBuildingPos().x;
        }
        
        return (GetMostLeftBuildingPos().x + GetMostRightBuildingPos().x) / 2f;
    }

    //=========================================================================================

    protected void InitLocation(List<BuildingSettings> saveData = null)
    {
        buildingViews = new Dictionary<Building, GameObject>();
        buildings = new List<Building>();

        posSortedBuildings = new PosBuilding[locationSettings.buildings.Count];

        for (int i = 0; i < locationSettings.buildings.Count; i++)
        {
            // Saved entries are used as they stand. Without save data, each building's settings
            // are looked up in the database by the key in locationSettings.
            var bs = (saveData != null)
                ? saveData[i] 
                : Database<BuildingSettings>.GetInstance().GetItem(locationSettings.buildings[i]);
            
            // For example, 3 upper floors give a height of 1.26.
            float h = bs.upperFloors * 0.42f;
            if (h >= locationHeight)
            {
                locationHeight = h;
            }
            
            // verticalSize 5 with 3 upper floors gives a depth of 0.84. A negative result leaves
            // the depth unchanged.
            float d = (bs.verticalSize - bs.upperFloors) * 0.42f;
            if (d >= locationDepth)
            {
                locationDepth = d;
            }

            // Only x comes from buildingsPos[i], and y and z stay 0. buildingsPos needs an entry
            // for every building.
            Vector3 pos = Vector3.right * locationSettings.buildingsPos[i];
            Building building = InitBuilding(i, pos, bs);

            posSortedBuildings[i] = new PosBuilding(pos, building);
        }
            
        // OrderBy is a stable sort, so buildings that share an x keep their settings order.
        posSortedBuildings = posSortedBuildings
            .OrderBy(x => x.position.x)
            .ToArray();

        Debug.Log("[LocationLayout] location height: " + locationHeight);
        Debug.Log("[LocationLayout] location depth: " + locationDepth);
    }

    /// <summary>
    /// The building is set up from the result of Clone() rather than from the passed draft. It is
    /// then appended to buildings and given a view built from the "BuildingView" prefab. The id
    /// parameter takes no part here, and subclasses may override the whole step.
    /// </summary>
    protected virtual Building InitBuilding(int id, Vector3 pos, BuildingSettings buildingSettingsDraft)
    {
        BuildingSettings buildingSettings = buildingSettingsDraft.Clone() as BuildingSettings;
        
        var building = new Building();
        building.Init(buildingSettings);
        buildings.Add(building);

        GameObject buildingView =
            UnityEngine.Object.Instantiate(Database<NamedGameObject>.GetInstance().GetItem("BuildingView").gameObject);
        
        // The view is parented first, so the localPosition below is measured from the parent.
        buildingView.transform.parent = parent.transform;
        buildingView.transform.localPosition = pos;

        buildingViews.Add(building, buildingView);

        buildingView.GetComponent<BuildingView>().Setup(building);

        return building;
    }

    /// <summary>
    /// Can be called again later: any existing background is destroyed before a new one is
    /// attached.
    /// </summary>
    public void InitBackground()
    {
        if (background != null)
        {
            UnityEngine.Object.Destroy(background);
        }

        background = GameobjectHelpers.AttachGameObject(parent, "BackgroundView");
    }

    /// <summary>
    /// Each building gets citizenCount / buildings.Count citizens, using integer division. With 10
    /// citizens and 3 buildings that is 3 each, so 9 spawn in total. Each citizen is placed at a
    /// random x within half of maxLocationWidth of the Location and gets a random preset from the
    /// background list. Location.Instance must already exist.
    /// </summary>
    private void SpawnCitizens()
    {
        if (this is WorldEditorLocationLayout)
        {
            return;
        }
            
        for (int i = 0; i < buildings.Count; i++)
        {
            for (int c = 0; c < Location.Instance.currentLocationSettings.background.citizenCount / buildings.Count; c++)
            {
                float width = StreamingAssetManager.Instance.GetSettings<GlobalSettings>().maxLocationWidth * .5f;
                
                Character citizen = 
                    CharacterFactory.SpawnImmediateInPoint(new Vector3(Location.Instance.transform.position.x + UnityEngine.Random.Range(-width, width), 0f, 0f))
                        .GetComponent<Character>(); 
                citizen.Setup(buildings[i], 
                    Database<CharacterData>.GetInstance().GetItem(HelperClass.Random(Location.Instance.currentLocationSettings.background.citizens))
                        .CreateInstanceFromPreset());
                citizen.GetComponent<Character>().IsOutdoor = true;
            }
        }
    }

    /// <summary>
    /// Returns null for a null building, for an uninitialised dictionary or for a building that has
    /// no view.
    /// </summary>
    public GameObject GetBuildingView(Building building)
    {
        if (building != null && buildingViews != null && buildingViews.ContainsKey(building))
        {
            return buildingViews[building];
        }

        return null;
    }

    public GameObject[] GetBuildingViews()
    {
        return buildingViews.Values.ToArray();
    }

    /// <summary>
    /// minBuilding == null forces the first view to be taken, which is why the -1 start of minDist
    /// never matters. Returns null when there are no views.
    /// </summary>
    public GameObject GetBuildingView(Vector3 pos)
    {
        float minDist = -1;
        GameObject minBuilding = null;
        foreach (var building in buildingViews.Values)
            if (Vector3.Distance(building.transform.position, pos) < minDist || minBuilding == null)
            {
                minBuilding = building;
                minDist = Vector3.Distance(minBuilding.transform.position, pos);
            }

        return minBuilding;
    }

    /// <summary>
    /// Only views strictly left of pos are considered, and they are ranked by full 3D distance
    /// rather than by the x gap. Returns null when nothing lies to the left.
    /// </summary>
    public GameObject GetNearestBuildingToTheLeft(Vector3 pos)
    {
        float minDist = -1;
        GameObject minBuilding = null;
        foreach (var building in buildingViews.Values)
        {
            if (pos.x > building.transform.position.x)
            {
                if (Vector3.Distance(building.transform.position, pos) < minDist || minBuilding == null)
                {
                    minBuilding = building;
                    minDist = Vector3.Distance(minBuilding.transform.position, pos);
                }
            }
        }

        return minBuilding;
    }

    public int GetBuildingCount()
    {
        return buildingViews.Keys.Count;
    }

    public Building GetCurrentlyViewedBuilding()
    {
        return SingletonMonoBehaviour<CameraController>.Instance.GetCurrentlyViewedBuilding();
    }

    /// <summary>
    /// Returns -1 when the building is not in the sorted array.
    /// </summary>
    public int GetSortIndexByBuilding(Building building)
    {
        if (posSortedBuildings == null || building == null)
        {
            Debug.LogWarning("GetSortIndexByBuilding error. Return null.");
        }

        return Array.FindIndex(posSortedBuildings, x => x.building == building);
    }

    /// <summary>
    /// Index 0 is the building with the smallest x. Out-of-range indices log a warning and return
    /// null.
    /// </summary>
    public Building GetBuildingBySortIndex(int sortingIndex)
    {
        if (posSortedBuildings == null || sortingIndex >= posSortedBuildings.Length || sortingIndex < 0)
        {
            Debug.LogWarning("GetBuildingBySortIndex error. Return null.");
            return null;
        }

        return posSortedBuildings[sortingIndex].building;
    }

    /// <summary>
    /// Returns the first Player-fraction building in settings order, or null if there is none.
    /// </summary>
    public Building GetMainBuilding()
    {
        foreach (var building in buildings)
        {
            if (building.fraction == (int)Fractions.Player)
            {
                return building;
            }
        }

        return null;
    }

    /// <summary>
    /// Uses the same predicate as GetPlayerBuildings, so both return the same buildings.
    /// </summary>
    public List<Building> GetSrcBuildings()
    {
        return GetBuildings(b => b.fraction == (int) Fractions.Player);
    }
    
    public List<Building> GetPlayerBuildings()
    {
        return GetBuildings(b => b.fraction == (int) Fractions.Player);
    }

    public int GetBuildingsCount(int fraction)
    {
        int count = 0;
        for (int i = 0; i < buildings.Count; i++)
        {
            if (buildings[i].fraction == fraction)
            {
                count++;
            }
        }

        return count;
    }

    public List<Building> GetDealerBuildings()
    {
        return GetBuildings(b => b.layout.GetRoomCount<SellRoom>() > 0);
    }

    /// <summary>
    /// With no predicate the internal list itself is returned, so changes to it change the layout.
    /// A filtered call returns a new list.
    /// </summary>
    public List<Building> GetBuildings(Predicate<Building> predicate = null)
    {
        if (predicate == null)
        {
            return buildings;
        }
        
        var filteredBuildings = new List<Building>();
        foreach (var building in GetBuildings())
        {
            if (predicate(building))
            {
                filteredBuildings.Add(building);
            }
        }
            
        return filteredBuildings;
    }

}
