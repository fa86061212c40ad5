/*
 * A prompt that shows a label and an input field, passes the entered text to the caller's callback
 * and then closes the active window; isSetting makes OnCompleteInput do nothing while SetupPrompt
 * is filling the fields.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Torretix.UI;

public class TextInputPromptWindow : BlockInteractionWindow {
	[SerializeField]
	private Text label;

	[SerializeField]
	private InputField inputField;

	Action <string> onCompleteAction;
	bool isSetting;

	public void SetupPrompt(string text, Action <string> callback, string defaultText = "") {
		isSetting = true;
		label.text = text;
		inputField.text = defaultText;
		onCompleteAction = callback;
		isSetting = false; 
	}

	public void OnCompleteInput() {
		if (isSetting)
			return;
		onCompleteAction.Invoke (inputField.text);
		SingletonMonoBehaviour<UIManager>.Instance.CloseActiveWindow(true);
	}

}
