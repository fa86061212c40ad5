/*
 * Edits where an EventObjectSpawnCharacter step spawns and which characters it spawns. Setup fills
 * a target mode dropdown, whose index is the RaidTargetType value, and a building dropdown of name
 * keys from the world editor layout. The building dropdown is shown only in BuildingKey mode.
 * OpenCharacterPickWindow edits the weighted character list in a modal window and calls OnApply
 * when the selection returns.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using Torretix.UI;

public class EventObjectSpawnCharacterDetailPanel : EventObjectDetailPanel {
    [SerializeField] private Dropdown raidTargetDropdown;
    [SerializeField] private Dropdown buildingIdDropdown;

    private EventObjectSpawnCharacter currentEventObject;
    /// <summary>
    /// Building name keys in the same order as the building dropdown options, so an index maps
    /// straight to a key.
    /// </summary>
    private List<string> buildingIds;

    public override Type GetAssociatedType() {
        return typeof(EventObjectSpawnCharacter);
    }


    public override void Setup(EventObject eventObject) {
        isSetting = true;

        base.Setup(eventObject);

        currentEventObject = eventObject as EventObjectSpawnCharacter;

        buildingIdDropdown.ClearOptions();
        raidTargetDropdown.ClearOptions();

        raidTargetDropdown.AddOptions(new List<string> { "BuildingKey", "Random", "RandomNeutral", "RandomPlayer", "RandomAI1", "RandomAI2", "RandomAI3" });
        // Option order must follow RaidTargetType values, with BuildingKey first.
        raidTargetDropdown.value = (int)currentEventObject.raidTargetType;

        buildingIds = new List<string>();
        foreach(Building b in WorldEditor.Instance.layout.GetBuildings()) {
            buildingIds.Add(b.buildingSettings.nameKey);
        }

        buildingIdDropdown.AddOptions(buildingIds);
        // A missing or unknown building id selects the first building.
        buildingIdDropdown.value = string.IsNullOrEmpty(currentEventObject.buildingId) || !buildingIds.Contains(currentEventObject.buildingId) ? 0 : buildingIds.IndexOf(currentEventObject.buildingId);

        UpdateView();

        isSetting = false;
    }


    private void UpdateView() {
        buildingIdDropdown.gameObject.SetActive((RaidTargetType)raidTargetDropdown.value == RaidTargetType.BuildingKey);
    }

    /// <summary>
    /// Characters are a flat array in which repeated keys act as weights. Counting turns
    /// ["x","x","y"] into x with weight 2 and y with weight 1 for the window. The callback expands
    /// the result back into copies, so a returned weight of 1.9 gives one copy.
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
                // Weights below 1 produce no copies, which drops that character from the array.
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
        
        currentEventObject.raidTargetType = (RaidTargetType)raidTargetDropdown.value;

        // Written only in BuildingKey mode and only when the layout has buildings, so other modes
        // keep the last chosen id.
        if(buildingIds.Count > 0 && currentEventObject.raidTargetType == RaidTargetType.BuildingKey) {
            currentEventObject.buildingId = buildingIds[buildingIdDropdown.value];
            Debug.Log("Changed buildingId to " + currentEventObject.buildingId);
        }

        UpdateView();
    }
}
