/*
 * Describes one planned delivery: the amount of each item type, the building to load at and the
 * building to unload at. Creating it registers the load with the source building's storage
 * manager.
 */
using UnityEngine;

[System.Serializable]
public class Delivery
{
    public int[] plannedLoad;
    public Building loadBuilding;
    public Building unloadBuilding;
    public Delivery(int[] load, Building storage, Building dealer)
    {
        plannedLoad = load;
        loadBuilding = storage;
        loadBuilding.storageManager.RegisterPlannedTransaction(load);
        unloadBuilding = dealer;
    }
}
