/*
 * A list row for one background layer of the preset being edited. Name and quantity edits go
 * straight into its LocationBackgroundLayerSettings. Remove, reorder and duplicate are handed to
 * the background settings window, which finds this row's index in its container. The sprite picker
 * writes the chosen sprite keys into the layer and rebuilds the world editor background.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Torretix.UI;

public class WorldEditorBackgroundLayerItem : MonoBehaviour, IUIContainerItem {

	[SerializeField]
	InputField textField;

	[SerializeField]
	Text objectFieldLabel;

	[SerializeField]
	InputField quantityFieldLabel;

	LocationBackgroundLayerSettings backgroundLayerSettings;

	public void Setup (object itemData, IUIContainer container) {
		backgroundLayerSettings = itemData as LocationBackgroundLayerSettings;
		UpdateState ();
	}

	public void UpdateState() {
		quantityFieldLabel.text = backgroundLayerSettings.quantity.ToString ();
		textField.text = backgroundLayerSettings.key;
		objectFieldLabel.text = "Sprites: " + backgroundLayerSettings.sprites.Count;
	}

	public GameObject GetGameObject() {
		return this.gameObject;
	}

	public void OnChangeName(string newName) {
		backgroundLayerSettings.key = newName;
		UpdateState ();
	}

	public void OnQuantityChanged(string min) {
		int parsedQuantity;
		// Text that doesn't parse becomes 0, and UpdateState then shows that 0 in the field.
		backgroundLayerSettings.quantity = int.TryParse (min, out parsedQuantity) ? parsedQuantity : 0;
		UpdateState ();
	}

	public void OnRemoveClicked() {
		WorldEditorBackgroundSettingsWindow.Instance.Remove (this);
	}

	public void OnMoveUp() {
		WorldEditorBackgroundSettingsWindow.Instance.MoveUp (this);
	}

	public void OnMoveDown() {
		WorldEditorBackgroundSettingsWindow.Instance.MoveDown (this);
	}

	public void OnDuplicate() {
		WorldEditorBackgroundSettingsWindow.Instance.Duplicate (this);
	}

	public void OnObjectPickClicked() {
		// Ground and dig tile sprites, which the background window lists in its own dropdowns, are
		// left out of this picker.
		SingletonMonoBehaviour<UIManager>.Instance.OpenModalWindow<WorldEditorSettingSelectionWindow>().ListSettings (Database<NamedSprite>.GetInstance().GetAll(s => s.tag == "BackgroundImages" && s.subName != "GroundTiles" && s.subName != "GroundDigTiles"), s => {
			int parsedQuantity;
			// Quantity is read back from the field text first, so an edit not yet applied is kept;
			// the picked list is copied into a new list.
			backgroundLayerSettings.quantity = int.TryParse (quantityFieldLabel.text, out parsedQuantity) ? parsedQuantity : 0;
			backgroundLayerSettings.sprites = new List<string> (((List<string>)s).ToArray ());
			WorldEditor.Instance.layout.InitBackground ();
		}, true, backgroundLayerSettings.sprites, false);
	}
}
