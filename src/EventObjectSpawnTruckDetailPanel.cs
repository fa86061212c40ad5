/*
 * Edits where an EventObjectSpawnTruck step spawns and which delivery trucks it sends. Setup fills
 * a target mode dropdown from the RaidTargetType options and a building dropdown from the world
 * editor layout. The building dropdown is shown only in BuildingKey mode. OpenTruckPickWindow
 * edits the weighted truck list in a modal window over the DeliveryTruck entries of the Truck
 * database, and its callback writes the array and applies.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using Torretix.UI;

public class EventObjectSpawnTruckDetailPanel : EventObjectDetailPanel {
    private EventObjectSpawnTruck currentEventObject;
    /// <summary>
    /// Building name keys in dropdown order, so the selected index maps straight to a key.
    /// </summary>
    private List<string> buildingIds;

    [SerializeField] private Dropdown raidTargetDropdown;
    [SerializeField] private Dropdown buildingIdDropdown;

    public override Type GetAssociatedType() {
        return typeof(EventObjectSpawnTruck);
    }


    public override void Setup(EventObject eventObject) {
        isSetting = true;

        base.Setup(eventObject);

        currentEventObject = eventObject as EventObjectSpawnTruck;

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

        // isSetting is cleared before UpdateView here, but UpdateView only toggles visibility and
        // never applies.
        isSetting = false;

        UpdateView();
    }

    /// <summary>
    /// Trucks are a flat array in which repeated keys act as weights. Counting turns ["t1","t1"]
    /// into t1 with weight 2 for the window. The callback expands each returned setting into
    /// floor(weight) copies, so 3.5 gives three.
    /// </summary>
    public void OpenTruckPickWindow() {
        Debug.Log("Truck pick window");

        if(currentEventObject.trucks == null)
            currentEventObject.trucks = new string[0];

        List<WeightedSettings> charSets = new List<WeightedSettings>();

        Dictionary<string, int> charCount = new Dictionary<string, int>();
        if(currentEventObject.trucks != null) {
            foreach(string ch in currentEventObject.trucks) {
                if(!charCount.ContainsKey(ch))
                    charCount.Add(ch, 0);

                charCount[ch]++;
            }
        }

        foreach(string k in charCount.Keys) {
            charSets.Add(new WeightedSettings(k, charCount[k]));
        }

        SingletonMonoBehaviour<UIManager>.Instance.OpenModalWindow<WorldEditorSettingSelectionWindow>().ListSettings(Database<Truck>.GetInstance().GetAll(c => c is DeliveryTruck), (s) => {
            List<string> charSetNew = new List<string>();

            foreach(WeightedSettings setting in s) {
                for(int i = 0 ; i<Mathf.FloorToInt(setting.weight) ; i++) {
                    charSetNew.Add(setting.key);
                }
            }

            currentEventObject.trucks = charSetNew.ToArray();

            OnApply();
        }, true, charSets, true);
    }

    private void UpdateView() {
        buildingIdDropdown.gameObject.SetActive((RaidTargetType)raidTargetDropdown.value == RaidTargetType.BuildingKey);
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
