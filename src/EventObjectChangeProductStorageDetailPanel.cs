/*
 * Edits the four product counts of a storage-change event. They are held in one int array in the
 * order green, purple, brown, white. Setup fills one text field per slot, and OnApply rebuilds the
 * whole array from those fields.
 */
using System;
using UnityEngine;

public class EventObjectChangeProductStorageDetailPanel : EventObjectDetailPanel
{
    [SerializeField]
    private UIEditableField greenField;
    [SerializeField]
    private UIEditableField purpleField;
    [SerializeField]
    private UIEditableField brownField;
    [SerializeField]
    private UIEditableField whiteField;

    private EventObjectChangeProductStorage currentEventObject;

    public override Type GetAssociatedType()
    {
        return typeof(EventObjectChangeProductStorage);
    }

    public override void Setup(EventObject eventObject)
    {
        isSetting = true;
        base.Setup(eventObject);
        currentEventObject = eventObject as EventObjectChangeProductStorage;
        // A null array is replaced with four zeros so the fields can read every index.
        if (currentEventObject.products == null)
        {
            currentEventObject.products = new int[4];
        }
        greenField.Setup("Green", currentEventObject.products[0].ToString(), OnApply);
        purpleField.Setup("Purple", currentEventObject.products[1].ToString(), OnApply);
        brownField.Setup("Brown", currentEventObject.products[2].ToString(), OnApply);
        whiteField.Setup("White", currentEventObject.products[3].ToString(), OnApply);
        isSetting = false;
    }

    public override void OnApply()
    {
        if (isSetting)
        {
            return;
        }
        base.OnApply();
        // A new array is assigned on every apply. For texts 12, empty, x and 3 it becomes [12, 0,
        // 0, 3].
        currentEventObject.products = new int[4];
        currentEventObject.products[0] = int.TryParse(greenField.GetValue(), out var parsed) ? parsed : 0;
        currentEventObject.products[1] = int.TryParse(purpleField.GetValue(), out parsed) ? parsed : 0;
        currentEventObject.products[2] = int.TryParse(brownField.GetValue(), out parsed) ? parsed : 0;
        currentEventObject.products[3] = int.TryParse(whiteField.GetValue(), out parsed) ? parsed : 0;
    }
}
