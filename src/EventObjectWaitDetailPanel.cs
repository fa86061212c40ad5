/*
 * Edits a wait event. Setup fills four fields from the EventObjectWait, and OnApply, which every
 * field calls back, copies their parsed values into that object. UpdateView then shows either the
 * single wait time or the min/max pair, depending on the randomise toggle. The inherited isSetting
 * flag is raised during Setup, so callbacks fired while the fields are being filled don't write
 * partial values back.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Torretix.UI;

public class EventObjectWaitDetailPanel : EventObjectDetailPanel {
	EventObjectWait currentEventObject;

	[SerializeField]
	UIEditableField timeField;
	[SerializeField]
	UIToggleField randomField;
	[SerializeField]
	UIEditableField minTimeField;
	[SerializeField]
	UIEditableField maxTimeField;

	public override Type GetAssociatedType ()
	{
		return typeof(EventObjectWait);
	}

	public override void Setup (EventObject eventObject)
	{
		isSetting = true;
		base.Setup (eventObject);
		this.currentEventObject = eventObject as EventObjectWait;
		timeField.Setup("wait (days)", currentEventObject.time.ToString(), OnApply);
		minTimeField.Setup("min wait (days) ", currentEventObject.minRange.ToString(), OnApply);
		maxTimeField.Setup("max wait (days)", currentEventObject.maxRange.ToString(), OnApply);
		randomField.Setup("randomise", currentEventObject.random, OnApply);
		isSetting = false;
		UpdateView ();
	}

	public void UpdateView () {
		timeField.gameObject.SetActive (!currentEventObject.random);
		minTimeField.gameObject.SetActive (currentEventObject.random);
		maxTimeField.gameObject.SetActive (currentEventObject.random);
	}

	public override void OnApply () {
		base.OnApply ();
		// base.OnApply still runs while isSetting is true; only the copy back into the event
		// object is skipped.
		if (isSetting)
			return;
		
		currentEventObject.random = randomField.GetValue();
		// Empty or non-numeric text leaves the previous value of that field in place.
		double time;
		if (double.TryParse (timeField.GetValue (), out time))
			currentEventObject.time = time;
		float minRange;
		if (float.TryParse (minTimeField.GetValue (), out minRange))
			currentEventObject.minRange = minRange;
		float maxRange;
		if (float.TryParse (maxTimeField.GetValue (), out maxRange))
			currentEventObject.maxRange = maxRange;
		UpdateView ();
	}

}
