/*
 * Computes a building's electricity budget. Capacity is initialElectricity, read once at
 * construction, plus the slots of every ElectricityRoom, summed again on each call. Consumption
 * sums electricityConsumption over all rooms.
 */
using UnityEngine;

public class ResourcesManager
{
    private int initialCapacity;

    private int capacity;
    private int consumption;

    private Building building;

    public ResourcesManager(Building b)
    {
        building = b;
        initialCapacity = building.buildingSettings.initialElectricity;
    }

    public int GetElectricityCapacity()
    {
        capacity = 0;
        foreach (var electricityRoom in building.layout.GetRooms<ElectricityRoom>())
        {
            capacity += electricityRoom.electricityRoomData.electricitySlots;
        }
        return initialCapacity + capacity;
    }

    public int GetElectricityConsumption()
    {
        consumption = 0;
        foreach (var room in building.layout.rooms)
        { 
            consumption += room.GetRoomData().electricityConsumption;
        }
        return consumption;
    }

    /// <summary>
    /// Clamped at zero: a capacity of 10 with a consumption of 13 gives 0 rather than -3.
    /// </summary>
    public int GetElectricityFreeSlots()
    {
        var available = GetElectricityCapacity() - GetElectricityConsumption();
        return available > 0 ? available : 0;
    }
}
