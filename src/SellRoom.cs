/*
 * Runs a selling room. Employees bring products into per-cell local storages, and once a junkie
 * has reached the room, the employee at a cell sells one unit at a time. The product price is
 * earned only for fraction-1 buildings. The junkie reference, arrival flag and current sell type
 * are shared by all cells. Progress values, bars, storages and the two-second animation lock are
 * per cell. When a cell's storage is empty, the employee is sent to refill, and junkie numbers are
 * rechecked through the building's character manager whenever assignment, presence, lock or
 * upgrade state changes.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using System.Collections;
using Rewired;
using System;
using Torretix.Input;

[Serializable]
public class SellRoomData : RoomData {
    /// <summary>
    /// Sale progress per unit of time and of employee productivity.
    /// </summary>
    public float sellability;
    public int junkieCount;
    /// <summary>
    /// Defaults to indices 0 to 3. Where these indices are used in StorageRoom, index i stands for
    /// StoragableType i + 1, and the order decides which type is fetched first.
    /// </summary>
    public int[] sellOrder = {0, 1, 2, 3};
    /// <summary>
    /// Per-index flags; StorageRoom only hands a type to an employee when its flag is true.
    /// </summary>
    public bool[] sellSetup = { true, true, true, true };

    public string storageViewConfigName;

    [JsonIgnore]
    public StorageViewSettings storageViewConfig => Database<StorageViewSettings>.GetInstance().GetItem(storageViewConfigName);

    public override void SetupComponents(Room r) {
        r.gameObject.AddComponent<SellRoom>();
    }

    /// <summary>
    /// After the base clone, both sell arrays on the clone are replaced with the results of
    /// HelperClass.CloneArray.
    /// </summary>
    public override Settings Clone() {
        var clone = base.Clone() as SellRoomData;
        clone.sellOrder = HelperClass.CloneArray(sellOrder);
        clone.sellSetup = HelperClass.CloneArray(sellSetup);
        return clone;
    }
}

public class SellRoom : RoomBehaviour {

	private SlicedProgressBar[] progressBar;
	private StorageModel[] localStorage;
    private StorageView[] storageView;
	private float[] currentSellProgress;
    private float[] currentPassiveSellProgress;
    /// <summary>
    /// True for two seconds after a sale; during that time Sell does nothing for that cell.
    /// </summary>
    private bool[] isSellingAnimationPlaying;

	/// <summary>
	/// Only one junkie is served at a time for the whole room.
	/// </summary>
	public Junkie junkie;
	private bool junkieReachedTarget;
	/// <summary>
	/// Empty means no product has been chosen yet; the first Sell tick with an arrived junkie picks
	/// one before any progress starts.
	/// </summary>
	private StoragableType currentSellType;
    private bool gotAssignmentFlag;
    private Employee seller;

    public SellRoomData sellRoomData => GetRoom().GetRoomData() as SellRoomData;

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
    /// Unlike the other rooms, bars are not toggled here; Sell shows them only while a sale is in
    /// progress.
    /// </summary>
    private void Update() {
        if(!GetRoom().IsBuilding()) {
            for(int i = 0; i < sellRoomData.size; i++) {
                if(GetRoom().HasEmployeePresent(i)) {
                    Sell(i);
                }
            }
        }
    }
	
	protected override void OnRoomBuild() {
		base.OnRoomBuild();

        currentSellProgress = new float[sellRoomData.size];
        currentPassiveSellProgress = new float[sellRoomData.size];
        progressBar = new SlicedProgressBar[sellRoomData.size];
        localStorage = new StorageModel[sellRoomData.size];
        storageView = new StorageView[sellRoomData.size];
        isSellingAnimationPlaying = new bool[sellRoomData.size];

        for(int i = 0; i < sellRoomData.size; i++) {
            progressBar[i] = GameobjectHelpers.AttachGameObject(GetRoom().GetRoomCell(i).gameObject, "progressBar").GetComponentInChildren<SlicedProgressBar>();
            progressBar[i].transform.localPosition = Vector3.up * .16f;
            progressBar[i].Setup(new Vector2(32f, 3f), Color.white);
            // Bars start hidden.
            progressBar[i].gameObject.SetActive(false);

            localStorage[i] = new StorageModel(sellRoomData.storageViewConfig.storageModelSettings);
            storageView[i] = new StorageView(sellRoomData.storageViewConfig, localStorage[i], GetRoom().GetRoomCell(i).gameObject);
        }
	}
    
    /// <summary>
    /// For each of the four types, moves min(cell free room, carried count) from the employee into
    /// the cell. For example, carrying 5 with room for 3 leaves 2 with the employee.
    /// </summary>
    protected override void OnEmployeeReachedRoomCell(int index) {
        base.OnEmployeeReachedRoomCell(index);
        room.building.characterManager.CheckJunkieQuantity();
        Employee employee = GetRoom().GetPresentEmployees()[index];
        StorageModel employeeStorage = employee.GetStorage();

        if(employeeStorage.GetTotalCount() > 0) {
            for(int i = 0; i < 4; i++) {
                StoragableType type = (StoragableType)(i + 1);
                int availableCount = Mathf.Min(localStorage[index].GetAvailableStorageFor(type), employeeStorage.GetCount(type));

                employeeStorage.RemoveItem(type, availableCount);
                localStorage[index].AddItem(type, availableCount);
            }
        }
        
        GetRoom().GetPresentEmployees()[index].SetEmployeeState(CharacterState.Assigned);
    }

    /// <summary>
    /// Sums the productivity of assigned, non-null employees and multiplies by sellability.
    /// </summary>
    public float GetTotalSellability(int i) {
        float productivity = 0f;
        foreach(var employee in GetRoom().GetAssignedEmployees()) {
            if(employee) {
                productivity += employee.GetEmployeeData().GetProductivity();
            }
        }
        return productivity * sellRoomData.sellability;
    }

    /// <summary>
    /// Ignored when no junkie is set, so an arrival only counts for the current junkie.
    /// </summary>
    public void OnJunkieReachedRoom() {
        if(junkie){
            junkieReachedTarget = true;
        }
    }

    /// <summary>
    /// Drops the junkie, clears the arrival flag and resets the sale progress of cell 0 only.
    /// </summary>
    public void ResetJunkiePresence() {
        junkie = null;
        junkieReachedTarget = false;
        currentSellProgress[0] = 0;
    }

    /// <summary>
    /// A point 0.1 units in the negative x direction from cell 0's character position.
    /// </summary>
    public Vector3 SellSpot() {
        return GetRoom().GetRoomCell(0).CharacterPosition() - Vector3.right * 0.1f;
    }

    protected override void OnEmployeeAssignesToRoomCell(int index) {
        base.OnEmployeeAssignesToRoomCell(index);
        room.building.characterManager.CheckJunkieQuantity();
    }

    /// <summary>
    /// If a junkie is being served, the cell's sale is cancelled: the bar is hidden, both progress
    /// values are zeroed, and the junkie is told the dealer left before the reference is dropped.
    /// </summary>
    protected override void OnEmployeeDisassignesFromRoomCell(int index) {
        base.OnEmployeeDisassignesFromRoomCell(index);
        if(junkie) {
            progressBar[index].gameObject.SetActive(false);
            junkieReachedTarget = false;
            currentSellProgress[index] = 0;
            currentPassiveSellProgress[index] = 0;
            junkie.OnDealerLeavesRoom();
            junkie = null;
        }
        room.building.characterManager.CheckJunkieQuantity();
    }

    /// <summary>
    /// Holds the cell's animation flag for two seconds via WaitForSeconds, which follows
    /// Time.timeScale, and blocks further sales there during that time.
    /// </summary>
    private IEnumerator SellCoroutine(int i) {
        isSellingAnimationPlaying[i] = true;
        
        yield return new WaitForSeconds(2f);

        isSellingAnimationPlaying[i] = false;
    }

    /// <summary>
    /// Per-frame sale for cell i. With stock and an arrived junkie, progress rises by productivity
    /// × sellability × deltaTime until it reaches 1, and the next tick completes the sale. Without
    /// a junkie, the employee's stats are checked. With an empty cell, the employee is sent to
    /// refill.
    /// </summary>
    private void Sell(int i) {

        seller = GetRoom().GetPresentEmployees()[i];
        if ( !isSellingAnimationPlaying[i] ) {
            if( localStorage[ i ].GetTotalCount() > 0 ) {

                if( junkie && junkieReachedTarget ) {

                    // When currentSellType is Empty, control falls to the else branch, which only
                    // selects a type. A sale therefore needs one tick to choose its type before
                    // progress begins.
                    if( currentSellType != StoragableType.Empty && currentSellProgress[ i ] < 1 ) {

                        progressBar[ i ].gameObject.SetActive( true );
                        currentSellProgress[ i ] += seller.GetEmployeeData().GetProductivity() * sellRoomData.sellability * TimeManager.deltaTime;
                        progressBar[ i ].SetProgress( currentSellProgress[ i ] );

                    } else {

                        progressBar[ i ].gameObject.SetActive( false );
                        if( currentSellType != StoragableType.Empty ) {
                            StoragableType productID = currentSellType;

                            int productPrice;
                            productPrice = ProductManager.Instance.GetProductData( currentSellType ).productPrice;

                            // Money, statistics, the floating "+price" text and the navigation bar
                            // update only for fraction-1 buildings. The animation, experience and
                            // the junkie's purchase happen for any building.
                            if( room.building.fraction == 1 ) {
                                Wallet.Instance.TryProcessTransaction( productPrice );
                                StatisticsTracker.TrackEvent( $"sell_{productID}", 1, EventTrackingStrategy.Add );
                                StatisticsTracker.TrackEvent( $"sell_any", 1, EventTrackingStrategy.Add );
                                NotificationManager.ShowNotification( "+" + productPrice, transform.position, Color.green );
                                SingletonMonoBehaviour<NavigationBar>.Instance.OnProductSell( room.building, productPrice );
                            }

                            seller.GetComponent<Character2dAnimator>().Trigger( "Sell" );
                            seller.GainExperience( "sell" );

                            // The two-second lock starts before the unit is removed and keeps this
                            // cell from selling again immediately.
                            StartCoroutine( SellCoroutine( i ) );

                            localStorage[ i ].RemoveItem( currentSellType, 1 );
                            currentSellType = StoragableType.Empty;
                            junkie.Buy( productID );
                            junkie = null;
                            junkieReachedTarget = false;
                            currentSellProgress[ i ] = 0;
                        }

                        // Picks the next type from any non-empty cell of local storage. If there
                        // is none, the value stays as it was, which after a sale is Empty.
                        StorageCell unemptyCell = localStorage[ i ].GetUnemptyCell();
                        if( unemptyCell != null ) {
                            currentSellType = unemptyCell.itemType;
                        }
                    }
                } else {
                    seller.CheckStats(out gotAssignmentFlag);
                }

            } else {
                // Refills when CheckStats returns true or its out flag comes back false;
                // SetRoomReq hands this room's data to the employee before the fetch.
                if(seller.CheckStats(out gotAssignmentFlag) || !gotAssignmentFlag) {
                    if(seller != null){
                        seller.SetRoomReq(sellRoomData);
                        seller.TryFullfillStorage();
                    }
                }
			}
		}
	}

    /// <summary>
    /// True when cell i holds nothing.
    /// </summary>
    public bool CheckStorageBeforeGoingBack(int i) {
        return localStorage[i].GetTotalCount() == 0;
    }

    /// <summary>
    /// Unlock subscribes to OnUpgradeChanged and lock unsubscribes, so the two must stay paired to
    /// avoid duplicate or leftover handlers.
    /// </summary>
    protected override void OnRoomLock() {
        base.OnRoomLock();
        room.building.characterManager.CheckJunkieQuantity();
        sellRoomData.OnUpgradeChanged -= OnUpgradeChanged;
    }

    protected void OnUpgradeChanged(List<string> added, List<string> removed) {
        room.building.characterManager.CheckJunkieQuantity();
    }

    protected override void OnRoomUnlock() {
        base.OnRoomUnlock();
        sellRoomData.OnUpgradeChanged += OnUpgradeChanged;
    }
}
