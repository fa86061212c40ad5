/*
 * Event-chain node that applies a fixed signed amount to the wallet through TryProcessTransaction
 * and then moves on to its single exit in the same call. The transaction's result is not checked,
 * so the chain continues whether or not it went through.
 */
using UnityEngine;

public class EventObjectChangeMoney : EventObject
{
	public int amount;

	public EventObjectChangeMoney()
	{
		key = "ChangeMoney";
		exitNamesArray = new string[] { "Exited" };
		exitNodes = new EventObject[exitNamesArray.Length];
	}

    protected override void OnEnter()
    {
		base.OnEnter();
		Wallet.Instance.TryProcessTransaction(amount, true, true);
        OnExit();
    }

    public override void OnExit()
    {
		base.OnExit();
		Debug.Log("Changed money");
		exitNodes[0].OnPreEnter(eventChainKeyTag);
    }

	public override EventObject GetNewInstance()
	{
		return new EventObjectChangeMoney();
	}

    public override void OnDestroy()
    {
        base.OnDestroy();
    }

	public override EventObject Clone() {
		EventObjectChangeMoney clone = base.Clone() as EventObjectChangeMoney;
		clone.amount = amount;
		return clone;
	}
}
