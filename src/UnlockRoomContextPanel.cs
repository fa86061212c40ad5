/*
 * Room panel for unlock rooms that only supplies its associated data type.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UnlockRoomContextPanel : BaseRoomContextPanel {

	public override System.Type GetAssociatedType(){
		return typeof(UnlockRoomData);
	}
}
