/*
 * Event-chain node that replaces the AI settings entry at index fraction in the current location's
 * settings, resets an AI controller and then passes control to its single exit. OnEnter does the
 * work and calls OnExit directly, so the next node is entered within the same call.
 */
using UnityEngine;

public class EventObjectChangeAISettings : EventObject {

	public int fraction;
	public LocationAISettings newAISettings;

	public EventObjectChangeAISettings()
	{
		key = "ChangeAISettings";
        newAISettings = new LocationAISettings();
        exitNamesArray = new string[] { "OnSettingsChanged" };
        exitNodes = new EventObject[exitNamesArray.Length];
	}

    protected override void OnEnter()
    {
        base.OnEnter();

        // The entry is only replaced when the list already has an index equal to fraction; the
        // controller reset below runs either way.
        if(Location.Instance.currentLocationSettings.locationAISettings.Count > fraction)
            Location.Instance.currentLocationSettings.locationAISettings[fraction] = newAISettings;
        // Controller indices are offset by two from settings indices, so fraction 0 resets
        // controller 2.
        Location.Instance.locationAIManager.GetAIController(fraction + 2).ResetState();
        OnExit();
    }

    public override void OnExit()
    {       
        base.OnExit();

        Debug.Log("EventChangeAI");
        // With no connected exit node the chain simply ends here.
        if(exitNodes != null && exitNodes.Length > 0 && exitNodes[0] != null)
            exitNodes[0].OnPreEnter(eventChainKeyTag);
    }

	public override EventObject GetNewInstance()
	{
		return new EventObjectChangeAISettings();
	}

    public override void OnDestroy()
    {
        base.OnDestroy();
    }

	public override EventObject Clone() {
		EventObjectChangeAISettings clone = base.Clone() as EventObjectChangeAISettings;
		clone.fraction = fraction;
        clone.newAISettings = newAISettings.Clone() as LocationAISettings;
		return clone;
	}
}
