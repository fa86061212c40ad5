/*
 * Runs a production room where each cell with a present employee fills its own progress value and,
 * on completion, adds one unit of the configured product type to that cell's local storage.
 * ProductionRoomData attaches the ProductionRoom component during room setup. The per-cell
 * progress, bar, storage and view arrays are only allocated in OnRoomBuild, so Update and Produce
 * rely on it having run. Production is frozen while the building's storage manager reports no
 * space for the product type. When a cell's local storage fills up, its contents move into the
 * employee's own storage and the employee is asked to clear it.
 */
using UnityEngine;
using Newtonsoft.Json;
using DG.Tweening;
using Rewired;
using Torretix.Input;

[System.Serializable]
public class ProductionRoomData : RoomData {
    /// <summary>
    /// Key that storageViewConfig looks up in the StorageViewSettings database; the resolved
    /// settings also give each cell's local storage its capacity.
    /// </summary>
    public string storageViewConfigName;
    public StoragableType productionType;
    /// <summary>
    /// Progress per unit of time and of employee productivity; a cell finishes an item once its
    /// progress reaches 1.
    /// </summary>
    public float productionRate;

    /// <summary>
    /// Resolved on every access and excluded from JSON, so only the config name is saved.
    /// </summary>
    [JsonIgnore]
    public StorageViewSettings storageViewConfig => Database<StorageViewSettings>.GetInstance().GetItem(storageViewConfigName);

    public override void SetupComponents(Room r) {
        base.SetupComponents(r);
        r.gameObject.AddComponent<ProductionRoom>();
    }
}

public class ProductionRoom : RoomBehaviour {

    /// <summary>
    /// Each of the per-cell arrays is indexed by room cell, from 0 to size - 1.
    /// </summary>
    private SlicedProgressBar[] progressBar;
    private StorageModel[] localStorage;
    private StorageView[] storageView;
    /// <summary>
    /// Each entry grows from 0 to at least 1 and is set back to 0 after every completion.
    /// </summary>
    private float[] currentProductionProgress;

    /// <summary>
    /// One timer for the whole room, so the storage-full warning is throttled per room rather than
    /// per cell.
    /// </summary>
    private float timeSinceLastNotification = 0;
    private bool gotAssignmentFlag;
        
    public ProductionRoomData productionRoomData => GetRoom().GetRoomData() as ProductionRoomData;

    /// <summary>
    /// Does nothing while the room is being built. Otherwise a cell's bar is shown and it advances
    /// only while an employee is present, so progress pauses rather than resets when the employee
    /// leaves.
    /// </summary>
    private void Update() {
        if(!GetRoom().IsBuilding()) {
            for(int i = 0; i < productionRoomData.size; i++) {
                if(GetRoom().HasEmployeePresent(i)) {
                    progressBar[i].gameObject.SetActive(true);
                    Produce(i);
                } else {
                    progressBar[i].gameObject.SetActive(false);
                }
            }
        }
    }
    
    /// <summary>
    /// Returns UNAVAILABLE while the "FuncMutable" lock state is off, AVAILABLE for a finished room
    /// in a building with fraction 1, and INACCESSIBLE otherwise.
    /// </summary>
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
    /// Sums the productivity of assigned employees, not only present ones, skipping nulls, and
    /// scales by the production rate. For example, productivities 1 and 1.5 at rate 0.2 give 0.5.
    /// </summary>
    public float GetTotalProduction() {
        var productivity = 0f;
        foreach (var employee in GetRoom().GetAssignedEmployees()) {
            if (employee != null) {
                productivity += employee.GetEmployeeData().GetProductivity();
            }
        }

        return productionRoomData.productionRate * productivity;
    }

    /// <summary>
    /// The employee starts working here only when TryClearStorage returns false; a cell storage
    /// that is already full is then handed over at once.
    /// </summary>
    protected override void OnEmployeeReachedRoomCell(int index) {
        base.OnEmployeeReachedRoomCell(index);
        Employee employee = GetRoom().GetPresentEmployees()[index];
        
        if(!employee.TryClearStorage()) {
            employee.SetEmployeeState(CharacterState.Assigned);
            employee.animator.isWorking = true;
            CheckLocalStorage(index);
        }
    }
    
    protected override void OnEmployeeLeavesRoomCell(int index) {
        base.OnEmployeeLeavesRoomCell(index);
        var employee = GetRoom().GetPresentEmployees()[index];
        employee.animator.isWorking = false;
    }
    
    /// <summary>
    /// Builds one progress bar, storage model and storage view per cell, each cell getting its own
    /// StorageModel from the same settings.
    /// </summary>
    protected override void OnRoomBuild() {
        base.OnRoomBuild();   
        SingletonMonoBehaviour<NavigationBar>.Instance.UpdateCell(GetRoom().GetRoomCell(0));
        currentProductionProgress = new float[productionRoomData.size];
        progressBar = new SlicedProgressBar[productionRoomData.size];
        localStorage = new StorageModel[productionRoomData.size];
        storageView = new StorageView[productionRoomData.size];

        for (int i = 0; i < productionRoomData.size; i++) {
            progressBar[i] = GameobjectHelpers.AttachGameObject(GetRoom().GetRoomCell(i).gameObject, "progressBar").GetComponentInChildren<SlicedProgressBar>();

            // Places the bar slightly above the cell and sizes it 32 by 3.
            progressBar[i].transform.localPosition = Vector3.up * .16f;
            progressBar[i].Setup(new Vector2(32f, 3f), Color.white);

            localStorage[i] = new StorageModel(productionRoomData.storageViewConfig.storageModelSettings);
            storageView[i] = new StorageView(productionRoomData.storageViewConfig, localStorage[i], GetRoom().GetRoomCell(i).gameObject);
        }
    }
    
    /// <summary>
    /// Advances cell i by one frame. When the building has no space for the product type, progress
    /// is frozen and the employee's stats are checked. Otherwise progress grows by rate ×
    /// productivity × deltaTime. Completion is handled on the first tick where progress is already
    /// at least 1, so each item takes one extra frame beyond the filling.
    /// </summary>
    private void Produce(int i) {
        if(GetRoom().building.storageManager.GetAvailableSpace(productionRoomData.productionType) <= 0) {
            // The timer starts at 0 and only accumulates on blocked ticks, so the first warning
            // comes after about one second of blocking. It is reset even when no notification is
            // shown because the building's fraction is not 1.
            if(timeSinceLastNotification >= 1f) {
                if(room.building.fraction == 1) {
                    NotificationManager.AddInteractiveNotification(
                        new SelfDestroyingNotificationModel(
                            "alarm",
                            "nt_no_storage_space",
                            "move_to_district",
                            0.1f,
                            true,
                            NotificationStyle.Warning,
                            () => {
                                SingletonMonoBehaviour<CameraController>.Instance.MoveToBuilding(room.building);
                            },
                            "", ""
                        )
                    );
                }              
                timeSinceLastNotification = 0;
            } else {
                timeSinceLastNotification += TimeManager.deltaTime;
            }

            GetRoom().GetPresentEmployees()[i].CheckStats(out gotAssignmentFlag);
            
            return;
        }

        // For example, rate 0.5 and productivity 2 add 1 per unit of deltaTime. With deltaTime
        // 0.1, progress reaches 1 after about ten ticks and the item is finished on the next one.
        if(currentProductionProgress[i] < 1) {
            currentProductionProgress[i] += productionRoomData.productionRate * GetRoom().GetPresentEmployees()[i].GetEmployeeData().GetProductivity() * TimeManager.deltaTime;
        } else {
            ProductData producedProduct = ProductManager.Instance.GetProductData(productionRoomData.productionType);

            // A uniform value from Random.Range(0f, 1f) is compared with explodeChance, so a
            // chance of 0.25 explodes about one completion in four. The damage goes to this cell's
            // employee.
            if( producedProduct.explodeChance > 0 && Random.Range( 0f, 1f ) < producedProduct.explodeChance ) {
                GameobjectHelpers.AttachFx( room.gameObject, "Fx_explosion", 1 );
                AudioController.Play( "explosion" );

                var badEmployee = room.GetPresentEmployees()[i];
                badEmployee.fighter.Hit( new HitInfo( producedProduct.explosionDamage, null ) );
            }

            // Checked after the explosion hit. If the cell no longer holds a living employee, the
            // finished item is not stored, but progress is still reset.
            if(GetRoom().GetPresentEmployees().Count >= i + 1 && GetRoom().GetPresentEmployees()[i] != null && GetRoom().GetPresentEmployees()[i].GetEmployeeData().IsAlive()) {
                StoreProduct(i);
            }
            
            currentProductionProgress[i] = 0;
        }
                
        progressBar[i].SetProgress(currentProductionProgress[i]);
    }

    /// <summary>
    /// Adds one unit only when the cell's storage has room. Otherwise the item is dropped, but the
    /// storage check runs either way.
    /// </summary>
    private void StoreProduct(int i) {
        if(localStorage[i].GetAvailableStorageFor(productionRoomData.productionType) > 0) {
            StatisticsTracker.TrackEvent("produce_" + productionRoomData.productionType, 1, EventTrackingStrategy.Add);
            AudioController.Play("Produce", transform);
            localStorage[i].AddItem(productionRoomData.productionType, 1);
            GetRoom().GetPresentEmployees()[i].GainExperience("produce");
        }

        CheckLocalStorage(i);
    }

    /// <summary>
    /// Acts only when the cell has no room left for the product. It moves min(stored count,
    /// employee's free room for the type) into the employee's storage; for example, 6 stored with 4
    /// free moves 4 and leaves 2 in the cell.
    /// </summary>
    private void CheckLocalStorage(int i) {
        if(localStorage[i].GetAvailableStorageFor(productionRoomData.productionType) == 0) {
            Employee employee = GetRoom().GetPresentEmployees()[i];

            StorageModel employeeStorage = employee.GetStorage();
            int availableCount = Mathf.Min(localStorage[i].GetCount(productionRoomData.productionType), employeeStorage.GetAvailableStorageFor(productionRoomData.productionType));
            employeeStorage.AddItem(productionRoomData.productionType, availableCount);
            localStorage[i].RemoveItem(productionRoomData.productionType, availableCount);

            employee.TryClearStorage();
        }
    }
}
