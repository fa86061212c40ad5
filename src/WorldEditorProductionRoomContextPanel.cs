/*
 * Edits a production room's production rate, and skips edits to a default preset while a brush is
 * present.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class WorldEditorProductionRoomContextPanel : WorldEditorBaseRoomContextPanel
{
	[SerializeField] private UIEditableField productionRate;
	
	private ProductionRoomData data;
	public override Type GetAssociatedType()
	{
		return typeof(ProductionRoomData);
	}

	public override void Show(IContextual contextual)
	{
		base.Show(contextual);

		data = GetData() as ProductionRoomData;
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
		// float.Parse throws on empty or non-numeric text, after base.ApplyDataChange has already
		// run.
		data.productionRate = float.Parse(productionRate.GetValue());
	}
}
