/*
 * Drives one delivery truck through a cycle. When idle and empty it asks TruckManager for a
 * Delivery, drives to the source building and loads the planned amounts. It then drives to the
 * destination, unloads and returns to Idle. Movement belongs to TruckView: this class calls
 * MoveTo, which sets the state to Moving, and subscribes StartLoading or StartUnloading to the
 * view's OnTargetReached. Those handlers switch the state to Loading or Unloading. Any step that
 * finds the delivery missing, or a building's fraction other than 1, drops the delivery and
 * returns to Idle, mostly also emptying the storage.
 */
using UnityEngine;
using Newtonsoft.Json;

#pragma warning disable 0414

[System.Serializable]
public class DeliveryTruck : Truck
{
    /// <summary>
    /// Taken from TruckManager.GetNewTruckId for every created or cloned truck; DeliveryBehaviour
    /// uses its negation as the sprite sorting order.
    /// </summary>
    public int id;
    public int price;
    public int salary;

    public string storageViewConfigName;

	[JsonIgnore]
    private StorageModel storage;
    public DeliverySettings deliverySettings;

    [JsonIgnore]
    public StorageViewSettings storageViewConfig
    {
        get
        {
            // Looked up in the StorageViewSettings database on every read; it also supplies the
            // storage model settings whenever a storage is created.
            return Database<StorageViewSettings>.GetInstance().GetItem(storageViewConfigName);
        }
    }

    const bool fillBarIfHasSpace = false;

    [JsonIgnore]
    public Delivery currentDelivery;


    /// <summary>
    /// The base copy is shallow, so the storage, delivery settings and delivery are replaced with
    /// fresh objects and the new truck starts Locked.
    /// </summary>
    public override Truck CreateInstanceFromPreset()
    {
        DeliveryTruck truck = base.CreateInstanceFromPreset() as DeliveryTruck;
        truck.id = TruckManager.Instance.GetNewTruckId();
        truck.state = TruckState.Locked;
        truck.storage = new StorageModel(truck.storageViewConfig.storageModelSettings);
        truck.deliverySettings = new DeliverySettings();
        truck.currentDelivery = null;
        return truck;    
    }

    public override Settings Clone()
    {
        // Gives the copy the same fresh id, storage and settings as CreateInstanceFromPreset, but
        // keeps the copied state instead of setting Locked.
        DeliveryTruck newTruck = base.Clone() as DeliveryTruck;
        newTruck.id = TruckManager.Instance.GetNewTruckId();
        newTruck.storage = new StorageModel(newTruck.storageViewConfig.storageModelSettings);
        newTruck.deliverySettings = new DeliverySettings();
        newTruck.currentDelivery = null;
        return newTruck;
    }

    public StorageModel GetCurrentStorage()
    {
        return storage;
    }

    public override void Update()
    {
        // Called each frame by TruckView.Update; Moving has no case because the view moves the
        // truck and raises OnTargetReached on arrival.
        switch (state) 
        {
            case TruckState.Locked:
                truckView.SetOutdoorSorting(false);
                break;
            case TruckState.Idle:
                IdleUpdate();
                break;
            case TruckState.Loading:
                LoadUpdate();
                break;
            case TruckState.Unloading:
                UnloadUpdate();
                break;
        }
    }

    public void ResetCurrentDelivery()
    {
        // Any cargo still aboard is discarded. Removing a handler that was never added does
        // nothing, so both arrival handlers can be detached whichever one is pending.
        storage.Clean();
        truckView.OnTargetReached -= StartUnloading;
        truckView.OnTargetReached -= StartLoading;
        currentDelivery = null;
        state = TruckState.Idle;
    }

    float GetDeliveryPoint(Building d)
    {
        // Stops 0.4 units left of the building's first layout cell; a cell at x = 3.0 gives a
        // target of 2.6.
        return d.layout.GetFirstCell().transform.position.x - 0.4f;
    }

    private void IdleUpdate()
    {
        if (storage.GetTotalCount() == 0) // moving to loading / searching delivery
        { // empty
            // MoveTo switches the state to Moving, so this branch runs once per assignment rather
            // than subscribing again every frame. With no delivery available the truck stays Idle
            // and asks again next frame.
            currentDelivery = TruckManager.Instance.GetDelivery(this);
            if (currentDelivery != null)
            {
                truckView.MoveTo(GetDeliveryPoint(currentDelivery.loadBuilding));
                truckView.OnTargetReached += StartLoading;
            }
        }
        else // moving to unloading 
        { // have stuff
            // A truck still carrying cargo heads to its destination only if that building's
            // fraction is 1; otherwise the cargo is dropped and the next frame looks for new work.
            if (currentDelivery != null && currentDelivery.unloadBuilding.fraction == 1)
            {
                truckView.MoveTo(GetDeliveryPoint(currentDelivery.unloadBuilding));
                truckView.OnTargetReached += StartUnloading;
            }
            else // lose delivery, try reroute
            {
                ResetCurrentDelivery();
            }
        }
    }

    void UnloadUpdate()
    {
        if (currentDelivery != null && currentDelivery.unloadBuilding.fraction == 1)
        {
            foreach (StorageCell cell in storage.cells)
            {
                // Planned item types start at 1, since index i maps to type i + 1, so cells whose
                // item type is 0 are skipped.
                if (cell.itemType != 0)
                {
                    // Moves only what the destination has room for. With 7 items and space for 5,
                    // it moves 5 and leaves 2, which the ResetCurrentDelivery below discards.
                    int unloaded = Mathf.Min(cell.GetItemCount(), currentDelivery.unloadBuilding.storageManager.GetAvailableSpace(cell.itemType));
                    currentDelivery.unloadBuilding.storageManager.TryAddItem(cell.itemType, unloaded);
                    cell.UpdateQuantity(cell.GetItemCount()-unloaded);
                } 
            }
            ResetCurrentDelivery();
        }
        else
        {
            ResetCurrentDelivery();
        }
    }

    void LoadUpdate()
    {
        if (currentDelivery != null && currentDelivery.loadBuilding.fraction == 1 && currentDelivery.unloadBuilding.fraction == 1)
        {
            bool completeLoad = true;
            for (int i = 0; i < currentDelivery.plannedLoad.Length; i++)
            {
                if (currentDelivery.plannedLoad[i] > 0)
                {
                    var item = (StoragableType)(i + 1);
                    // Takes the least of the free space, the amount still missing from the plan
                    // and the source's raw count. With a plan of 10, 4 already aboard, space for 8
                    // and 5 at the source, min(min(8, 6), 5) = 5.
                    int loadAmount = Mathf.Min(Mathf.Min(storage.GetAvailableStorageFor(item), currentDelivery.plannedLoad[i] - storage.GetCount(item)), currentDelivery.loadBuilding.storageManager.GetRawCount(item));
                    bool retrieved = currentDelivery.loadBuilding.storageManager.TryGetReservedItem(item, loadAmount);
                    if (retrieved)
                    {
                        storage.AddItem(item, loadAmount);
                    }
                    else
                    { // might happen if tried to load before any other delivery could be returned
                        Debug.Log("Couldnt get reserved item, leaving with everything we have");
                        // We could progress even if some of the resources are missing.
                        if (storage.GetCount(item) == 0)
                        {
                            // Nothing of this type was loaded: back to Idle with an empty storage,
                            // where IdleUpdate will request a new delivery.
                            state = TruckState.Idle;
                            storage.Clean();
                            return;
                        }
                        else
                        {
                            // Some of this type is aboard, so the remaining types are skipped;
                            // completeLoad then reflects only the types checked before this one.
                            break;
                        }
                    }

                    // Any shortfall keeps the truck in Loading, so LoadUpdate runs again next
                    // frame and tops up from whatever the source then holds.
                    if (currentDelivery.plannedLoad[i] > storage.GetCount(item))
                    {
                        completeLoad = false;
                    }
                }
            }
            if (completeLoad)
            {
                truckView.MoveTo(GetDeliveryPoint(currentDelivery.unloadBuilding));
                truckView.OnTargetReached += StartUnloading;
                state = TruckState.Moving;
            }
        }
        else
        {
            ResetCurrentDelivery();
        }
    }

    private void StartUnloading()
    {
        if (currentDelivery != null && currentDelivery.unloadBuilding.fraction == 1)
        {
            AudioController.Play("Unload", truckView.transform);
            truckView.OnTargetReached -= StartUnloading;
            state = TruckState.Unloading;
        }
        else
        {
            // The destination is no longer valid: the cargo is discarded and the truck returns to
            // Idle to look for new work.
            currentDelivery = null;
            state = TruckState.Idle;
            storage.Clean();
        }
    }

    private void StartLoading()
    {
        if (currentDelivery != null && currentDelivery.loadBuilding.fraction == 1 && currentDelivery.unloadBuilding.fraction == 1)
        {
            AudioController.Play("Load", truckView.transform);
            truckView.OnTargetReached -= StartLoading;
            state = TruckState.Loading;
        }
        else
        {
            currentDelivery = null;
            state = TruckState.Idle;
            storage.Clean();
        }
    }
}
#pragma warning restore 0414
