/*
 * Links a garage room to TruckManager and to a parked truck. When the room is built with
 * spawnsTruck set and the data not yet unlocked, OnRoomBuild creates a truck at the room and
 * subscribes to the building's authority changes. The first OnRoomUnlock marks the data unlocked
 * and drives that truck out. Unlock and lock add and remove the garage in TruckManager, and
 * removal drops the authority subscription. SpawnTruck creates an extra truck on demand and sends
 * it straight to the basepoint.
 */
using UnityEngine;
using Torretix.Input;

public class GarageRoom : RoomBehaviour
{
    /// <summary>
    /// Truck created in OnRoomBuild. OnRoomUnlock and ChangeTruckFraction use it.
    /// </summary>
    Truck truck;

    public GarageRoomData garageRoomData{ get { return GetRoom().GetRoomData() as GarageRoomData; } }


    public override ActionAvailability IsDeleteAvailable()
    {
        if (!LockManager.Instance.GetLockState ("FuncMutable")) 
			return ActionAvailability.UNAVAILABLE;
        
        bool authority = room.building.fraction == (int)FractionName.Player;

        // Deletion must leave enough truck slots for the active trucks. For example, 5 slots minus
        // this garage's 2 is 3, and 3 active trucks give 3 >= 3, so deletion is allowed.
        if (authority && TruckManager.Instance.truckSlots - garageRoomData.truckSlots >= TruckManager.Instance.GetActiveTrucks().Count && !room.IsBuilding())
        {
            return ActionAvailability.AVAILABLE;
        }

        return ActionAvailability.INACCESSIBLE;
    }


    protected override void OnRoomUnlock()
    {
        base.OnRoomUnlock();
        // The unlocked flag lives in the room data, so the parked truck leaves the garage only
        // once for that data.
        if (!garageRoomData.unlocked)
        {
            garageRoomData.unlocked = true;

            //Truck gets "out" of the garage
            if (garageRoomData.spawnsTruck)
            { 
                truck.truckView.transform.parent = Location.Instance.transform;
                truck.state = TruckState.Idle;
                truck.truckView.MoveToBasepoint(GetRoom().building.layout.GetFirstCell().transform.position.x - 0.4f);
            }
        }

        TruckManager.Instance.AddGarageRoom(this);
    }

    protected override void OnRoomLock()
    {
        base.OnRoomLock();
        TruckManager.Instance.RemoveGarageRoom(this);
    }

    protected override void OnRoomBuild()
    {
        base.OnRoomBuild();
        if (garageRoomData.spawnsTruck && !garageRoomData.unlocked)
        {
            truck = TruckManager.Instance.CreateTruck(garageRoomData.truckName[Random.Range(0, garageRoomData.truckName.Length)], GetRoom().building.fraction);
            truck.truckView.transform.position = transform.position + Vector3.zero - Vector3.up * 0.18f;
            room.building.OnAuthorityChanged += ChangeTruckFraction;
        }
        
    }

    public TruckView SpawnTruck(DeliveryTruck spawnTruck)
    {
        Truck truck = TruckManager.Instance.CreateTruck(spawnTruck.key, GetRoom().building.fraction);
        truck.truckView.transform.position = transform.position + Vector3.zero - Vector3.up * 0.18f;
        truck.truckView.GetTruck().state = TruckState.Idle;
        truck.truckView.MoveToBasepoint(GetRoom().building.layout.GetFirstCell().transform.position.x - 0.4f);
        return truck.truckView;
    }

    protected override void OnRoomRemove()
    {
        base.OnRoomRemove();
        room.building.OnAuthorityChanged -= ChangeTruckFraction;
    }

    private void ChangeTruckFraction()
    {
        truck.fraction = room.building.fraction;
        NavigationBar.Instance.CaptureTruck(truck.truckView);
    }
}
