/*
 * Allows an electricity room to be deleted only if the building could still cover its consumption
 * without this room's slots.
 */
using Torretix.Input;
using UnityEngine;

public class ElectricityRoom : RoomBehaviour
{
    public ElectricityRoomData electricityRoomData{ get { return room.GetRoomData() as ElectricityRoomData; } }

    public override ActionAvailability IsDeleteAvailable()
    {
        if (!LockManager.Instance.GetLockState("FuncMutable")) return ActionAvailability.UNAVAILABLE;

        bool authority = room.building.fraction == (int)FractionName.Player;

        int electricityConsumption = room.building.resourceManager.GetElectricityConsumption();
        int electricityCapacity = room.building.resourceManager.GetElectricityCapacity();

        // This is the capacity left if this room were gone. For example, capacity 10, slots 4 and
        // consumption 7 give 6, which is below 7, so deletion is inaccessible.
        int electricityCapacityWithout = electricityCapacity - electricityRoomData.electricitySlots;

        if (authority && electricityCapacityWithout >= electricityConsumption && !room.IsBuilding())
        {
            return ActionAvailability.AVAILABLE;
        }
		
		return ActionAvailability.INACCESSIBLE;
    }
	
}
