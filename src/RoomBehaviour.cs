/*
 * Base for per-type room logic that sits on the same GameObject as a Room: it subscribes to the
 * room's events and offers virtual handlers for subclasses to override. Lock and unlock add and
 * remove the room from the building layout and keep the upgrade count statistic balanced, and
 * removal runs the lock path. By default delete is never available.
 */
using UnityEngine;
using System;
using Torretix.Input;

public class RoomBehaviour : MonoBehaviour
{
	protected Room room;

	/// <summary>
	/// Lifecycle events are subscribed here, while per-cell, lock and unlock events also follow enable and disable.
	/// </summary>
	protected virtual void Awake()
	{
		room = this.GetComponent<Room>();
		room.onRoomBuild += OnRoomBuild;
		room.onRoomUnlock += OnRoomUnlock;
		room.onRoomLock += OnRoomLock;
		room.onRoomRemove += OnRoomRemove;
	}

	protected virtual void OnEnable()
	{
		room.onEmployeeLeavesRoomCell += OnEmployeeLeavesRoomCell;
		room.onEmployeeReachedRoomCell += OnEmployeeReachedRoomCell;
		room.onEmployeeAssignesToRoomCell += OnEmployeeAssignesToRoomCell;
		room.onEmployeeDisassignesFromRoomCell += OnEmployeeDisassignesFromRoomCell;

		// Removing before adding leaves one subscription, since Awake has already added these
		// handlers before the first OnEnable; OnDisable drops them so a disabled behaviour ignores
		// authority changes.
		room.onRoomUnlock -= OnRoomUnlock;
		room.onRoomUnlock += OnRoomUnlock;
		room.onRoomLock -= OnRoomLock;
		room.onRoomLock += OnRoomLock;
	}

	protected virtual void OnDisable()
	{
		room.onEmployeeLeavesRoomCell -= OnEmployeeLeavesRoomCell;
		room.onEmployeeReachedRoomCell -= OnEmployeeReachedRoomCell;
		room.onEmployeeAssignesToRoomCell -= OnEmployeeAssignesToRoomCell;
		room.onEmployeeDisassignesFromRoomCell -= OnEmployeeDisassignesFromRoomCell;

		room.onRoomUnlock -= OnRoomUnlock;
		room.onRoomLock -= OnRoomLock;
	}

	public virtual ActionAvailability IsUpgradeAvailable() 
	{
		// A room with upgrade options reports INACCESSIBLE, not UNAVAILABLE, while it is foreign
		// or still under construction.
		if(room.GetRoomData().availabaleUpgrades.Count > 0) {
			if (room.building.fraction == 1 && !room.IsBuilding()) {
				return ActionAvailability.AVAILABLE;
			} else {
				return ActionAvailability.INACCESSIBLE;
			}
		}

		return ActionAvailability.UNAVAILABLE;
	}

	public virtual ActionAvailability IsDeleteAvailable() 
	{ 
		return ActionAvailability.UNAVAILABLE; 
	}

	public Room GetRoom()
	{
		return room;
	}


	protected virtual void OnEmployeeAssignesToRoomCell(int index) { }
	protected virtual void OnEmployeeReachedRoomCell(int index) { }
	protected virtual void OnEmployeeLeavesRoomCell(int index) { }
	protected virtual void OnEmployeeDisassignesFromRoomCell(int index) { }

	protected virtual void OnRoomBuild()
	{
		room.onRoomBuild -= OnRoomBuild;
	}

	protected virtual void OnRoomRemove()
	{
		room.onRoomRemove -= OnRoomRemove;
		// Removal reuses the lock cleanup, so the room leaves the layout and its upgrade stops
		// being counted.
		OnRoomLock();
	}

	protected virtual void OnRoomLock()
	{
		room.CleanupRoomCharacterConnections();
		
		room.building.layout.RemoveRoom(this);

		string upgradeKey = GetRoom().GetRoomData().currentUpgrade;
		if (!String.IsNullOrEmpty(upgradeKey))
			StatisticsTracker.TrackEvent("upgrades_" + upgradeKey + "_count", -1);
	}

	protected virtual void OnRoomUnlock()
	{
		room.building.layout.AddRoom(this);

		string upgradeKey = GetRoom().GetRoomData().currentUpgrade;
		if (!String.IsNullOrEmpty(upgradeKey))
			StatisticsTracker.TrackEvent("upgrades_" + upgradeKey + "_count", 1);
	}
}
