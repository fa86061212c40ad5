/*
 * Edits a money-change event's amount through one text field, with isSetting set during Setup.
 */
using System;
using UnityEngine;

public class EventObjectChangeMoneyDetailPanel : EventObjectDetailPanel
{
    [SerializeField]
    private UIEditableField amountField;

    private EventObjectChangeMoney currentEventObject;

    public override Type GetAssociatedType()
    {
        return typeof(EventObjectChangeMoney);
    }

    public override void Setup(EventObject eventObject)
    {
        isSetting = true;
        base.Setup(eventObject);
        currentEventObject = eventObject as EventObjectChangeMoney;
        amountField.Setup("amount", currentEventObject.amount.ToString(), OnApply);
        isSetting = false;
    }

    public override void OnApply()
    {
        if (isSetting)
        {
            return;
        }
        base.OnApply();
        // Written after base.OnApply. Empty or non-numeric text stores 0.
        currentEventObject.amount = int.TryParse(amountField.GetValue(), out var parsed) ? parsed : 0;
    }
}
