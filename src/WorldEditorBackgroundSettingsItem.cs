/*
 * A list row that shows a settings object's key; a click toggles isSelected and passes the data
 * object to the container's MarkItemClicked.
 */
using UnityEngine;
using UnityEngine.UI;
using Torretix.UI;
using UnityEngine.EventSystems;

public class WorldEditorBackgroundSettingsItem : MonoBehaviour, IUIContainerItem, ISelectHandler {

	[SerializeField]
	Text label;

	bool isSelected;
	Settings data;
	IUIContainer container;

	public void OnSelect (BaseEventData eventData)
	{
	}

	public void OnClick() {
		isSelected = !isSelected;
		UpdateState ();
		container.MarkItemClicked (data);
	}

	public void Setup(object itemData, IUIContainer c) {
		data = itemData as Settings;
		container = c;
		UpdateState ();
	}

	public void UpdateState() {
		label.text = data.key;
	}

	public GameObject GetGameObject() {
		return this.gameObject;
	}
}
