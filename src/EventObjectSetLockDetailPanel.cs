/*
 * Edits which lock an EventObjectSetLock step changes and the state it sets. Setup builds one
 * dropdown list from the global lock database keys, followed by the room, truck and character keys
 * of the current location. It logs a warning for each of those location lists that is null.
 * OnApply writes the key at the selected index and the toggle state back to the step.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Linq;

public class EventObjectSetLockDetailPanel : EventObjectDetailPanel {
    [SerializeField] private Dropdown lockKeyDropdown;
    /// <summary>
    /// Options in dropdown order, so an index from lockKeyDropdown maps directly to a key; a key
    /// that appears in more than one source is listed more than once.
    /// </summary>
    private List<string> lockKeyBase;
    [SerializeField] private UIToggleField lockStateToggle;
    private EventObjectSetLock currentEventObject;

    public override Type GetAssociatedType() {
        return typeof(EventObjectSetLock);
    }


    public override void Setup(EventObject eventObject) {
        isSetting = true;

        base.Setup(eventObject);

        currentEventObject = eventObject as EventObjectSetLock;

        lockKeyDropdown.ClearOptions();
        lockKeyBase = new List<string>();

        foreach(Lock l in StreamingAssetManager.Instance.GetSettings<GlobalSettings>().locksDatabase) {
            lockKeyBase.Add(l.key);
        }

        if(WorldEditor.Instance.currentLocationSettings.rooms != null) {
            foreach(string rk in WorldEditor.Instance.currentLocationSettings.rooms) {
                lockKeyBase.Add(rk);
            }
        } else {
            Debug.LogWarning("[EventObjectSetLockDetailPanel] currentLocationSettings rooms is null");
        }

        if(WorldEditor.Instance.currentLocationSettings.trucks != null) {
            foreach(string rk in WorldEditor.Instance.currentLocationSettings.trucks) {
                lockKeyBase.Add(rk);
            }
        } else {
            Debug.LogWarning("[EventObjectSetLockDetailPanel] currentLocationSettings trucks is null");
        }

        if(WorldEditor.Instance.currentLocationSettings.characters != null) {
            foreach(string rk in WorldEditor.Instance.currentLocationSettings.characters) {
                lockKeyBase.Add(rk);
            }
        } else {
            Debug.LogWarning("[EventObjectSetLockDetailPanel] currentLocationSettings characters is null");
        }

        lockKeyDropdown.AddOptions(lockKeyBase);

        lockStateToggle.Setup("Set state", currentEventObject.lockState, OnApply);

        // A missing or unknown lock key selects the first entry, which OnApply then stores on the
        // next apply.
        lockKeyDropdown.value = string.IsNullOrEmpty(currentEventObject.lockKey) || !lockKeyBase.Contains(currentEventObject.lockKey) ? 0 : lockKeyBase.IndexOf(currentEventObject.lockKey);

        isSetting = false;
    }

    public override void OnApply() {
        if(isSetting)
            return;
        
        base.OnApply();

        // Needs at least one option, and needs Setup to have run so that lockKeyBase matches the
        // dropdown.
        currentEventObject.lockKey = lockKeyBase[lockKeyDropdown.value];

        currentEventObject.lockState = lockStateToggle.GetValue();
    }
}
