/*
 * Connects a DeliveryTruck to its view. The truck sprite gets the negated id as its sorting order,
 * one below the storage view built on it to show the truck's storage.
 */
using UnityEngine;

public class DeliveryBehaviour : MonoBehaviour
{
	DeliveryTruck truckData;

	public void Setup(DeliveryTruck t)
	{
		truckData = t;
		var config = t.storageViewConfig;
		config.sortingOrder = -t.id + 1;
        
        gameObject.GetComponent<TruckView>().SetSortingOrder(-t.id);
		new StorageView(config, t.GetCurrentStorage(), GetComponent<TruckView>().GetView());
	}
}
