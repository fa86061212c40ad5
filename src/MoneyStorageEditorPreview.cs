using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Editor preview on a money storage room cell: its initial money and cap as text, redrawn whenever
/// the data changes (WorldEditorCell.UpdateStoragePreview).
/// </summary>
public class MoneyStorageEditorPreview : MonoBehaviour, IBaseStorageEditorPreview<MoneyStorageRoomData>
{
	[SerializeField]
	private Text label;

	public void UpdatePreview(MoneyStorageRoomData data)
	{
		label.text = "$" + data.InitialMoney + " / " + data.MoneyCap;
	}
}
