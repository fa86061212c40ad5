/*
 * Edits the branch count of an EventObjectFork step through one text field. Each applied change
 * stores the parsed count, has the step rebuild its branches and refreshes the event chain tree
 * window so the new branches show.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Torretix.UI;

public class EventObjectForkDetailPanel : EventObjectDetailPanel {
    private EventObjectFork currentEventObject;
    [SerializeField] private UIEditableField branchCount;

    public override Type GetAssociatedType() {
        return typeof(EventObjectFork);
    }

    public override void Setup(EventObject eventObject) {
        isSetting = true;

        base.Setup(eventObject);

        currentEventObject = eventObject as EventObjectFork;

        branchCount.Setup("Branches", currentEventObject.branchCount.ToString(), OnApply);

        isSetting = false;
    }


    public override void OnApply() {
        if(isSetting)
            return;
        
        base.OnApply();

        int res;
        // Text that doesn't parse as an integer, such as "abc" or an empty field, is stored as 0
        // branches.
        currentEventObject.branchCount = (int.TryParse(branchCount.GetValue(), out res) ? res : 0);
        currentEventObject.UpdateBranches();
        UIManager.Instance.GetWindow<WorldEditorEventChainSetupWindow>().UpdateTree();
    }
}
