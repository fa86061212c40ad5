/*
 * Edits a sell room's sellability and junkie count. Default presets are not modified while a brush
 * is present.
 */
using System;
using UnityEngine;

public class WorldEditorSellRoomContextPanel : WorldEditorBaseRoomContextPanel
{
	[SerializeField] private UIEditableField sellability;
	[SerializeField] private UIEditableField junkieCount;
	
	private SellRoomData data;
	public override Type GetAssociatedType()
	{
		return typeof(SellRoomData);
	}

	public override void Show(IContextual contextual)
	{
		base.Show(contextual);

		data = GetData() as SellRoomData;
		sellability.Setup("Sellability", data.sellability.ToString(), ApplyDataChange);
		junkieCount.Setup("Junkie count", data.junkieCount.ToString(), ApplyDataChange);
	}

	public override void ApplyDataChange()
	{
		if (brush != null && GetData().isDefault)
		{
			Debug.Log("Trying to mod default preset");
			return;
		}

		base.ApplyDataChange();
		// Both values fall back to 0 on empty or non-numeric text; for example, abc gives a
		// sellability of 0.
		data.sellability = float.TryParse(sellability.GetValue(), out var parsedFloat) ? parsedFloat : 0;
		data.junkieCount = int.TryParse(junkieCount.GetValue(), out var parsedInt) ? parsedInt : 0;
	}
}
