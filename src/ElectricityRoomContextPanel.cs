/*
 * Room panel for ElectricityRoomData; after the base Show, it writes the building's electricity
 * use over its capacity into energyLabel.
 */
using UnityEngine;
using System;

public class ElectricityRoomContextPanel : BaseRoomContextPanel {

    [SerializeField] UnityEngine.UI.Text energyLabel;

    public override Type GetAssociatedType() {
		return typeof(ElectricityRoomData);
	}

    public override void Show(IContextual contextual) {
        base.Show(contextual);

        int energyUsed = room.building.resourceManager.GetElectricityConsumption();
        int energyCapacity = room.building.resourceManager.GetElectricityCapacity();

        // For example, 12 used out of 20 shows as "12 / 20".
        energyLabel.text = energyUsed + " / " + energyCapacity;
    }
}
