/*
 * Event-chain node that asks the event manager to launch a random event when the current location
 * has random events enabled, then continues to its single exit either way, in the same call.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class EventObjectLaunchRandomEvent : EventObject
{
	public EventObjectLaunchRandomEvent()
	{
		key = "LaunchRandomEvent";
		exitNamesArray = new string[] { "OnExit" };
		exitNodes = new EventObject[exitNamesArray.Length];
	}

    protected override void OnEnter()
    {
		base.OnEnter();
		Debug.Log("[LaunchRandomEvent]Start");
		// The flag is read at entry time, so a chain passing here while random events are off just
		// moves on.
		if (Location.Instance.currentLocationSettings.randEventsEnabled)
		{
			EventManager.Instance.LaunchRandomEvent();
		}
        OnExit();
    }

    public override void OnExit()
    {
		base.OnExit();
		exitNodes[0].OnPreEnter(eventChainKeyTag);
    }

	public override EventObject GetNewInstance()
	{
		return new EventObjectLaunchRandomEvent();
	}

    public override void OnDestroy()
    {
        base.OnDestroy();
    }

	public override EventObject Clone() {
		EventObjectLaunchRandomEvent clone = base.Clone() as EventObjectLaunchRandomEvent;
		return clone;
	}
}
