/*
 * Editor panel for an add-experience event. It fills a character dropdown with employee keys and a
 * skill dropdown with a fixed list, selects the stored values, and on apply writes the selections
 * and the parsed experience amount back. isSetting brackets Setup so that callbacks fired while
 * the controls are being filled are ignored.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EventObjectAddExpDetailPanel : EventObjectDetailPanel
{
    [SerializeField]
    private UnityEngine.UI.Dropdown skill;
    [SerializeField]
    private UnityEngine.UI.Dropdown character;
    [SerializeField]
    private UIEditableField experienceField;

    private EventObjectAddExp currentEventObject;
    /// <summary>
    /// Same order as the dropdown options, so a dropdown value indexes straight into these lists.
    /// </summary>
    private List<string> skillsIds;
    private List<string> characterIds;
    
    public override Type GetAssociatedType()
    {
        return typeof(EventObjectAddExp);
    }


    public override void Setup(EventObject eventObject)
    {
        isSetting = true;
        base.Setup(eventObject);
        currentEventObject = eventObject as EventObjectAddExp;
        
        character.ClearOptions();
        characterIds = Database<CharacterData>.GetInstance().GetAllKeys(c => c is EmployeeData);
        character.AddOptions(characterIds);
        
        // An empty key selects the first option. A key missing from the list makes IndexOf return
        // -1.
        character.value = string.IsNullOrEmpty(currentEventObject.characterKey)
            ? 0 : characterIds.IndexOf(currentEventObject.characterKey);

        skill.ClearOptions();
        skillsIds = new List<string>()
        {
            "productivity", "damage", "health", "stamina"
        };
        skill.AddOptions(skillsIds);
        
        skill.value = string.IsNullOrEmpty(currentEventObject.skill)
            ? 0 : skillsIds.IndexOf(currentEventObject.skill);
        experienceField.Setup("EXP amount",
                currentEventObject.expAmount.ToString(), OnApply);
        isSetting = false;
    }

    public override void OnApply()
    {
        if (isSetting)
        {
            return;
        }
        currentEventObject.characterKey = characterIds[character.value];
        currentEventObject.skill = skillsIds[skill.value];
        // Non-numeric text stores 0. base.OnApply runs last, so the refresh it triggers comes
        // after all three fields are written.
        currentEventObject.expAmount = int.TryParse(experienceField.GetValue(), out var parsed) ? parsed : 0;
        base.OnApply();
    }
}
