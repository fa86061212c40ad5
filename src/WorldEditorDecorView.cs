/*
 * A row for one decor key in the sorting bar. Setup takes the key and shows its sprite and name,
 * and each button forwards this row to the matching method of WorldEditorDecorSortingBar.Instance,
 * which acts on the row's position in its container.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Torretix.UI;

public class WorldEditorDecorView : MonoBehaviour, IUIContainerItem {

	[SerializeField]
	Image view;

	[SerializeField]
	Text label;

	[SerializeField]
	string key;

	int index;

	public void Setup(object itemData, IUIContainer c) {
		key = itemData as string;
		view.sprite = Database<NamedSprite>.GetInstance().GetItem(key).sprite;
		label.text = key;
	}

	public void UpdateState() {
	}

	public GameObject GetGameObject() {
		return this.gameObject;
	}

	public void OnMoveClick() {
		WorldEditorDecorSortingBar.Instance.Move (this);
	}

	public void OnRemoveClick() {
		WorldEditorDecorSortingBar.Instance.Remove (this);
	}

	public void OnUpClick() {
		WorldEditorDecorSortingBar.Instance.MoveUp (this);
	}

	public void OnDownClick() {
		WorldEditorDecorSortingBar.Instance.MoveDown (this);
	}

	public void OnFlipClick() {
		WorldEditorDecorSortingBar.Instance.Flip (this);
	}
}
