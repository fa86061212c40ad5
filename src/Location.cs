/*
 * A scene singleton that builds every location manager in Awake, either from streamed save data or
 * fresh, and writes them back in Save. Awake sets Instance first, because managers constructed
 * afterwards, such as LocationAIManager, read Location.Instance. The layout and its characters are
 * created after the settings and managers, and isLoaded is set last. Save returns early under
 * several conditions, so a requested save is not guaranteed to happen.
 */
using UnityEngine;

public class Location : MonoBehaviour {
	public static Location Instance;
    bool isLoaded = false;
    float lastSaveTime;
	public LocationLayout layout;

	EventManager eventManager;
	LocationSettings locationSettings;
	public LocationAIManager locationAIManager;
	TruckManager truckManager;
	LockManager lockManager;
	ProductManager productManager;
	CharacterItemManager itemManager;
	Wallet wallet;
	StatisticsTracker statisticsTracker;
    TimeManager timeManager;
    InspectionManager inspectionManager;
    MovementTransactionManager movementTransactionManager;
    EmployeeManager employeeManager;

    public LocationSettings currentLocationSettings {
        get {
            return locationSettings;
        }
    }

    void Awake() {
        Instance = this;
        // The Editor scene never loads from a save, even when FromSave is set.
        bool fromSave = StreamedSaves.Get<bool>("FromSave") && UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "Editor";
        Debug.Log("[Location] fromSave: " + fromSave, gameObject);
            
        // A fresh start clones the database settings for the stored location key, or for
        // default_location when that key is null or empty.
        locationSettings = fromSave ?
			StreamedSaves.Get<LocationSettings>("LocationSettings") :
			Database<LocationSettings>.GetInstance().GetItem(string.IsNullOrEmpty(StreamedSaves.Get<string>("location")) ? "default_location" : StreamedSaves.Get<string>("location")).Clone() as LocationSettings;
        timeManager = new TimeManager(fromSave ? StreamedSaves.Get<TimeManagerData>("TimeManager") : null);
        statisticsTracker = new StatisticsTracker(fromSave ? StreamedSaves.Get<StatisticsTrackerData>("StatisticsTracker") : null);
        truckManager = new TruckManager(fromSave ? StreamedSaves.Get<System.Collections.Generic.List<TruckSaveData>>("TruckManager") : null);
        locationAIManager = new LocationAIManager();
        movementTransactionManager = new MovementTransactionManager();
        employeeManager = new EmployeeManager();

        lockManager = new LockManager(fromSave ? StreamedSaves.Get<System.Collections.Generic.Dictionary<string, int>>("LockManager") : null);
        inspectionManager = new InspectionManager();

        productManager = new ProductManager(fromSave ? StreamedSaves.Get<ProductManagerPersistantData>("ProductManager") : null);
        itemManager = new CharacterItemManager(fromSave ? StreamedSaves.Get<CharacterItemManagerPersistantData>("CharacterItemManager") : null);
        wallet = new Wallet(fromSave ? StreamedSaves.Get<WalletData>("Wallet") : null);

		layout = new LocationLayout(currentLocationSettings, gameObject, fromSave ? StreamedSaves.Get<System.Collections.Generic.List<BuildingSettings>>("LocationLayout") : null);
        layout.SetupCharacters();

        eventManager = new EventManager(fromSave ? StreamedSaves.Get<EventManagerPersistentData>("EventManager") : null);
        // Save returns early until this is set.
        isLoaded = true;
    }


    public void Save(bool ignoreTimeCheck = false) {
        // prevent saving playtest
		if (locationSettings.key == "playTest") return;

        if (!isLoaded) return;

        // Limits saves to at most one per 5 real-time seconds unless ignoreTimeCheck is true; for
        // example, a call 3 seconds after the last save is dropped.
        if(!ignoreTimeCheck && (Time.realtimeSinceStartup - lastSaveTime) < 5) return;

		// Save writes nothing while any movement transaction, queued spawn, raid event or fight is
		// in progress.
		if (MovementTransactionManager.HasAnyActiveMovementTransaction()) return;

        if (CharacterFactory.IsQueueBusy()) return;

        foreach (EventObject eventObj in eventManager.GetPersistentData().activeEventObjects) {
            if (eventObj is EventObjectRaid) return;
        }

        foreach (Building building in Instance.layout.GetBuildings()) {
            if (building.fightingManager.IsFighting()) {
                return;
            }
        }

        // The timer resets only when a save actually goes ahead.
        lastSaveTime = Time.realtimeSinceStartup;
        
		// Each key matches the one Awake reads back; "Save" holds the project version.
		StreamedSaves.Set("Save", ProjectInfo.Version);
        StreamedSaves.Set("TimeManager", timeManager.GetPersistantData());
        StreamedSaves.Set("TruckManager", truckManager.GetPersistentData());
        StreamedSaves.Set("LockManager", lockManager.GetPersistantData());
        StreamedSaves.Set("ProductManager", productManager.GetPersistantData());
        StreamedSaves.Set("CharacterItemManager", itemManager.GetPersistantData());
        StreamedSaves.Set("Wallet", wallet.GetPersistantData());
        StreamedSaves.Set("StatisticsTracker", StatisticsTracker.GetPersistantData());
        StreamedSaves.Set("LocationSettings", currentLocationSettings);
        StreamedSaves.Set("LocationLayout", layout.GetPersistentData());
        StreamedSaves.Set("EventManager", eventManager.GetPersistentData());
        StreamedSaves.Save();
	}
}
