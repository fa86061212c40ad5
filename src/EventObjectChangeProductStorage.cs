/*
 * Event-chain node that spreads signed product amounts over the player's buildings (fraction 1).
 * Positive amounts fill free storage space and negative amounts take stock out, which is tracked
 * as a sale. Each product slot is worked down building by building from a copy of products until
 * it reaches zero or the buildings run out, then control passes to the single exit.
 */
using UnityEngine;
using System.Collections.Generic;

public class EventObjectChangeProductStorage : EventObject
{
	public int [] products;

	public EventObjectChangeProductStorage()
	{
		key = "ChangeProductStorage";
		exitNamesArray = new string[] { "Exited" };
		exitNodes = new EventObject[exitNamesArray.Length];
	}

    protected override void OnEnter()
	{
		base.OnEnter();
		// products must hold at least four entries, one for each product slot read below.
		int[] remaining = (int[]) products.Clone();

		List<Building> buildings = Location.Instance.layout.GetBuildings(
			delegate(Building b)
			{
				return b.fraction == 1;
			});

		foreach (Building building in buildings)
		{
			// Slot n maps to StoragableType n + 1, so slot 0 is type value 1.
			for (int productNum = 0; productNum < 4; ++productNum)
			{
				StoragableType type = (StoragableType) (productNum + 1);
				if (remaining[productNum] > 0)
				{
					// Example: with 10 to add and 6 free in the first building, 6 go there and 4
					// remain for the next building.
					int needSpaceForAdd = Mathf.Min(building.storageManager.GetAvailableSpace(type), remaining[productNum]);
					if (needSpaceForAdd > 0)
					{
						// This decrements a per-entry copy, so each entry of the same
						// instance starts from the configured amounts.
						remaining [productNum] -= needSpaceForAdd;
						building.storageManager.TryAddItem(type, needSpaceForAdd);
					}
				}
				else if (remaining[productNum] < 0)
				{
					// Removal is capped by stock held: -5 wanted with 3 in stock takes 3, tracks
					// sell_<type> with 3 and leaves -2 for the next building.
					int needSpaceForRemove = Mathf.Min(building.storageManager.GetCount(type), -remaining[productNum]);
					if (needSpaceForRemove > 0)
					{
						remaining [productNum] += needSpaceForRemove;
						building.storageManager.TryGetItem(type, needSpaceForRemove);
						StatisticsTracker.TrackEvent("sell_" + type, needSpaceForRemove, EventTrackingStrategy.Add);
					}
				}
			}
		}

        OnExit();
    }

    public override void OnExit()
    {
		base.OnExit();
		Debug.Log("Changed Product storage");
		exitNodes[0].OnPreEnter(eventChainKeyTag);
    }

	public override EventObject GetNewInstance()
	{
		return new EventObjectChangeProductStorage();
	}

    public override void OnDestroy()
    {
        base.OnDestroy();
    }

	public override EventObject Clone() {
		EventObjectChangeProductStorage clone = base.Clone() as EventObjectChangeProductStorage;
		clone.products = new int[products.Length];
		products.CopyTo(clone.products, 0);
		return clone;
	}
}
