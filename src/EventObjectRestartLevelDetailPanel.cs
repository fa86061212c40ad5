/*
 * Detail panel for an EventObjectRestartLevel step, which has no settings of its own. Setup and
 * OnApply only run the base panel logic, and the isSetting guard keeps Setup from triggering an
 * apply.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class EventObjectRestartLevelDetailPanel : EventObjectDetailPanel {
    private EventObjectRestartLevel currentEventObject;

    public override Type GetAssociatedType() {
        return typeof(EventObjectRestartLevel);
    }

    public override void Setup(EventObject eventObject) {
        isSetting = true;

        base.Setup(eventObject);

        currentEventObject = eventObject as EventObjectRestartLevel;

        isSetting = false;
    }


    public override void OnApply() {
        if(isSetting)
            return;
        
        base.OnApply();
    }
}
