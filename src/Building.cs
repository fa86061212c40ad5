/*
 * Holds the runtime state of one building: a settings object kept in memory plus managers for
 * queue, storage, resources, fighting, characters and layout, all created by Init, which must run
 * before any other member because the properties read the stored settings. Of its own fields only
 * prevFraction is serialized; the saved state comes from GetPersistentData, which clones the
 * settings and replaces characters and layout with current snapshots. ChangeFraction applies an
 * ownership change, tracks statistics events for it and then raises OnAuthorityChanged.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class Building
{
    #region Members
    public int prevFraction = 0;
    #endregion

    #region Members Not Saved
    [System.NonSerialized] BuildingSettings currentBuildingSettings;
    [System.NonSerialized] public GameObject buildingView;
    [System.NonSerialized] public BuildingLayout layout;
    [System.NonSerialized] public JunkieQueue junkieQueue;
    [System.NonSerialized] public StorageManager storageManager;
    [System.NonSerialized] public ResourcesManager resourceManager;
    [System.NonSerialized] public FightingManager fightingManager;
    [System.NonSerialized] public CharacterManager characterManager;
    #endregion

    #region Properties
    public string name
    {
        get
        {
            if (string.IsNullOrEmpty(buildingSettings.customName))
                return buildingSettings.nameKey.Localize();
			return buildingSettings.customName;  
        }
    }

    public int fraction
    {
        get { return buildingSettings.fraction; }
        set {
            // prevFraction always holds the value from before the latest set; Init makes it equal
            // to the current fraction.
            prevFraction = buildingSettings.fraction;
            buildingSettings.fraction = value;
        }
    }
    public BuildingLayoutData layoutData
    {
        get { return buildingSettings.layout; }
    }
    public BuildingCharacterData characterData
    {
        get { return buildingSettings.characters; }
    }

    public BuildingSettings buildingSettings
    {
        get { return currentBuildingSettings; }
    }
    #endregion

    #region Public Methods
    public void Init(BuildingSettings settings)
    {
        prevFraction = settings.fraction;
        currentBuildingSettings = settings;
        junkieQueue = new JunkieQueue();
        storageManager = new StorageManager();
        resourceManager = new ResourcesManager(this);
        fightingManager = new FightingManager(this);
        characterManager = new CharacterManager(this);
        layout = new BuildingLayout(this);
    }
    public event Action OnAuthorityChanged;

    /// <summary>
    /// Going by the tracked event names, fraction 0 counts as neutral, 1 as the side whose captures
    /// and losses are tracked, and anything above 1 as AI.
    /// </summary>
    public void ChangeFraction(int newFraction)
    {
        int oldFraction = fraction;
        // Set first, so every later query runs against the new value.
        fraction = newFraction;
        if (oldFraction > 1)
        {
            // all_ai_died is tracked at most once, because the occurrence count must still be
            // below 1.
            if (Location.Instance.layout.GetBuildings(b => b.fraction > 1).Count == 0 && (StatisticsTracker.GetEventOccurancies("all_ai_died") < 1))
            {
                StatisticsTracker.TrackEvent("all_ai_died", 1, EventTrackingStrategy.Add);
            }
        }
        if (fraction == 1)
        {
            StatisticsTracker.TrackEvent("capture_" + buildingSettings.nameKey, 1, EventTrackingStrategy.Add);
            StatisticsTracker.TrackEvent("capture_building", 1, EventTrackingStrategy.Add);
            if (oldFraction == 0)
            {
                StatisticsTracker.TrackEvent("capture_neutral_building", 1, EventTrackingStrategy.Add);
                if (Location.Instance.layout.GetBuildings(b => b.fraction == 0).Count == 0)
                    StatisticsTracker.TrackEvent("capture_all_neutral_buildings", 1, EventTrackingStrategy.Add);
            }
            else if (oldFraction > 1)
            {
                StatisticsTracker.TrackEvent("capture_ai_building", 1, EventTrackingStrategy.Add);
                if (Location.Instance.layout.GetBuildings(b => b.fraction > 1).Count == 0)
                    StatisticsTracker.TrackEvent("capture_all_ai_buildings", 1, EventTrackingStrategy.Add);
            }
        } else
        {
            if (oldFraction == 1)
            {
                // A lost building takes its stored money with it: each MoneyStorageRoom's stored
                // amount is subtracted from the wallet. ContainsKey keeps the indexer from running
                // for a type with no rooms.
                if (layout.roomBase.ContainsKey(typeof(MoneyStorageRoom)))
                    foreach (MoneyStorageRoom moneyStorageRoom in layout.roomBase[typeof(MoneyStorageRoom)])
                        Wallet.Instance.AddMoney(-moneyStorageRoom.GetStorageData().moneyStored);
                StatisticsTracker.TrackEvent("lose_" + buildingSettings.nameKey, 1, EventTrackingStrategy.Add);
                // The new fraction is cast to Fraction, so the event name uses that enum member's
                // name.
                StatisticsTracker.TrackEvent("lose_" + buildingSettings.nameKey + "_by_"+(Fraction)fraction, 1, EventTrackingStrategy.Add);
            }
            // Runs for any new fraction other than 1, even when the old fraction was not 1 either.
            if (Location.Instance.layout.GetPlayerBuildings().Count == 0)
                StatisticsTracker.TrackEvent("lose_all_buildings", 1, EventTrackingStrategy.Add);
        };
        // Checked on every change, not just on captures.
        if (Location.Instance.layout.GetBuildings(b => b.fraction != 1).Count == 0)
            StatisticsTracker.TrackEvent("capture_all", 1, EventTrackingStrategy.Add);
        if (OnAuthorityChanged != null)
            OnAuthorityChanged();
    }
    #endregion

    #region Production
    /// <summary>
    /// Net rate for one product: production from staffed production rooms minus sellability from
    /// staffed sell rooms. For example, 10 produced and 4 sold gives 6. The result can be negative.
    /// </summary>
    public float GetProduction(int productIndex)
    {
        float totalProduction = 0;
        foreach (ProductionRoom productionRoom in layout.GetRooms<ProductionRoom>())
            if (productionRoom.GetRoom().HasAssignedWorkers())
                totalProduction += productionRoom.GetTotalProduction();
        foreach (SellRoom sellRoom in layout.GetRooms<SellRoom>())
            if (sellRoom.GetRoom().HasAssignedWorkers())
                totalProduction -= sellRoom.GetTotalSellability(productIndex);
        return totalProduction;
    }
    #endregion

    #region Save
    public BuildingSettings GetPersistentData()
    {
        // The clone keeps the live settings unchanged while characters and layout are replaced
        // with snapshots from the managers.
        BuildingSettings persitentBuildingState = buildingSettings.Clone() as BuildingSettings;
        persitentBuildingState.characters = characterManager.GetCurrentCharacterData();
        persitentBuildingState.layout = layout.GetCurrentBuildingLayoutData();
        return persitentBuildingState;
    }
    #endregion
}
