/*
 * Edits an inventory-change event whose only own data is a list of weighted items chosen in a
 * modal picker over all character items. It adds no text fields, so Setup needs no isSetting
 * bracket and OnApply only forwards to the base.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Torretix.UI;

public class EventObjectChangeInventoryDetailPanel : EventObjectDetailPanel
{
    private EventObjectChangeInventory currentEventObject;
    
    public override Type GetAssociatedType()
    {
        return typeof(EventObjectChangeInventory);
    }

    public override void Setup(EventObject eventObject)
    {
        base.Setup(eventObject);
        currentEventObject = eventObject as EventObjectChangeInventory;
    }

    public void OpenItemPickWindow()
    {
        // Created empty so the picker gets a list as its current selection.
        if (currentEventObject.items == null)
        {
            currentEventObject.items = new List<WeightedSettings>();
        }
        UIManager.Instance.OpenModalWindow<WorldEditorSettingSelectionWindow>()
            .ListSettings(Database<CharacterItem>.GetInstance().GetAll(null), s =>
            {
                // A fresh list is built and each returned entry is copied into it, so items is a
                // separate list from the picker's result collection.
                currentEventObject.items = new List<WeightedSettings>();
                foreach (WeightedSettings w in s as IEnumerable)
                {
                    currentEventObject.items.Add(w);
                }

                OnApply();
            }, true, currentEventObject.items, true);
    }

    public override void OnApply()
    {
        base.OnApply();
    }
}
