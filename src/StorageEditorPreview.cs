using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Editor preview on a storage room cell: the room's initial products as text, redrawn whenever
/// the data changes (WorldEditorCell.UpdateStoragePreview).
/// </summary>
public class StorageEditorPreview : MonoBehaviour, IBaseStorageEditorPreview<StorageRoomData>
{
	[SerializeField]
	private Text label;

	public void UpdatePreview(StorageRoomData data)
	{
		label.text = "G " + data.Green + " P " + data.Purple + " B " + data.Brown + " W " + data.White;
	}
}
