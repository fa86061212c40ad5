/*
 * Room panel for rest rooms: Show prints electricity consumption as "- n" and the rest speed from
 * RestRoomData, then calls the base Show.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class RestRoomContextPanel : BaseRoomContextPanel {

	[SerializeField]
	Text restSpeedLabel;
	
	[SerializeField]
	Text energyConsumptionLabel;

	public override System.Type GetAssociatedType(){
		return typeof(RestRoomData);
	}
	
	public override void Show(IContextual contextual){
		RestRoomData data = (contextual as Room).GetRoomData() as RestRoomData;
		energyConsumptionLabel.text = "- " + data.electricityConsumption;
        restSpeedLabel.text = data.restSpeed.ToString();
		
		base.Show(contextual);
	}
}
