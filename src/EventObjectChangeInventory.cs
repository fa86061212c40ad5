/*
 * Event-chain node that applies a list of weighted entries to the character's items, then
 * continues to its one exit in the same call. Each entry's weight, rounded down, is the count:
 * positive adds that many of the keyed item, negative removes that many.
 */
using System.Collections.Generic;
using UnityEngine;

public class EventObjectChangeInventory : EventObject
{
	public List<WeightedSettings> items;

	public EventObjectChangeInventory()
	{
		key = "ChangeInventory";
		exitNamesArray = new string[] { "Exited" };
		exitNodes = new EventObject[exitNamesArray.Length];
		items = new List<WeightedSettings>();
	}

    protected override void OnEnter()
    {
		base.OnEnter();
		foreach (WeightedSettings item in items)
		{
			// Flooring decides the count: 2.7 adds 2, -0.5 floors to -1 and removes 1, and 0.9
			// gives 0 and is skipped.
			int count = Mathf.FloorToInt(item.weight);
			if (count > 0)
			{
				CharacterItemManager.Instance.AddItem(item.key, count);
			}
			else
				if (count < 0)
				{
					CharacterItemManager.Instance.RemoveItem(item.key, Mathf.Abs(count));
				}
		}
        OnExit();
    }

    public override void OnExit()
    {
		base.OnExit();
		Debug.Log("Changed Inventory");
		exitNodes[0].OnPreEnter(eventChainKeyTag);
    }

	public override EventObject GetNewInstance()
	{
		return new EventObjectChangeInventory ();
	}

    public override void OnDestroy()
    {
        base.OnDestroy();
    }

	public override EventObject Clone() {
		EventObjectChangeInventory clone = base.Clone() as EventObjectChangeInventory;
		// Clone builds a new list and fills it with each entry's Clone result, so adding or
		// removing entries on the copy leaves this node's list unchanged.
		clone.items = new List<WeightedSettings> ();
		foreach (WeightedSettings settings in items) {
			clone.items.Add (settings.Clone () as WeightedSettings);
		}
		return clone;
	}
}
