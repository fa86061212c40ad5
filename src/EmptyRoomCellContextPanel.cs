/*
 * Panel for an empty room cell: Show sets the icon from the cell settings' base sprite name, then
 * calls the base Show.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class EmptyRoomCellContextPanel : BaseContextPanel {

	[SerializeField]
	Image roomIcon;

	public override Type GetAssociatedType(){
		return typeof(EmptyRoomCell);
	}
	
	public override void Show(IContextual contextual){
		EmptyRoomCell cell = contextual as EmptyRoomCell;
		roomIcon.sprite = SpriteBase.GetSprite(cell.settings.baseSpriteName);
		
		base.Show(contextual);
	}
}
