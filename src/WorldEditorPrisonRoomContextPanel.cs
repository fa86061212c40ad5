using System;
using System.Collections.Generic;
using Torretix.UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Edits a prison room: a spawns-character toggle and a prisoner name chosen in a modal picker from
/// characters of fraction 1. Edits to a default preset are refused while a brush is present.
/// </summary>
public class WorldEditorPrisonRoomContextPanel : WorldEditorBaseRoomContextPanel
{
	[SerializeField] private UIToggleField spawnsCharacter;
	
	private PrisonRoomData data;
	public override Type GetAssociatedType()
	{
		return typeof(PrisonRoomData);
	}

	public override void Show(IContextual contextual)
	{
		base.Show(contextual);

		data = GetData() as PrisonRoomData;
		spawnsCharacter.Setup("Spawns character", data.spawnsCharacter, ApplyDataChange);
	}

	public override void ApplyDataChange()
	{
		if (brush != null && GetData().isDefault)
		{
			Debug.Log("Trying to mod default preset");
			return;
		}
		
		base.ApplyDataChange();
		data.spawnsCharacter = spawnsCharacter.GetValue();
	}

	public void OnPrisonerSelectClicked()
	{
		UIManager.Instance.OpenModalWindow<WorldEditorSettingSelectionWindow>()
		.ListSettings(Database<CharacterData>.GetInstance().GetAll(c => c.fraction == 1), s =>
		{
			// Checked again inside the callback because characterName is written before
			// ApplyDataChange is called, so that method's own check would come too late to protect
			// it.
			if (brush != null && GetData().isDefault)
			{
				Debug.Log("Trying to mod default preset");
				return;
			}
			
			// Takes the first returned name. The current name is passed to the picker as a
			// one-element selection.
			data.characterName = (s as List<string>)[0];
			ApplyDataChange();
		}, false, new List<string>() { data.characterName }, false);
	}
}
