/*
 * Edits the brown, green, purple and white amounts of a storage room, with each field mapped to
 * the property of the same name. Edits to a default preset are refused while a brush is present.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class WorldEditorStorageRoomContextPanel : WorldEditorBaseRoomContextPanel
{
	[SerializeField] private UIEditableField brown;
	[SerializeField] private UIEditableField green;
	[SerializeField] private UIEditableField purple;
	[SerializeField] private UIEditableField white;
	
	private StorageRoomData data;
	public override Type GetAssociatedType()
	{
		return typeof(StorageRoomData);
	}

	public override void Show(IContextual contextual)
	{
		base.Show(contextual);

		data = GetData() as StorageRoomData;
		brown.Setup("brown", data.Brown.ToString(), ApplyDataChange);
		green.Setup("green", data.Green.ToString(), ApplyDataChange);
		purple.Setup("purple", data.Purple.ToString(), ApplyDataChange);
		white.Setup("white", data.White.ToString(), ApplyDataChange);
	}

	public override void ApplyDataChange()
	{
		if (brush != null && GetData().isDefault)
		{
			Debug.Log("Trying to mod default preset");
			return;
		}
		
		base.ApplyDataChange();
		// Each count is parsed on its own, so texts 5, empty, x and 2 store Brown 5, Green 0,
		// Purple 0 and White 2.
		data.Brown = int.TryParse(brown.GetValue(), out var parsedInt) ? parsedInt : 0;
		data.Green = int.TryParse(green.GetValue(), out parsedInt) ? parsedInt : 0;
		data.Purple = int.TryParse(purple.GetValue(), out parsedInt) ? parsedInt : 0;
		data.White = int.TryParse(white.GetValue(), out parsedInt) ? parsedInt : 0;
	}
}
