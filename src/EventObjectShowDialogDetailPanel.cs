/*
 * Lets an EventObjectShowDialog step pick one dialog id from DialogManager's list. Setup selects
 * the stored id when it is known; otherwise it selects the first dialog and applies it at once.
 * OnApply changes the id only when the selection differs, and then refreshes the step's dialog
 * info and the event chain tree.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using Torretix.UI;

public class EventObjectShowDialogDetailPanel : EventObjectDetailPanel {
    private EventObjectShowDialog currentEventObject;

    [SerializeField] private Dropdown dialogIdDropdown;
    /// <summary>
    /// Dialog ids in dropdown order, so the selected index maps straight to an id.
    /// </summary>
    private List<string> dialogIDs;

    public override Type GetAssociatedType() {
        return typeof(EventObjectShowDialog);
    }


    public override void Setup(EventObject eventObject) {
        isSetting = true;

        base.Setup(eventObject);

        currentEventObject = eventObject as EventObjectShowDialog;

        dialogIdDropdown.ClearOptions();
        dialogIDs = new List<string>(DialogManager.Instance.GetDialogIDs());

        dialogIdDropdown.AddOptions(dialogIDs);

        if(!string.IsNullOrEmpty(currentEventObject.dialogId) && dialogIDs.Contains(currentEventObject.dialogId)) {
            dialogIdDropdown.value = dialogIDs.IndexOf(currentEventObject.dialogId);
        } else {
            dialogIdDropdown.value = 0;
            // With a missing or unknown dialog the first dialog is selected and applied,
            // so the step keeps a valid id.
            isSetting = false;
            // With no dialogs there is nothing to apply, and OnApply would index an empty list.
            if(dialogIDs.Count > 0)
                OnApply();
        }

        isSetting = false; 
    }

    public override void OnApply() {
        if(isSetting)
            return;
        
        base.OnApply();

        // Comparing first avoids refreshing the dialog info and the tree when the same dialog is
        // applied again.
        if(currentEventObject.dialogId != dialogIDs[dialogIdDropdown.value]) {
            currentEventObject.dialogId = dialogIDs[dialogIdDropdown.value];
            Debug.Log("Changed dialogId to " + currentEventObject.dialogId);

            currentEventObject.UpdateDialogInfo();
            UIManager.Instance.GetWindow<WorldEditorEventChainSetupWindow>().UpdateTree();
        }
    }
}
