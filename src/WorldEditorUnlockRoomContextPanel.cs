/*
 * Edits the key of an unlock room's lock through one text field, and skips edits to a default
 * preset while a brush is present.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class WorldEditorUnlockRoomContextPanel : WorldEditorBaseRoomContextPanel
{
	[SerializeField] private UIEditableField unlockName;

	private UnlockRoomData data;
	public override Type GetAssociatedType()
	{
		return typeof(UnlockRoomData);
	}

	public override void Show(IContextual contextual)
	{
		base.Show(contextual);
		
		data = GetData() as UnlockRoomData;
		// A missing lock is created in Show so that both the field and ApplyDataChange have a lock
		// to read and write.
		if (data.lockData == null)
		{
			data.lockData = new Lock();
		}
		unlockName.Setup("unlockName", data.lockData.key, ApplyDataChange);
	}

	public override void ApplyDataChange()
	{
		if (brush != null && GetData().isDefault)
		{
			Debug.Log("Trying to mod default preset");
			return;
		}
		
		base.ApplyDataChange();
		data.lockData.key = unlockName.GetValue();
	}
}
