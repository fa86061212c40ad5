/*
 * Edits an end-level event's two flags, isWin and silent, through toggle fields. isSetting is set
 * during Setup so that toggle callbacks are ignored while the fields are filled.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class EventObjectEndLevelDetailPanel : EventObjectDetailPanel
{
    private EventObjectEndLevel currentEventObject;
    [SerializeField] private UIToggleField isWin;
    [SerializeField] private UIToggleField silent;

    public override Type GetAssociatedType()
    {
        return typeof(EventObjectEndLevel);
    }

    public override void Setup(EventObject eventObject)
    {
        isSetting = true;
        base.Setup(eventObject);
        currentEventObject = eventObject as EventObjectEndLevel;

        isWin.Setup("isWin", currentEventObject.isWin, OnApply);
        silent.Setup("silent", currentEventObject.silent, OnApply);
        isSetting = false;
    }

    public override void OnApply()
    {
        if (isSetting)
        {
            return;
        }

        // The flags are read after base.OnApply has already asked the chain window to refresh.
        base.OnApply();
        currentEventObject.isWin = isWin.GetValue();
        currentEventObject.silent = silent.GetValue();
    }
}
