/*
 * Shows and edits a heal room's heal and rest speeds. When a brush is present and the data is a
 * default preset, the edit is logged and refused.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class WorldEditorHealRoomContextPanel : WorldEditorBaseRoomContextPanel
{
	[SerializeField] private UIEditableField healSpeed;
	[SerializeField] private UIEditableField restSpeed;
	
	private HealRoomData data;
	public override Type GetAssociatedType()
	{
		return typeof(HealRoomData);
	}

	public override void Show(IContextual contextual)
	{
		base.Show(contextual);

		data = GetData() as HealRoomData;
		healSpeed.Setup("Heal speed", data.healSpeed.ToString(), ApplyDataChange);
		restSpeed.Setup("Rest speed", data.restSpeed.ToString(), ApplyDataChange);
	}

	public override void ApplyDataChange()
	{
		if (brush != null && GetData().isDefault)
		{
			Debug.Log("Trying to mod default preset");
			return;
		}
		
		base.ApplyDataChange();
		// float.Parse throws on empty or non-numeric text, so a bad heal speed also leaves
		// restSpeed unwritten.
		data.healSpeed = float.Parse(healSpeed.GetValue());
		data.restSpeed = float.Parse(restSpeed.GetValue());
	}
}
