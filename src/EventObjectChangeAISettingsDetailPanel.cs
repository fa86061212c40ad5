/*
 * Edits an AI-settings event: a fraction number, the max money of its new AI settings, and a
 * character set chosen in a modal picker. Text fields are parsed on apply, and the picker callback
 * replaces the character set and then applies.
 */
using System;
using System.Collections.Generic;
using Torretix.UI;
using UnityEngine;

public class EventObjectChangeAISettingsDetailPanel : EventObjectDetailPanel
{
    [SerializeField]
    private UIEditableField fractionField;
    [SerializeField]
    private UIEditableField maxMoneyField;

    private EventObjectChangeAISettings currentEventObject;
    
    public override Type GetAssociatedType()
    {
        return typeof(EventObjectChangeAISettings);
    }

    public override void Setup(EventObject eventObject)
    {
        isSetting = true;
        base.Setup(eventObject);
        currentEventObject = eventObject as EventObjectChangeAISettings;
        fractionField.Setup("fraction", currentEventObject.fraction.ToString(), OnApply);
        maxMoneyField.Setup("maxMone", currentEventObject.newAISettings.maxMoney.ToString(), OnApply);
        isSetting = false;
    }

    public void OpenCharacterPickWindow()
    {
        Debug.Log("Char pick window");
        // The picker receives this list as the current selection, so it is created empty instead
        // of being passed as null.
        if (currentEventObject.newAISettings.aiCharacterSet == null)
        {
            currentEventObject.newAISettings.aiCharacterSet = new List<WeightedSettings>();
        }
        // Only characters whose fraction equals this event's fraction plus 2 are offered; for
        // example, fraction 1 lists characters with fraction 3. The result is cast with as, so a
        // result of any other type sets the set to null.
        UIManager.Instance.OpenModalWindow<WorldEditorSettingSelectionWindow>()
            .ListSettings(Database<CharacterData>.GetInstance().GetAll(c => c.fraction == currentEventObject.fraction + 2), s =>
            {
                currentEventObject.newAISettings.aiCharacterSet = s as List<WeightedSettings>;
                OnApply();
            }, true, currentEventObject.newAISettings.aiCharacterSet, true);
    }

    public override void OnApply()
    {
        if (isSetting)
        {
            return;
        }
        // base.OnApply runs before fraction and maxMoney are written, so its refresh comes before
        // them. Non-numeric text yields 0.
        base.OnApply();
        currentEventObject.fraction = int.TryParse(fractionField.GetValue(), out var parsed) ? parsed : 0;
        currentEventObject.newAISettings.maxMoney = int.TryParse(maxMoneyField.GetValue(), out parsed) ? parsed : 0;
    }
}
