/*
 * Edits an EventObjectShowNotification step: its text, duration in days, style, and the
 * exitImmediately, useOnTimeOver and removable flags. OnApply reads the controls back. UpdateView
 * then shows the removable and timeout-exit toggles only when the stored duration is at least 0.01
 * days.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class EventObjectShowNotificationDetailPanel : EventObjectDetailPanel {
    private EventObjectShowNotification currentEventObject;
    [SerializeField] private UIEditableField text;
    [SerializeField] private UIEditableField time;
    [SerializeField] private UIToggleField exitImmediately;
    [SerializeField] private UIToggleField useOnTimeOver;
    [SerializeField] private UIToggleField removable;
    [SerializeField] private Dropdown style;

    public override Type GetAssociatedType() {
        return typeof(EventObjectShowNotification);
    }


    public override void Setup(EventObject eventObject) {
        isSetting = true;

        base.Setup(eventObject);

        style.ClearOptions();
        // Option order must match NotificationStyle values, because the index is cast to and from
        // that enum.
        style.AddOptions(new List<string> { "Info", "Warning", "Alert" });

        currentEventObject = eventObject as EventObjectShowNotification;

        exitImmediately.Setup("exitImmediately", currentEventObject.exitImmediately, OnApply);
        useOnTimeOver.Setup("useTimeoutExit", currentEventObject.useOnTimeOver, OnApply);
        removable.Setup("removable", currentEventObject.removable, OnApply);
        time.Setup("duration time (days)", currentEventObject.time.ToString(), OnApply);
        text.Setup("text", currentEventObject.text, OnApply);

        style.value = (int)currentEventObject.style;

        UpdateView();

        isSetting = false;
    }

    private void UpdateView() {
        // Uses the stored time, so visibility follows the value last applied rather than unsaved
        // text in the field.
        removable.gameObject.SetActive(currentEventObject.time >= 0.01f);
        useOnTimeOver.gameObject.SetActive(currentEventObject.time >= 0.01f);
    }

    public override void OnApply() {
        if(isSetting)
            return;
        
        base.OnApply();

        currentEventObject.text = text.GetValue();
        float parsedTime;
        // Unparsable duration text is stored as 0, which hides the two timed-only toggles.
        currentEventObject.time = float.TryParse(time.GetValue(), out parsedTime) ? parsedTime : 0f;
        currentEventObject.style = (NotificationStyle)style.value;

        currentEventObject.exitImmediately = exitImmediately.GetValue();
        currentEventObject.useOnTimeOver = useOnTimeOver.GetValue();

        // A duration under 0.01 days forces removable to true whatever the hidden toggle says; a
        // time of 0 gives true, while a time of 2 takes the toggle's value.
        currentEventObject.removable = currentEventObject.time < 0.01f || removable.GetValue();

        UpdateView();
    }
}
