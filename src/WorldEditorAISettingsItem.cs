/*
 * A list row for one LocationAISettings entry. Edits to the money and attack delay fields are
 * parsed into that object, and UpdateState then rewrites the fields from it, so text that doesn't
 * parse shows as 0. Delete asks the location settings window to drop this row, and the character
 * picker replaces aiCharacterSet with the chosen set.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Torretix.UI;

public class WorldEditorAISettingsItem : MonoBehaviour, IUIContainerItem {

	[SerializeField]
	InputField maxMoneyLabel;
	[SerializeField]
	InputField attackDelay;
	[SerializeField]
	Text objectFieldLabel;

	LocationAISettings locationAISettings;

	public void Setup (object itemData, IUIContainer container) {
		locationAISettings = itemData as LocationAISettings;
		UpdateState ();
	}

	public void UpdateState() {
		maxMoneyLabel.text = locationAISettings.maxMoney.ToString ();
		attackDelay.text = locationAISettings.attackDelay.ToString ();
		objectFieldLabel.text = "Chars: " + locationAISettings.aiCharacterSet.Count;
	}

	public GameObject GetGameObject() {
		return this.gameObject;
	}

	public void OnChangeMoney(string money) {
		int parsedMoney;
		locationAISettings.maxMoney = int.TryParse (money, out parsedMoney) ? parsedMoney : 0;
		UpdateState ();

	}

	public void OnChangeAttackDelay(string delay) {
		float parsedDelay;
		locationAISettings.attackDelay = float.TryParse (delay, out parsedDelay) ? parsedDelay : 0;
		UpdateState ();
	}

	public void OnDelete() {
		SingletonMonoBehaviour<UIManager>.Instance.GetWindow<WorldEditorLocationSettingsWindow>().RemoveAISettings (this);
	}

	public void OnSelectCharacters() {
		// Only characters whose fraction is above 1 are offered; the current set is passed in as
		// the preselection.
		SingletonMonoBehaviour<UIManager>.Instance.OpenModalWindow<WorldEditorSettingSelectionWindow>().ListSettings (Database<CharacterData>.GetInstance().GetAll(c => c.fraction > 1), s => {
			locationAISettings.aiCharacterSet = s as List<WeightedSettings>;
			UpdateState ();
		}, true, locationAISettings.aiCharacterSet, true);
	}

}
