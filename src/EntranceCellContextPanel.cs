/*
 * Panel for an entrance cell with a single action that either moves or attacks, depending on the
 * cell. Show labels the button accordingly, and UpdateActions points the shared moveAttack action
 * at Move or Attack with the matching availability check.
 */
using Torretix.Input;
using System;
using UnityEngine;
using UnityEngine.UI;

public class EntranceCellContextPanel : BaseContextPanel {

	[SerializeField]
	Image roomIcon;

	[SerializeField]
	Button moveAttackButton;
	
	[SerializeField]
	Text moveAttackButtonText;
	
	EntranceCell entranceCell;

	protected ActionSetup moveAttack = new ActionSetup { name = UIActionNames.MOVE };

	public override Type GetAssociatedType(){
		return typeof(EntranceCell);
	}

	protected override void Awake(){
		base.Awake();
		actions.Add(moveAttack.name, moveAttack);
	}

	public override void Show(IContextual contextual){
		entranceCell = contextual as EntranceCell;
		roomIcon.sprite = SpriteBase.GetSprite(entranceCell.settings.baseSpriteName);
		
		// A cell that is neither move nor attack only logs a warning and keeps whatever label text
		// was there before.
		if(entranceCell.IsMove()){
			moveAttackButtonText.text = "ui_move".Localize();
		}else if(entranceCell.IsAttack()){
			moveAttackButtonText.text = "ui_attack".Localize();
		}else{
			Debug.LogWarning("CAL");
		}

		base.Show(contextual);
	}

	protected override void UpdateActions()
	{
		base.UpdateActions();
		
		moveAttack.name = UIActionNames.MOVE;
		// Anything that is not a move falls through to Attack here, whereas Show also checks
		// IsAttack before labelling.
		if(entranceCell.IsMove()){
			moveAttack.action = entranceCell.Move;
			moveAttack.description = "ui_move".Localize();
		}else{
			moveAttack.action = entranceCell.Attack;
			moveAttack.description = "ui_attack".Localize();
		}
		moveAttack.availability = entranceCell.IsMove() ? entranceCell.IsMoveAvailable() : entranceCell.IsAttackAvailable();
		moveAttack.inaccessibleMessage = "Nope";
	}
}
