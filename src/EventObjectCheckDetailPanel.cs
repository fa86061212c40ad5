/*
 * Edits a check event: a task name, a tracked event name and value, and a tracking strategy picked
 * from a dropdown. Dropdown positions map to TaskTrackingStrategy by an integer cast in both
 * directions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EventObjectCheckDetailPanel : EventObjectDetailPanel
{
    [SerializeField]
    private UIEditableField taskName;
    [SerializeField]
    private UIEditableField trackedParamName;
    [SerializeField]
    private UIEditableField trackedParamValue;
    [SerializeField]
    private UnityEngine.UI.Dropdown taskTrackStrategy;
    
    private EventObjectCheck currentEventObject;
    public override Type GetAssociatedType()
    {
        return typeof(EventObjectCheck);
    }

    public override void Setup(EventObject eventObject)
    {
        isSetting = true;
        base.Setup(eventObject);
        taskTrackStrategy.ClearOptions();
        // The option order must match the enum's integer values, because positions 0, 1 and 2 are
        // cast directly to and from TaskTrackingStrategy.
        taskTrackStrategy.AddOptions(new List<string>(){"MoreOrEqual", "More", "Less"});
        currentEventObject = eventObject as EventObjectCheck;
        taskName.Setup("taskName", currentEventObject.taskName, OnApply);
        // The tracked event name is shown under the label trackedParamName.
        trackedParamName.Setup("trackedParamName", currentEventObject.trackedEventName, OnApply);
        trackedParamValue.Setup("trackedParamValue", currentEventObject.trackedEventVal.ToString(), OnApply);
        taskTrackStrategy.value = (int)currentEventObject.tts;
        isSetting = false;
    }

    public override void OnApply()
    {
        if (isSetting)
        {
            return;
        }
        base.OnApply();
        currentEventObject.taskName = taskName.GetValue();
        currentEventObject.trackedEventName = trackedParamName.GetValue();
        // Non-numeric text stores 0. All of these writes happen after base.OnApply.
        currentEventObject.trackedEventVal = int.TryParse(trackedParamValue.GetValue(), out var parsed) ? parsed : 0;
        currentEventObject.tts = (TaskTrackingStrategy)taskTrackStrategy.value;
    }
}
