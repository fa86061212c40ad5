/*
 * Panel for a ladder cell: Show sets the icon sprite from the cell settings' base sprite name,
 * then calls the base Show.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LadderCellContextPanel : BaseContextPanel {

	[SerializeField]
	Image roomIcon;
	
	public override Type GetAssociatedType(){
		return typeof(LadderCell);
	}
	
	public override void Show(IContextual contextual){
		LadderCell cell = contextual as LadderCell;
		roomIcon.sprite = SpriteBase.GetSprite(cell.settings.baseSpriteName);
		
		base.Show(contextual);
	}
}
