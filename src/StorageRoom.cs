/*
 * Defines the rooms that hold stored goods. BaseStorageRoomData carries a StorageModel and clones
 * it by rebuilding it from its config. MoneyStorageRoomData keeps a money total plus a matching
 * number of money items in that model, and MoneyStorageRoom registers it with the wallet's money
 * storage manager while unlocked. StorageRoom holds products and registers with the building's
 * storage manager while unlocked. It exchanges goods with employees who arrive to unload or to
 * fetch stock for selling, and mirrors every amount change in fraction-1 buildings in
 * StatisticsTracker counters.
 */
using UnityEngine;
using Newtonsoft.Json;
using Rewired;
using Torretix.Input;

[System.Serializable]
public class BaseStorageRoomData : RoomData {
    /// <summary>
    /// A public field without JsonIgnore, so the stored contents are part of the room data's JSON.
    /// </summary>
    public StorageModel storage;

    public string storageViewConfigName;

    [JsonIgnore]
    public StorageViewSettings storageViewConfig => Database<StorageViewSettings>.GetInstance().GetItem( storageViewConfigName );

    /// <summary>
    /// The clone gets a new StorageModel built from the config and refilled cell by cell with the
    /// same item types and counts, so changing it leaves the original storage untouched.
    /// </summary>
    public override Settings Clone() {
        var clone = base.Clone() as BaseStorageRoomData;

        clone.storage = new StorageModel( storageViewConfig.storageModelSettings );

        foreach( var cell in storage.cells ) {
            clone.storage.AddItem( cell.itemType, cell.GetItemCount() );
        }

        return clone;
    }
}

public class MoneyStorageRoom : RoomBehaviour {
    private MoneyStorageRoomData storageRoomData => GetRoom().GetRoomData() as MoneyStorageRoomData;

    /// <summary>
    /// A room whose "FromSave" flag is false replaces its room data with a clone and receives the
    /// initial money; a loaded room keeps its saved data. The view is created afterwards so it
    /// binds to the storage actually in use.
    /// </summary>
    protected override void OnRoomBuild() {
        base.OnRoomBuild();

        if( !StreamedSaves.Get<bool>( "FromSave" ) ) {
            GetRoom().ResetRoomData( storageRoomData.Clone() as RoomData );
            AddInitialProducts();
        }

        new StorageView( storageRoomData.storageViewConfig, storageRoomData.storage, GetRoom().gameObject );

        // The money cap must divide evenly by the storage capacity; for example, a cap of 1000
        // with capacity 30 leaves 10 and is logged as an error.
        if( storageRoomData.MoneyCap % storageRoomData.storage.GetCapacity() != 0 ) {
            Debug.LogError( $"Money cap for {storageRoomData.key} doesn't correspond to {storageRoomData.storageViewConfigName} configuration.\nStorage money cap is: {storageRoomData.MoneyCap} and capacity is: {storageRoomData.storage.GetCapacity()}\nThis is not possible to divide evenly." );
        }
    }

    public MoneyStorageRoomData GetStorageData() {
        return storageRoomData;
    }

    /// <summary>
    /// Only money can be stored here, and only if the whole count fits.
    /// </summary>
    public bool CanStoreItem( StoragableType type, int count ) {
        return type == StoragableType.Money && storageRoomData.storage.GetAvailableStorageFor( type ) >= count;
    }

    /// <summary>
    /// Also passes whether the building's fraction is 1 when unregistering.
    /// </summary>
    protected override void OnRoomLock() {
        base.OnRoomLock();
        Wallet.Instance.moneyStorageManager.RemoveMoneyStorage( storageRoomData, GetRoom().building.fraction == 1 );
    }

    protected override void OnRoomUnlock() {
        base.OnRoomUnlock();
        Wallet.Instance.moneyStorageManager.AddMoneyStorage( storageRoomData );
    }

    private void AddInitialProducts() {
        storageRoomData.TryProcessTransaction( storageRoomData.InitialMoney );
    }

    /// <summary>
    /// Deletion also needs more than one registered money storage, so this method never reports the
    /// last one as deletable.
    /// </summary>
    public override ActionAvailability IsDeleteAvailable() {
        if( !LockManager.Instance.GetLockState( "FuncMutable" ) ) {
            return ActionAvailability.UNAVAILABLE;
        }

        var isPlayerBuilding = (room.building.fraction == 1);

        if( isPlayerBuilding && Wallet.Instance.moneyStorageManager.StoragesCount > 1 && !room.IsBuilding() ) {
            return ActionAvailability.AVAILABLE;
        }
        return ActionAvailability.INACCESSIBLE;
    }
}

[System.Serializable]
public class MoneyStorageRoomData : BaseStorageRoomData, IDataChangeEvent {
    /// <summary>
    /// InitialMoney and MoneyCap wrap private fields whose setters raise OnDataChanged.
    /// </summary>
    private int initialMoney;

    public int InitialMoney {
        get => initialMoney;
        set {
            initialMoney = value;
            OnDataChanged();
        }
    }

    private int moneyCap;

    public int MoneyCap {
        get => moneyCap;
        set {
            moneyCap = value;
            OnDataChanged();
        }
    }

    /// <summary>
    /// Total money held; the storage model keeps moneyStored / moneyInOneCell items, using integer
    /// division.
    /// </summary>
    public int moneyStored;

    /// <summary>
    /// Money worth of one storage item; for example, a cap of 1000 over capacity 10 gives 100.
    /// </summary>
    [JsonIgnore]
    public int moneyInOneCell => moneyCap / storageViewConfig.storageModelSettings.GetCapacity();
    /// <summary>
    /// FreeSpace and FilledSpace are derived from moneyCap and moneyStored and are excluded from
    /// JSON.
    /// </summary>
    [JsonIgnore]
    public int FreeSpace => moneyCap - moneyStored;
    [JsonIgnore]
    public int FilledSpace => moneyStored;

    /// <summary>
    /// Starts as an empty delegate so it can be raised without a null check.
    /// </summary>
    public event System.Action OnDataChanged = delegate { };

    public override void SetupComponents( Room r ) {
        base.SetupComponents( r );
        r.gameObject.AddComponent<MoneyStorageRoom>();
    }


    /// <summary>
    /// Deposits a non-negative amount if the total stays within the cap, or withdraws a
    /// non-positive amount if the total stays at least 0; otherwise it returns false and changes
    /// nothing. After adding amount / moneyInOneCell items, it tops up to moneyStored /
    /// moneyInOneCell. Example at 100 per item: 50 stored plus 60 adds 0 items directly, then the
    /// total of 110 needs 1 item, so one is added.
    /// </summary>
    public bool TryProcessTransaction( int money ) {
        if( money >= 0 && moneyStored + money <= moneyCap ) {
            moneyStored += money;
            storage.AddItem( StoragableType.Money, money / moneyInOneCell );

            var availableCell = storage.GetCount( StoragableType.Money );
            if( moneyStored / moneyInOneCell > availableCell ) {
                storage.AddItem( StoragableType.Money, moneyStored / moneyInOneCell - availableCell );
            }

            return true;
        } else if( money <= 0 && moneyStored + money >= 0 ) {
            moneyStored += money;
            storage.RemoveItem( StoragableType.Money, -money / moneyInOneCell );
            var availableCell = storage.GetCount( StoragableType.Money );
            if( moneyStored / moneyInOneCell < availableCell ) {
                storage.RemoveItem( StoragableType.Money, availableCell - moneyStored / moneyInOneCell );
            }

            return true;
        }

        return false;
    }
}

public class StorageRoom : RoomBehaviour {
    private StorageRoomData storageRoomData => GetRoom().GetRoomData() as StorageRoomData;
    private bool gotAssignmentFlag;

    public override ActionAvailability IsDeleteAvailable() {
        if(!LockManager.Instance.GetLockState("FuncMutable")) {
            return ActionAvailability.UNAVAILABLE;
        }
        if(room.building.fraction == 1 && !room.IsBuilding()) {
            return ActionAvailability.AVAILABLE;
        } else {
            return ActionAvailability.INACCESSIBLE;
        }
    }

    /// <summary>
    /// Same rules as deletion, but gated by the "FuncClearStorage" lock.
    /// </summary>
    public ActionAvailability IsClearAvailable() {
        if(!LockManager.Instance.GetLockState("FuncClearStorage")) {
            return ActionAvailability.UNAVAILABLE;
        }
        if(room.building.fraction == 1 && !room.IsBuilding()) {
            return ActionAvailability.AVAILABLE;
        } else {
            return ActionAvailability.INACCESSIBLE;
        }
    }

    protected override void OnRoomBuild() {
        base.OnRoomBuild();
        
        if( !StreamedSaves.Get<bool>( "FromSave" ) ) {
            GetRoom().ResetRoomData( storageRoomData.Clone() as RoomData );
            AddInitialProducts();
        }

        // Created after the possible data reset so it shows the storage currently in use.
        new StorageView( storageRoomData.storageViewConfig, storageRoomData.storage, GetRoom().gameObject );
    }

    public StorageRoomData GetStorageData() {
        return storageRoomData;
    }

    /// <summary>
    /// For fraction-1 buildings, records the removed item's full count as a decrease.
    /// </summary>
    public void CleanLighterRack() {
        var removedItem = storageRoomData.storage.CleanLighterRack();
        if(room.building.fraction == 1) {
            TrackProductChange(removedItem.itemType, - removedItem.GetItemCount());
        }
    }

    /// <summary>
    /// res is taken as the part that was not added, so count - res is tracked. silent skips
    /// statistics and is used for the initial products. The sound plays for any positive request,
    /// even if nothing fits.
    /// </summary>
    public int TryAddItem(StoragableType type, int count, bool silent = false) {
        if( count > 0 ) {
            AudioController.Play( "Put", transform );
        }
        var res = storageRoomData.storage.AddItem(type, count);
        if(room.building.fraction == 1 && !silent) {
            TrackProductChange(type, (count - res));
        }
        return res;
    }

    /// <summary>
    /// Mirrors TryAddItem: count - res is tracked as a decrease.
    /// </summary>
    public int TryGetItem(StoragableType type, int count) {
        var res = storageRoomData.storage.RemoveItem(type, count);
        Debug.Log("COUNT" + count + " : res: " + res);
        if(room.building.fraction == 1) {
            TrackProductChange(type, - (count - res));
        }
        return res;
    }

    public bool CanStoreItem(StoragableType type, int count) {
        return storageRoomData.storage.GetAvailableStorageFor(type) >= count;
    }

    /// <summary>
    /// An arriving employee either unloads or fetches stock. When clearing, each carried type is
    /// deposited only if its whole amount fits; a type that does not fit stays with the employee
    /// and triggers a delayed retry. Otherwise, if some type enabled in the employee's sell setup
    /// is in stock, goods are taken in sell order until the employee is full.
    /// </summary>
    protected override void OnEmployeeReachedRoomCell(int index) {
        base.OnEmployeeReachedRoomCell(index);

        Employee employee = GetRoom().GetPresentEmployees()[index];
        employee.ResetPresence();
        
        if(employee.IsClearingStorage()) {
            var allCleared = true;
            for(int i = 0; i < 4; i++) {
                StoragableType type = (StoragableType)(i + 1);
                var itemCount = employee.GetStorage().GetCount(type);
                if ( itemCount > 0) {
                    if(CanStoreItem(type, itemCount)) {
                        TryAddItem(type, itemCount);
                        employee.GetStorage().RemoveItem(type, itemCount);
                    } else {
                        allCleared = false;
                    }
                }
            }

            // Going back to the last assignment needs CheckStats to return true or its out flag to
            // be false.
            if(allCleared) {
                if(employee.CheckStats(out gotAssignmentFlag) || !gotAssignmentFlag) {
                    employee.GoToLastAssignment();
                }
            } else {
                employee.CheckLocalStorageDelayed();
            } 
        } else if(GetStorageData().storage.GetTotalCount() > 0) {    //Check whether can take something from storage
            bool gotstoragableProducts = false;

            // Index i stands for StoragableType i + 1.
            foreach(var i in employee.GetReqSellOrder()) {
                if(employee.GetReqSellSetup()[i] && GetStorageData().storage.GetCount((StoragableType)(i + 1)) > 0) {
                    gotstoragableProducts = true;
                }
            }

            if(gotstoragableProducts) {
                var freeSpace = employee.GetStorage().GetFreeSpace();
                
                // Runs up to freeSpace rounds, each walking the sell order once; the space and
                // stock checks end the loop as soon as the employee is full or the room is empty.
                for(int j = 0; j < freeSpace && employee.GetStorage().GetFreeSpace() > 0 && GetStorageData().storage.GetTotalCount() > 0; j++) {
                    foreach(var i in employee.GetReqSellOrder()) {
                        if(employee.GetReqSellSetup()[i]) {
                            StoragableType type = (StoragableType)(i + 1);
                            int freeCountInLocalStorage = employee.GetStorage().GetAvailableStorageFor(type);
                            int availableCount = Mathf.Min(freeCountInLocalStorage, GetStorageData().storage.GetCount(type));
                            if(availableCount > 0) {
                                // The employee receives the goods only when TryGetItem returns 0,
                                // meaning nothing was left untaken.
                                if(TryGetItem(type, availableCount) == 0) {
                                    employee.GetStorage().AddItem(type, availableCount);
                                }
                            }
                        } 
                    }
                }
                employee.GoToLastAssignment();
            } else {
                employee.CheckLocalStorageDelayed();
            }
        } else {
            employee.CheckLocalStorageDelayed();
        }
    }

    /// <summary>
    /// Checks prevFraction rather than fraction, and tracks the whole content as removed.
    /// </summary>
    protected override void OnRoomLock() {
        base.OnRoomLock();
        room.building.storageManager.RemoveStorage(this);
        if(room.building.prevFraction == 1) {
            TrackWholeStorageChange(-1);
        }
    }

    protected override void OnRoomUnlock() {
        base.OnRoomUnlock();
        room.building.storageManager.AddStorage(this);
        if(room.building.fraction == 1) {
            TrackWholeStorageChange(1);
        }
    }

    private void AddInitialProducts() {
        TryAddItem(StoragableType.Green, storageRoomData.Green, true);
        TryAddItem(StoragableType.Purple, storageRoomData.Purple, true);
        TryAddItem(StoragableType.Brown , storageRoomData.Brown , true);
        TryAddItem(StoragableType.White , storageRoomData.White , true);
    }

    /// <summary>
    /// Each change updates three counters: the global amount for the type, the type within this
    /// building's name key, and the building's overall total.
    /// </summary>
    private void TrackProductChange(StoragableType itemType, int amount) {
        StatisticsTracker.TrackEvent($"product_amount_{itemType}", amount, EventTrackingStrategy.Add);
        StatisticsTracker.TrackEvent($"product_{itemType}_in_{GetRoom().building.buildingSettings.nameKey}", amount, EventTrackingStrategy.Add);
        StatisticsTracker.TrackEvent($"product_in_{GetRoom().building.buildingSettings.nameKey}", amount, EventTrackingStrategy.Add);
    }

    /// <summary>
    /// sign is 1 on unlock and -1 on lock, adding or subtracting the current count of each of the
    /// four product types.
    /// </summary>
    private void TrackWholeStorageChange(int sign) {
        var storage = storageRoomData.storage;
        TrackProductChange(StoragableType.Green, sign * storage.GetCount(StoragableType.Green));
        TrackProductChange(StoragableType.Purple, sign * storage.GetCount(StoragableType.Purple));
        TrackProductChange(StoragableType.Brown, sign * storage.GetCount(StoragableType.Brown));
        TrackProductChange(StoragableType.White, sign * storage.GetCount(StoragableType.White));
    }
}
