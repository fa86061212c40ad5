/*
 * Edits which employee an EventObjectFireCharacter step targets. Setup fills a dropdown with the
 * keys of every EmployeeData entry in the character database and selects the stored key. OnApply
 * writes the key at the selected index back to the step, and does nothing while isSetting is
 * raised during Setup.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class EventObjectFireCharacterDetailPanel : EventObjectDetailPanel {
    [SerializeField] private Dropdown character;
    private EventObjectFireCharacter currentEventObject;
    private List<string> characterIds;

    public override Type GetAssociatedType() {
        return typeof(EventObjectFireCharacter);
    }

    public override void Setup(EventObject eventObject) {
        isSetting = true;
        base.Setup(eventObject);

        currentEventObject = eventObject as EventObjectFireCharacter;

        character.ClearOptions();

        characterIds = Database<CharacterData>.GetInstance().GetAllKeys(c => c is EmployeeData);

        character.AddOptions(characterIds);


        // An empty or null key falls back to the first employee entry.
        character.value = string.IsNullOrEmpty(currentEventObject.characterKey) ? 0 :  characterIds.IndexOf(currentEventObject.characterKey);

        isSetting = false;
    }

    public override void OnApply() {
        if(isSetting)
            return;
        
        currentEventObject.characterKey = characterIds[character.value];

        base.OnApply();
    }
}
