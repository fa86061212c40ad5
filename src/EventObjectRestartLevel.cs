/*
 * Terminal event-chain node that restarts the current level through GameUtilities. It has no
 * exits, so OnExit only logs and nothing follows it in the chain.
 */
using UnityEngine;

public class EventObjectRestartLevel : EventObject {

	public EventObjectRestartLevel()
	{
		key = "RestartLevel";
        exitNamesArray = new string[]{  };
        exitNodes = new EventObject[exitNamesArray.Length];
	}

	protected override void OnEnter()
	{
		base.OnEnter();

        Debug.Log("[Event::EventObjectRestartLevel] entered");


        // OnExit still runs immediately after the restart request.
        SingletonMonoBehaviour<GameUtilities>.Instance.RestartCurrentLevel();

        OnExit();
    }

    public override void OnExit()
    {
        base.OnExit();
        Debug.Log("[Event::EventObjectRestartLevel] ended");
        Debug.Log("EventChain stop");
    }

    public override EventObject GetNewInstance()
	{
		return new EventObjectRestartLevel();
	}

    public override EventObject Clone() {
		EventObjectRestartLevel clone = base.Clone() as EventObjectRestartLevel;
		return clone;
	}
}
