/*
 * Event-chain node that starts every branch. On exit it calls OnPreEnter on each of its
 * branchCount exit nodes in index order, all within one call. UpdateBranches resizes the exit
 * names and slots after branchCount changes.
 */
using UnityEngine;

public class EventObjectFork : EventObject
{
	public int branchCount = 2;

	public EventObjectFork()
	{
		key = "Fork";
		exitNamesArray = new string[branchCount];
		for (int i = 0; i < branchCount; ++i)
			exitNamesArray[i] = "Branch" + i;
		exitNodes = new EventObject[exitNamesArray.Length];		
	}

	public void UpdateBranches()
	{
		// Names are rebuilt as Branch0, Branch1 and so on. Links are kept up to the smaller of the
		// old and new counts, so going from 3 to 2 drops slot 2's link and going from 2 to 3
		// leaves slot 2 empty.
		exitNamesArray = new string[branchCount];
		for (int i = 0; i < branchCount; ++i)
			exitNamesArray[i] = "Branch" + i;

		EventObject[] tempNodes = new EventObject[exitNamesArray.Length];
		for (int i = 0; i < Mathf.Min(exitNodes.Length, tempNodes.Length); ++i)
		{
			tempNodes[i] = exitNodes[i];
		}
		exitNodes = tempNodes;
	}

    protected override void OnEnter()
    {
		base.OnEnter();
		Debug.Log("Forking");
        OnExit();
    }

    public override void OnExit()
    {
		base.OnExit();
		Debug.Log("Forking");

		// The bound is branchCount, so exitNodes must be at least that long with each of those
		// slots filled.
		for (int i = 0; i < branchCount; ++i)
		{	
			exitNodes[i].OnPreEnter(eventChainKeyTag);
		}
    }

	public override EventObject GetNewInstance()
	{
		return new EventObjectFork();
	}

    public override void OnDestroy()
    {
        base.OnDestroy();
    }

	public override EventObject Clone() {
		EventObjectFork clone = base.Clone() as EventObjectFork;
		clone.branchCount = branchCount;
		return clone;
	}
}
