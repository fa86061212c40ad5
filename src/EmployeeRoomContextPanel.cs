/*
 * Room panel for employee rooms: Show writes the EmployeeRoomData slot count as "+ n" (3 gives "+
 * 3") before the base panel shows.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class EmployeeRoomContextPanel : BaseRoomContextPanel {

	[SerializeField]
	Text capacityLabel;

	public override Type GetAssociatedType(){
		return typeof(EmployeeRoomData);
	}
	
	public override void Show(IContextual contextual){
		EmployeeRoomData data = (contextual as Room).GetRoomData() as EmployeeRoomData;
		
		capacityLabel.text = "+ " + data.employeeSlots;
		
		base.Show(contextual);
	}
}
