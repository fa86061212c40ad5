/*
 * Ties EventObjectShowTip steps to this panel, which adds no editing of its own.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class EventObjectShowTipDetailPanel : EventObjectDetailPanel {
    private EventObjectShowTip currentEventObject;

    public override Type GetAssociatedType() {
        return typeof(EventObjectShowTip);
    }
}
