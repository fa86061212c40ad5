/*
 * Edits a research room's production rate, and refuses changes to a default preset while a brush
 * is present.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class WorldEditorResearchRoomContextPanel : WorldEditorBaseRoomContextPanel
{
	[SerializeField] private UIEditableField productionRate;
	
	private ResearchRoomData data;
	public override Type GetAssociatedType()
	{
		return typeof(ResearchRoomData);
	}

	public override void Show(IContextual contextual)
	{
		base.Show(contextual);

		data = GetData() as ResearchRoomData;
		productionRate.Setup("Production speed", data.productionRate.ToString(), ApplyDataChange);
	}

	public override void ApplyDataChange()
	{
		if (brush != null && GetData().isDefault)
		{
			Debug.Log("Trying to mod default preset");
			return;
		}
		
		base.ApplyDataChange();
		// Unlike TryParse, float.Parse throws on empty or non-numeric input, and it runs after
		// base.ApplyDataChange.
		data.productionRate = float.Parse(productionRate.GetValue());
	}
}
