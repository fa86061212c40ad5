/*
 * Room panel for heal rooms: Show writes electricity consumption as "- n" and the heal speed from
 * HealRoomData, then hands over to the base panel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class HealRoomContextPanel : BaseRoomContextPanel {

	[SerializeField]
	Text energyConsumptionLabel;
	
	[SerializeField]
	Text healSpeedLabel;

	public override System.Type GetAssociatedType(){
		return typeof(HealRoomData);
	}
	
	public override void Show(IContextual contextual){
		HealRoomData data = (contextual as Room).GetRoomData() as HealRoomData;
		
		energyConsumptionLabel.text = "- " + data.electricityConsumption;
        healSpeedLabel.text = data.healSpeed.ToString();
		
		base.Show(contextual);
	}
}
