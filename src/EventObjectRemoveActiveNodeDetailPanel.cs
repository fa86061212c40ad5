/*
 * Edits the nodeKey string of an EventObjectRemoveActiveNode step through one editable field.
 * OnApply copies the field text into the step, and does nothing while Setup holds isSetting.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class EventObjectRemoveActiveNodeDetailPanel : EventObjectDetailPanel {
    private EventObjectRemoveActiveNode currentEventObject;
    [SerializeField] private UIEditableField key;

    public override Type GetAssociatedType() {
        return typeof(EventObjectRemoveActiveNode);
    }


    public override void Setup(EventObject eventObject) {
        isSetting = true;

        base.Setup(eventObject);

        currentEventObject = eventObject as EventObjectRemoveActiveNode;

        key.Setup("nodeKey", currentEventObject.nodeKey, OnApply);

        isSetting = false;
    }

    public override void OnApply() {
        if(isSetting)
            return;
        
        base.OnApply();

        // The key is stored as typed, without checking that such a node exists.
        currentEventObject.nodeKey = key.GetValue();
    }
}
