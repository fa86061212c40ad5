/*
 * Room panel for garages: Show writes the GarageRoomData truck slot count into the slots label,
 * then calls the base Show.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class GarageRoomContextPanel : BaseRoomContextPanel {

	[SerializeField]
	Text slotsLabel;

	public override System.Type GetAssociatedType(){
		return typeof(GarageRoomData);
	}
	
	public override void Show(IContextual contextual){
		GarageRoomData data = (contextual as Room).GetRoomData() as GarageRoomData;
        slotsLabel.text = data.truckSlots.ToString();
		
		base.Show(contextual);
	}
}
