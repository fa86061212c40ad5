/*
 * Edits a money storage room's initial money and money cap. Changes are skipped when a brush is
 * present and the data is a default preset.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class WorldEditorMoneyStorageRoomContextPanel : WorldEditorBaseRoomContextPanel
{
	[SerializeField] private UIEditableField initialMoney;
	[SerializeField] private UIEditableField moneyCap;
	
	private MoneyStorageRoomData data;
	public override Type GetAssociatedType()
	{
		return typeof(MoneyStorageRoomData);
	}

	public override void Show(IContextual contextual)
	{
		base.Show(contextual);

		data = GetData() as MoneyStorageRoomData;
		initialMoney.Setup("Initial money", data.InitialMoney.ToString(), ApplyDataChange);
		moneyCap.Setup("Money cap", data.MoneyCap.ToString(), ApplyDataChange);
	}

	public override void ApplyDataChange()
	{
		if (brush != null && GetData().isDefault)
		{
			Debug.Log("Trying to mod default preset");
			return;
		}
		
		base.ApplyDataChange();
		// Non-numeric text stores 0, and both values are written after base.ApplyDataChange.
		data.InitialMoney = int.TryParse(initialMoney.GetValue(), out var parsed) ? parsed : 0;
		data.MoneyCap = int.TryParse(moneyCap.GetValue(), out parsed) ? parsed : 0;
	}
}
