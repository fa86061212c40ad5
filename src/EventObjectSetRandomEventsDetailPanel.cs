/*
 * Edits the weighted random event set of an EventObjectSetRandomEvents step. OpenEventPickWindow
 * opens a modal selection window that lists event chains not bound to a location, seeded with the
 * current set. Its callback replaces the set with the chosen weighted settings and then calls
 * OnApply.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Torretix.UI;

public class EventObjectSetRandomEventsDetailPanel : EventObjectDetailPanel {
    private EventObjectSetRandomEvents currentEventObject;

    public override Type GetAssociatedType() {
        return typeof(EventObjectSetRandomEvents);
    }

    public override void Setup(EventObject eventObject) {
        isSetting = true;

        base.Setup(eventObject);

        currentEventObject = eventObject as EventObjectSetRandomEvents;

        isSetting = false;
    }

    public void OpenEventPickWindow() {
        Debug.Log("Event pick window");

        // Gives the window an empty list rather than null as the current selection.
        if(currentEventObject.randomEventsSet == null)
            currentEventObject.randomEventsSet = new List<WeightedSettings>();

        SingletonMonoBehaviour<UIManager>.Instance.OpenModalWindow<WorldEditorSettingSelectionWindow>().ListSettings(Database<EventChain>.GetInstance().GetAll(e => !e.is_location_bound), (s) => {
            // The set is rebuilt from the callback's settings, replacing earlier entries rather
            // than merging with them.
            currentEventObject.randomEventsSet = new List<WeightedSettings>();

            foreach(WeightedSettings setting in s) {
                currentEventObject.randomEventsSet.Add(setting);
            }

            OnApply();
        }, true, currentEventObject.randomEventsSet, true);
    }

    public override void OnApply() {
        if(isSetting)
            return;

        base.OnApply();
    }
}
