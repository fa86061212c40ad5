/*
 * Edits an EventObjectTrack step: an optional time limit in days, a task name, a tracked event
 * name and target value, the event and task tracking strategies, whether earlier track records
 * count, and whether the task notification and progress are shown. Setup fills the two strategy
 * dropdowns and loads the stored values. OnApply parses and writes every control back into the
 * step.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class EventObjectTrackDetailPanel : EventObjectDetailPanel {
    private EventObjectTrack currentEventObject;
    [SerializeField] private UIEditableField time;
    [SerializeField] private UIEditableField taskName;
    [SerializeField] private UIEditableField trackedParamName;
    [SerializeField] private UIEditableField trackedParamValue;
    [SerializeField] private UIToggleField showTaskNotification;
    [SerializeField] private UIToggleField showTaskProgress;
    [SerializeField] private UIToggleField trackPrev;
    [SerializeField] private Dropdown eventTrackStrategy;
    [SerializeField] private Dropdown taskTrackStrategy;

    public override Type GetAssociatedType() {
        return typeof(EventObjectTrack);
    }


    public override void Setup(EventObject eventObject) {
        isSetting = true;

        base.Setup(eventObject);

        eventTrackStrategy.ClearOptions();
        // Option order must match EventTrackingStrategy values, since the index is cast to and
        // from that enum.
        eventTrackStrategy.AddOptions(new List<string> { "Add", "Max", "Update" });

        taskTrackStrategy.ClearOptions();
        // Option order must match TaskTrackingStrategy values, since the index is cast to and from
        // that enum.
        taskTrackStrategy.AddOptions(new List<string> { "MoreOrEqual", "More", "Less" });

        currentEventObject = eventObject as EventObjectTrack;

        time.Setup("in time (days)", currentEventObject.time.ToString(), OnApply);

        taskName.Setup("taskName", currentEventObject.taskName, OnApply);
        trackedParamName.Setup("trackedParamName", currentEventObject.trackedEventName, OnApply);
        trackedParamValue.Setup("trackedParamValue", currentEventObject.trackedEventVal.ToString(), OnApply);

        trackPrev.Setup("trackPrev", currentEventObject.usePreviousTrackRecords, OnApply);

        showTaskNotification.Setup("Show Task Notification", currentEventObject.showTaskNotification,OnApply);
        showTaskProgress.Setup("Show progress", currentEventObject.showTaskProgress, OnApply);

        eventTrackStrategy.value = (int)currentEventObject.trackedEventStrategy;

        taskTrackStrategy.value = (int)currentEventObject.taskTrackingStrategy;

        isSetting = false;
    }

    public override void OnApply() {
        if(isSetting)
            return;
        
        base.OnApply();

        float parsedTime;
        // Unparsable time text is stored as 0.
        currentEventObject.time = float.TryParse(time.GetValue(), out parsedTime) ? parsedTime : 0f;
        currentEventObject.taskName = taskName.GetValue();
        currentEventObject.usePreviousTrackRecords = trackPrev.GetValue();
        currentEventObject.trackedEventName = trackedParamName.GetValue();

        int res;
        // Text that isn't an integer, such as "10.5", is stored as 0.
        currentEventObject.trackedEventVal = (int.TryParse(trackedParamValue.GetValue(), out res) ? res : 0);

        currentEventObject.taskTrackingStrategy = (TaskTrackingStrategy)taskTrackStrategy.value;

        // useTime is derived from time rather than edited directly: 0, or anything up to 0.001
        // days, turns the time limit off, while 0.5 turns it on.
        currentEventObject.useTime = currentEventObject.time > 0.001f;

        currentEventObject.trackedEventStrategy = (EventTrackingStrategy)eventTrackStrategy.value;

        currentEventObject.showTaskNotification = showTaskNotification.GetValue();
        currentEventObject.showTaskProgress = showTaskProgress.GetValue();
    }
}
