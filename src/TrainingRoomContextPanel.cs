/*
 * Room panel for training rooms: Show formats training time with a "d" suffix (3 gives "3d"),
 * stamina use as "x" plus the value, and electricity as "- " plus the value.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class TrainingRoomContextPanel : BaseRoomContextPanel {

	[SerializeField]
	Text trainingTimeLabel;
	
	[SerializeField]
	Text staminaConsumptionLabel;

	[SerializeField]
	Text energyConsumptionLabel;

	public override System.Type GetAssociatedType(){
		return typeof(TrainingRoomData);
	}
	
	public override void Show(IContextual contextual){
		TrainingRoomData data = (contextual as Room).GetRoomData() as TrainingRoomData;
		
		trainingTimeLabel.text = data.trainingTime + "d";
		staminaConsumptionLabel.text = "x" + data.staminaConsumption;
		energyConsumptionLabel.text = "- " + data.electricityConsumption;
		
		base.Show(contextual);
	}
}
