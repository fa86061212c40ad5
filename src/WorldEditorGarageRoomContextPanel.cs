/*
 * Garage room panel that adds truck slot count, truck spawning and the list of delivery trucks to
 * the base room fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torretix.UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Concrete context panel that sets room truck-related properties to corresponding values.
/// </summary>
public class WorldEditorGarageRoomContextPanel : WorldEditorBaseRoomContextPanel {
    [SerializeField] UIEditableField truckSlots;
    [SerializeField] UIToggleField spawnsTrucks;
    GarageRoomData data;

    public override Type GetAssociatedType() {
        return typeof(GarageRoomData);
    }

    public override void Show(IContextual contextual) {
        // The base Show runs first because it sets brush or cell, which GetData reads.
        base.Show(contextual);
        data = GetData() as GarageRoomData;

        truckSlots.Setup("Truck Slots", data.truckSlots.ToString(), ApplyDataChange);
        spawnsTrucks.Setup("Spawns Trucks", data.spawnsTruck, ApplyDataChange);
    }

    public override void ApplyDataChange() {
        // if brush present and it default we dont want to modify it
        if (brush != null && GetData().isDefault) {
            Debug.Log("Trying to mod default preset");
            return;
        }
        base.ApplyDataChange();
        int parsedInt;
        // Slot text that doesn't parse becomes 0.
        data.truckSlots = int.TryParse(truckSlots.GetValue(), out parsedInt) ? parsedInt : 0;
        data.spawnsTruck = spawnsTrucks.GetValue();
    }

    public void OnTruckSelectClicked() {
        // Offers only DeliveryTruck entries, preselects the current truckName list and, unless the
        // brush preset is default, stores the chosen names as an array and then reruns
        // ApplyDataChange so the other fields are reread too.
        UIManager.Instance.OpenModalWindow<WorldEditorSettingSelectionWindow>().ListSettings(
            Database<Truck>.GetInstance().GetAll((t) => t is DeliveryTruck),
            (s) => {
                if (brush != null && GetData().isDefault) {
                    Debug.Log("Trying to mod default preset");
                    return;
                }

                data.truckName = (s as List<string>).ToArray();

                ApplyDataChange();

            },
            allowMultiple: true,
            selection: new List<string>(data.truckName)
            );
    }
}
