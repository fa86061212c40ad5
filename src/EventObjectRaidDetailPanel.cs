/*
 * Edits an EventObjectRaid step: target mode, target building, faction, dialog, bribe, custom car
 * key, the dialog-exits flag and the weighted list of raiding characters. Setup rebuilds each
 * dropdown from current data and selects the stored values, while isSetting keeps OnApply from
 * running. OnApply reads every control back into the step and refreshes the step's dialog info and
 * the event chain tree. The character list is edited in a modal window whose callback rewrites the
 * array and then applies.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using Torretix.UI;

public class EventObjectRaidDetailPanel : EventObjectDetailPanel {
    private EventObjectRaid currentEventObject;
    [SerializeField] private Dropdown raidTargetDropdown;
    [SerializeField] private Dropdown buildingIdDropdown;
    [SerializeField] private Dropdown fractionIdDropdown;
    /// <summary>
    /// Building name keys in dropdown order, so a dropdown index maps straight to a key.
    /// </summary>
    private List<string> buildingIds;

    [SerializeField] private Dropdown dialogIdDropdown;
    private List<string> dialogIDs;
    [SerializeField] private UIToggleField useDialogEndings;
    [SerializeField] private UIEditableField bribeField;
    [SerializeField] private UIEditableField customCarKeyField;

    public override Type GetAssociatedType() {
        return typeof(EventObjectRaid);
    }

    public override void Setup(EventObject eventObject) {
        isSetting = true;

        base.Setup(eventObject);

        currentEventObject = eventObject as EventObjectRaid;

        raidTargetDropdown.ClearOptions();
        buildingIdDropdown.ClearOptions();
        fractionIdDropdown.ClearOptions();
        dialogIdDropdown.ClearOptions();

        raidTargetDropdown.AddOptions(new List<string> { "BuildingKey", "Random", "RandomNeutral", "RandomPlayer", "RandomAI1", "RandomAI2", "RandomAI3" });
        // The dropdown index is the RaidTargetType value cast to int, so the option order must
        // follow the enum, with BuildingKey at 0.
        raidTargetDropdown.value = (int)currentEventObject.raidTargetType;

        buildingIds = new List<string>();
        foreach(Building b in WorldEditor.Instance.layout.GetBuildings()) {
            buildingIds.Add(b.buildingSettings.nameKey);
        }

        buildingIdDropdown.AddOptions(buildingIds);
        buildingIdDropdown.value = string.IsNullOrEmpty(currentEventObject.buildingKey) || !buildingIds.Contains(currentEventObject.buildingKey) ? 0 : buildingIds.IndexOf(currentEventObject.buildingKey);

        fractionIdDropdown.AddOptions(new List<string> { "Neutral", "Player", "Red Gang", "Green Gang", "Cyber Gang" });
        // Faction is stored as the raw option index, from 0 for Neutral up to 4 for Cyber Gang.
        fractionIdDropdown.value = currentEventObject.fraction;

        customCarKeyField.Setup("CustomCarKey", currentEventObject.customCarKey ?? string.Empty, OnApply);

        dialogIDs = new List<string>(DialogManager.Instance.GetDialogIDs());
        // The appended empty string is a selectable no-dialog entry and keeps the list from being
        // empty.
        dialogIDs.Add(string.Empty);

        dialogIdDropdown.AddOptions(dialogIDs);
        // A null or unknown id selects index 0, which is the first DialogManager id, or the empty
        // entry when DialogManager returns none.
        dialogIdDropdown.value = currentEventObject.dialogId == null || !dialogIDs.Contains(currentEventObject.dialogId) ? 0 : dialogIDs.IndexOf(currentEventObject.dialogId);

        bribeField.Setup("bribe", currentEventObject.bribe.ToString(), OnApply);
        useDialogEndings.Setup("useDialogEndings", currentEventObject.useDialogExits, OnApply);


        UpdateView();

        isSetting = false;
    }

    private void UpdateView() {
        // The building picker only matters when the target mode is BuildingKey.
        buildingIdDropdown.gameObject.SetActive((RaidTargetType)raidTargetDropdown.value == RaidTargetType.BuildingKey);
    }

    /// <summary>
    /// Characters are a flat array in which repeated keys act as weights. Counting turns
    /// ["a","b","a"] into a with weight 2 and b with weight 1 for the window. The callback expands
    /// each returned setting back into floor(weight) copies, so a weight of 2.7 gives two copies
    /// and 0.5 gives none.
    /// </summary>
    public void OpenCharacterPickWindow() {
        Debug.Log("Char pick window");

        if(currentEventObject.characters == null)
            currentEventObject.characters = new string[0];

        // show characters list
        List<WeightedSettings> charSets = new List<WeightedSettings>();

        Dictionary<string, int> charCount = new Dictionary<string, int>();
        if(currentEventObject.characters != null) {
            foreach(string ch in currentEventObject.characters) {
                if(!charCount.ContainsKey(ch))
                    charCount.Add(ch, 0);

                charCount[ch]++;
            }
        }

        foreach(string k in charCount.Keys) {
            charSets.Add(new WeightedSettings(k, charCount[k]));
        }

        SingletonMonoBehaviour<UIManager>.Instance.OpenModalWindow<WorldEditorSettingSelectionWindow>().ListSettings(Database<CharacterData>.GetInstance().GetAll(c => c is EmployeeData), (s) => {
            List<string> charSetNew = new List<string>();

            foreach(WeightedSettings setting in s) {
                for(int i = 0 ; i<Mathf.FloorToInt(setting.weight) ; i++) {
                    charSetNew.Add(setting.key);
                }
            }

            currentEventObject.characters = charSetNew.ToArray();

            OnApply();
        }, true, charSets, true);
    }

    public override void OnApply() {
        if(isSetting)
            return;
        
        base.OnApply();

        int bribe;
        currentEventObject.bribe = int.TryParse(bribeField.GetValue(), out bribe) ? bribe : 0;

        currentEventObject.useDialogExits = useDialogEndings.GetValue();
        currentEventObject.raidTargetType = (RaidTargetType)raidTargetDropdown.value;

        // Written only in BuildingKey mode and only when the layout has buildings, so random modes
        // keep the last chosen key.
        if(buildingIds.Count > 0 && currentEventObject.raidTargetType == RaidTargetType.BuildingKey)
            currentEventObject.buildingKey = buildingIds[buildingIdDropdown.value];

        currentEventObject.customCarKey = customCarKeyField.GetValue();
        currentEventObject.fraction = fractionIdDropdown.value;

        // Always true once Setup has added the empty entry, so each apply rewrites the dialog id
        // and refreshes the dialog info and the tree.
        if(dialogIDs.Count > 0) {
            currentEventObject.dialogId = dialogIDs[dialogIdDropdown.value];
            currentEventObject.UpdateDialogInfo();
            UIManager.Instance.GetWindow<WorldEditorEventChainSetupWindow>().UpdateTree();
        }
        
        UpdateView();
    }
}
