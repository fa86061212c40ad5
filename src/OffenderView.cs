/*
 * List entry that shows a CharacterData's name; Setup stores the item and then refreshes the
 * label.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Torretix.UI;

public class OffenderView : MonoBehaviour, IUIContainerItem {

	[SerializeField] Text nameLabel;

	private CharacterData data;

	public OffenderView()
	{

	}

	public void Setup(object itemData, IUIContainer container)
	{
		data = itemData as CharacterData;
		UpdateState();
	}

	public void UpdateState()
	{
		// Setup must run first, because data is null until then.
		nameLabel.text = data.Name;
	}

	public GameObject GetGameObject()
	{
		return gameObject;
	}
}
