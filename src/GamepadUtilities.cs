using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;


/// <summary>
/// Handles gamepad icons and interface stuff
/// </summary>
public class GamepadUtilities : MonoBehaviour {
	static GamepadIcons gamepadIcons;



	/// <summary>
	/// Updates the button prompt on screen with proper button icon and makes it visible
	/// </summary>
	/// <param name="buttons">List of buttons to be updated</param>
	/// <param name="actions">List of actions to update against</param>
	/// <param name="forceActive">If we force button icon to be visible</param>
	public static void UpdateButtons(List<Image> buttons, List<string> actions, bool forceActive = true, List<Button> realButtons = null) {
		// The icon asset is loaded on first use and kept in the static field for every later call.
		if(gamepadIcons == null) gamepadIcons = Resources.Load<GamepadIcons>("GamepadIcons");

		if(InputManager.IsGamepadPresent && forceActive) {
			// actions is read at the same index as buttons, so it needs at least as many entries.
			// Null image slots are skipped.
			for(int i = 0; i < buttons.Count; i++) {
				if(buttons[i] != null) {
					buttons[i].sprite = gamepadIcons.GetIconSprite(actions[i]);
					buttons[i].SetNativeSize();
					buttons[i].gameObject.SetActive(true);
				}
			}
		} else {
			foreach(var button in buttons) {
				if(button != null) button.gameObject.SetActive(false);
			}
		}

		if (realButtons != null) {
			// realButtons is read at each image's index, so it needs at least buttons.Count
			// entries. This runs after the show/hide pass, so an icon whose button is not
			// interactable stays hidden even when forceActive is set.
			for(int i = 0; i < buttons.Count; i++) {
				var but = realButtons[i];
				var img = buttons[i];
				if(img != null && but != null) {
					if (but.interactable == false) {
						Debug.Log("Disable " + but.name + " inter " + but.interactable + " button "+ img.name);
						img.gameObject.SetActive(false);
					}
				}
			}
 		}




	}
}
