/*
 * Edits the prefabName string of an EventObjectInstantiate step. Setup shows the stored name in an
 * editable field wired to OnApply, and OnApply copies the field text back unless Setup is still
 * running.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class EventObjectInstantiateDetailPanel : EventObjectDetailPanel {
    private EventObjectInstantiate currentEventObject;
    [SerializeField] private UIEditableField prefabName;

    public override Type GetAssociatedType() {
        return typeof(EventObjectInstantiate);
    }


    public override void Setup(EventObject eventObject) {
        isSetting = true;

        base.Setup(eventObject);

        currentEventObject = eventObject as EventObjectInstantiate;

        prefabName.Setup("prefabName", currentEventObject.prefabName, OnApply);

        isSetting = false;
    }

    public override void OnApply() {
        if(isSetting)
            return;
        
        base.OnApply();

        // The text is stored exactly as typed, with no lookup of existing prefabs.
        currentEventObject.prefabName = prefabName.GetValue();
    }
}
