/*
 * Room panel for research rooms: Show prints electricity consumption as "- n" and shows the data's
 * productionRate as research speed, then calls the base Show.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ResearchRoomContextPanel : BaseRoomContextPanel {

	[SerializeField]
	Text researchSpeedLabel;
	
	[SerializeField]
	Text energyConsumptionLabel;

	public override Type GetAssociatedType(){
		return typeof(ResearchRoomData);
	}
	
	public override void Show(IContextual contextual){
		ResearchRoomData data = (contextual as Room).GetRoomData() as ResearchRoomData;
		energyConsumptionLabel.text = "- " + data.electricityConsumption;
        researchSpeedLabel.text = data.productionRate.ToString();
		
		base.Show(contextual);
	}
}
