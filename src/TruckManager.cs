/*
 * Owns delivery trucks and their views. It rebuilds trucks from save data, sums garage truck
 * slots, chooses each truck's next delivery and pays truck salaries on a scheduled event. Delivery
 * choice works over four storable types. For each type it finds the sell-room building with the
 * least stock, counting goods already on their way, and the player building without a sell room
 * that holds the most. It picks the type with the largest gap between them. If that gives nothing
 * usable, a second pass lets sell-room buildings act as sources with half their stock. The
 * constructor sets the static Instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TruckManager
{
    public static TruckManager Instance;

    /// <summary>
    /// Only DeliveryTruck instances are registered here. Other Truck types made by CreateTruck are
    /// not tracked.
    /// </summary>
    private Dictionary<DeliveryTruck, TruckView> deliveryTruckViews;

    private const int MIN_LOAD_FOR_DELIVERY = 1; // don't send trucks for such small deliveries
    /// <summary>
    /// Array index j stands for StoragableType j + 1.
    /// </summary>
    private const int PROD_TYPES_COUNT = 4;

    /// <summary>
    /// Starts at 0 for each manager, so GetNewTruckId returns 2, 4, 6 and so on.
    /// </summary>
    private int truckTop;

    private List<GarageRoom> cachedGarageRooms = new List<GarageRoom>();

    public TruckManager(List<TruckSaveData> data = null)
    {
        Instance = this;

        deliveryTruckViews = new Dictionary<DeliveryTruck, TruckView>();
        
        if (data != null && data.Count > 0)
        {
            foreach (TruckSaveData truckSD in data)
            {
                // Restored trucks take x from the save, keep the prefab's y and z, and are forced
                // to Idle.
                var truck = CreateTruck(truckSD.truck.Clone() as Truck);
                truck.truckView.transform.position =
                    new Vector3(truckSD.pos, truck.truckView.transform.position.y, truck.truckView.transform.position.z);
                truck.state = TruckState.Idle;
            }
        }

        TimeManager.ScheduleEvent(new ScheduledEvent(TimeSpan.FromDays(1), PaySallary, true));
    }

    /// <summary>
    /// Summed again on every read from the cached garage rooms. With no garages it is 0.
    /// </summary>
    public int truckSlots
    {
        get
        {
            int totalSlots = 0;
            for (int i = 0; i < cachedGarageRooms.Count; i++)
            {
                totalSlots += cachedGarageRooms[i].garageRoomData.truckSlots;
            }

            return totalSlots;
        }
    }

    /// <summary>
    /// A room that is already cached is not added a second time.
    /// </summary>
    public void AddGarageRoom(GarageRoom garageRoom)
    {
        if(!cachedGarageRooms.Contains(garageRoom))
            cachedGarageRooms.Add(garageRoom);
    }

    public void RemoveGarageRoom(GarageRoom garageRoom)
    {
        if(cachedGarageRooms.Contains(garageRoom))
            cachedGarageRooms.Remove(garageRoom);
    }

    public List<TruckSaveData> GetPersistentData()
    {
        var l = new List<TruckSaveData>();

        foreach (DeliveryTruck truck in deliveryTruckViews.Keys)
        {
            l.Add(new TruckSaveData(truck, deliveryTruckViews[truck].transform.position.x));
        }

        return l;
    }

    public int GetNewTruckId()
    {
        truckTop += 2;
        return truckTop;
    }

    public Dictionary<DeliveryTruck, TruckView> GetDeliveryTruckViews()
    {
        return this.deliveryTruckViews;
    }


    public Delivery GetDelivery(DeliveryTruck t)
    {
        return GetAutoDelivery(t, t.deliverySettings.sourceBuildings, t.deliverySettings.destinationBuildings, t.deliverySettings.loadType);
    }

    public List<DeliveryTruck> GetActiveTrucks()
    {
        var active = new List<DeliveryTruck>();
        foreach (DeliveryTruck t in deliveryTruckViews.Keys)
        {
            if (t.state != TruckState.Idle)
            {
                active.Add(t);
            }
        }

        return active;
    }

    public int GetActiveTrucksCount()
    {
        var count = 0;
        foreach (var pair in deliveryTruckViews)
        {
            DeliveryTruck truck = pair.Key;
            if (truck.state != TruckState.Idle)
            {
                count++;
            }
        }

        return count;
    }

    /// <summary>
    /// Removes only the dictionary entry. The view object is left as it is.
    /// </summary>
    public void RemoveDeliveryTruck(DeliveryTruck truck)
    {
        if (deliveryTruckViews.ContainsKey(truck))
        {
            deliveryTruckViews.Remove(truck);
        }
    }

    private Delivery GetAutoDelivery(
        DeliveryTruck t, 
        List<int> _srcBuildings, 
        List<int> _dstBuildings, 
        bool[] loadType)
    {
        // ========================================================
        // Get building lists
        List<Building> srcBuildings = Location.Instance.layout.GetSrcBuildings();
        // Destinations are every building with a SellRoom, of any fraction. Sources are Player
        // buildings.
        List<Building> dstBuildings = Location.Instance.layout.GetBuildings(b => b.layout.GetRoomCount<SellRoom>() > 0);
        // ========================================================


        if (srcBuildings.Count > 0 && dstBuildings.Count > 0)
        {
            // ========================================================
            // Get optimal destinations
            int[] minAmounts = new int[PROD_TYPES_COUNT];
            for (int i = 0; i < PROD_TYPES_COUNT; i++)
            {
                // Starts at MaxValue so the first destination that accepts goods always wins.
                minAmounts[i] = int.MaxValue;
            }

            Building[] minDsts = new Building[PROD_TYPES_COUNT];

            foreach (Building building in dstBuildings)
            {
                for (int j = 0; j < PROD_TYPES_COUNT; j++)
                {
                    int amt = building.storageManager.GetCount((StoragableType) (j + 1));
                    
                    // Counts goods of every type already on their way to this building. A stock of
                    // 5 with 3 inbound ranks as 8, and free space of 2 minus those 3 inbound rules
                    // the building out.
                    int existingDeliveryTo = GetExistingDeliveryTo(building);
                    amt += existingDeliveryTo;

                    // The strict < lets an earlier building win a tie.
                    if (amt < minAmounts[j] &&
                        building.storageManager.GetAvailableSpace((StoragableType) (j + 1)) - existingDeliveryTo > 0)
                    {
                        minAmounts[j] = amt;
                        minDsts[j] = building;
                    }
                }
            }
            // ========================================================


            // ========================================================
            // Get optimal sources
            int[] maxAmounts = new int[PROD_TYPES_COUNT];
            Building[] maxSrcs = new Building[PROD_TYPES_COUNT];

            // In the first pass, player buildings that have a sell room are not used as sources.
            List<Building> buildingsWithoutSellRoom = new List<Building>();
            foreach (var b in srcBuildings)
            {
                if (b.layout.GetRoomCount<SellRoom>() == 0)
                {
                    buildingsWithoutSellRoom.Add(b);
                }
            }
            
            // maxAmounts starts at 0 and the test is strict, so a source needs stock above 0, and
            // maxSrcs[j] stays null otherwise.
            foreach (Building building in buildingsWithoutSellRoom)
            {
                for (int j = 0; j < PROD_TYPES_COUNT; j++)
                {
                    int amt = building.storageManager.GetCount((StoragableType) (j + 1));
                    if (amt > maxAmounts[j])
                    {
                        maxAmounts[j] = amt;
                        maxSrcs[j] = building;
                    }
                }
            }
            // ========================================================

            // ========================================================
            // use source with the largest shortage
            int k = -1;
            int max = int.MinValue;
            int c = 0;

            // With a source stock of 10 against a destination stock of 2, the gap is 8; a type at
            // 4 against 0 has a gap of 4, so the first type is picked. A type with no destination
            // keeps minAmounts at MaxValue, which gives a strongly negative gap.
            for (int j = 0; j < PROD_TYPES_COUNT; j++)
            {
                if (loadType[j] && maxAmounts[j] >= MIN_LOAD_FOR_DELIVERY)
                {
                    c = maxAmounts[j] - minAmounts[j];

                    if (c > max)
                    {
                        max = c;
                        k = j;
                    }
                }
            }

            if (k > -1)
            {
                // If the chosen type has no destination, the next-best type is not tried and the
                // second pass runs instead.
                if (minDsts[k] != null)
                {
                    // load as much as possible when maximum
                    int[] singleProd = new int[PROD_TYPES_COUNT];
                    // The load is the least of the truck's free space, the source stock and the
                    // destination's free space. With 20, 12 and 8 it is 8.
                    singleProd[k] = Mathf.Min(t.GetCurrentStorage().GetFreeSpace(),
                        Mathf.Min(maxAmounts[k], minDsts[k].storageManager.GetAvailableSpace((StoragableType) (k + 1))));
                    return new Delivery(singleProd, maxSrcs[k], minDsts[k]);
                }
            }

            // adjust max buildings for trucks
            for (int j = 0; j < PROD_TYPES_COUNT; j++)
            {
                // Half of each sell building's stock, rounded down so 7 becomes 3, replaces a
                // first-pass source only when it is strictly larger. Index 0 and the loop from
                // index 1 together cover every destination building.
                int halfStock = Mathf.FloorToInt(dstBuildings[0].storageManager.GetCount((StoragableType) (j + 1)) * 0.5f);
                if (halfStock > maxAmounts[j])
                {
                    maxAmounts[j] = halfStock;
                    maxSrcs[j] = dstBuildings[0];
                }
            }

            for (int i = 1; i < dstBuildings.Count; i++)
            {
                for (int j = 0; j < PROD_TYPES_COUNT; j++)
                {
                    int halfStock = Mathf.FloorToInt(dstBuildings[i].storageManager.GetCount((StoragableType) (j + 1)) * 0.5f);
                    if (halfStock > maxAmounts[j])
                    {
                        maxAmounts[j] = halfStock;
                        maxSrcs[j] = dstBuildings[i];
                    }
                }
            }

            k = -1;
            max = int.MinValue;
            c = 0;

            for (int j = 0; j < PROD_TYPES_COUNT; j++)
            {
                // The second pass also needs a destination that exists and is not the source
                // itself, and c > 0 requires the source to hold more than the destination.
                if (loadType[j] && maxAmounts[j] >= MIN_LOAD_FOR_DELIVERY && maxSrcs[j] != minDsts[j] && minDsts[j] != null)
                {
                    c = maxAmounts[j] - minAmounts[j];
                    if (c > max && c > 0)
                    {
                        max = c;
                        k = j;
                    }
                }
            }

            if (k > -1)
            {
                int[] singleProd = new int[PROD_TYPES_COUNT];
                singleProd[k] = Mathf.Min(t.GetCurrentStorage().GetFreeSpace(),
                    Mathf.Min(maxAmounts[k], minDsts[k].storageManager.GetAvailableSpace((StoragableType) (k + 1))));
                return new Delivery(singleProd, maxSrcs[k], minDsts[k]);
            }
            // ========================================================
        }

        // Null when there are no sources or no destinations, or when no type qualifies.
        return null;
    }

    /// <summary>
    /// For each busy truck headed to d, a truck already carrying goods counts its cargo. An empty
    /// truck counts its planned load. A plan of 5 counts 5 before loading and 4 once 4 have been
    /// loaded.
    /// </summary>
    public int GetExistingDeliveryTo(Building d)
    {
        var defaultLoadTotal = 0;

        foreach (DeliveryTruck truck in deliveryTruckViews.Keys)
        {
            if (truck.state != TruckState.Idle && truck.currentDelivery != null)
            {
                if (truck.currentDelivery.unloadBuilding == d)
                {
                    if (truck.GetCurrentStorage().GetTotalCount() > 0) // truck has already unloaded source building
                    {
                        defaultLoadTotal += truck.GetCurrentStorage().GetTotalCount();
                    }
                    else  // truck hasn't made it to source building yet, therefore will need to unload defaults
                    {
                        foreach (int a in truck.currentDelivery.plannedLoad)
                            defaultLoadTotal += a;
                    }
                }
            }
        }

        return defaultLoadTotal;
    }

    public Truck CreateTruck(string name, int fraction)
    {
        var preset = Database<Truck>.GetInstance().GetItem(name);
        var offlineTruckData = preset.CreateInstanceFromPreset();
        offlineTruckData.fraction = fraction;

        return CreateTruck(offlineTruckData);
    }

    /// <summary>
    /// Builds a view from the "TruckView" prefab and parents it to the Location. Only a
    /// DeliveryTruck gets a DeliveryBehaviour and is registered, and registering the same truck
    /// object twice throws.
    /// </summary>
    public Truck CreateTruck(Truck newTruckData)
    {
        var truck = UnityEngine.Object.Instantiate(Database<NamedGameObject>.GetInstance().GetItem("TruckView").gameObject);
        var view = truck.GetComponent<TruckView>();

        view.Setup(newTruckData);
        view.transform.parent = Location.Instance.transform;

        if (newTruckData is DeliveryTruck)
        {
            view.gameObject.AddComponent<DeliveryBehaviour>().Setup(newTruckData as DeliveryTruck);
            deliveryTruckViews.Add(newTruckData as DeliveryTruck, view);
        }
        
        return newTruckData;
    }

    public int GetAvailableTruckSlots()
    {
        return truckSlots;
    }
    
    /// <summary>
    /// Adds up the salaries of non-Idle trucks and shows a notification above each one. It then
    /// makes one wallet transaction of -payment, even when that is 0, records the total under
    /// "pay_salary" and saves the location.
    /// </summary>
    private void PaySallary()
    {
        var payment = 0;
        foreach (DeliveryTruck truck in deliveryTruckViews.Keys)
        {
            if (deliveryTruckViews[truck].GetTruck().state != TruckState.Idle)
            {
                if (truck.salary > 0)
                {
                    payment += truck.salary;
                    NotificationManager.ShowNotification(
                        "- " + truck.salary,
                        deliveryTruckViews[truck].transform.position + Vector3.up * .35f,
                        Color.yellow,
                        false);
                }
            }
        }

        Wallet.Instance.TryProcessTransaction(-payment, true, true);

        StatisticsTracker.TrackEvent("pay_salary", payment, EventTrackingStrategy.Add);

        Location.Instance.Save(false);
    }
}
