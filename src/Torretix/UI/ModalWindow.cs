/*
 * Modal dialog with a caption, a message, up to two buttons and a header tinted by information
 * type. Show fills in and configures these parts, then asks UIManager to open the dialog as a
 * modal window. Any visible button or the Cancel action closes it. Parts hidden for one message
 * are reactivated in OnDisable, so the next Show starts with every part visible.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Torretix.UI {
	/// <summary>
	/// This window blocks all user interactions and displays important message.
	/// </summary>
	public class ModalWindow : BlockInteractionWindow {
		public enum InformationType { INFO, WARNING, ERROR }

		[SerializeField]
		private Image header;
		[SerializeField]
		private Text caption, message, firstButtonLabel, secondButtonLabel;
		[SerializeField]
		private Button firstButton, secondButton;
		[SerializeField]
		private Color32 infoColor, warningColor, errorColor;

		public void Show(string captionText, string messageText, InformationType infoType, System.Action firstButtonAction, string firstButtonLabelText, System.Action secondButtonAction = null, string secondButtonLabelText = null) {
			SetAllTextLabels(captionText, messageText);
			SetButton(firstButton, firstButtonAction, firstButtonLabel, firstButtonLabelText);
			SetButton(secondButton, secondButtonAction, secondButtonLabel, secondButtonLabelText);
			SetHeaderColor(infoType);
			UIManager.Instance.OpenModalWindow<ModalWindow>();
		}

		protected override void OnDisable() {
			base.OnDisable();
			caption.gameObject.SetActive(true);
			message.gameObject.SetActive(true);
			firstButton.gameObject.SetActive(true);
			secondButton.gameObject.SetActive(true);
		}

		private void Update() {
			// Cancel closes the window the way a button does, but it runs no button action.
			if (InputManager.Instance.player.GetButtonDown("Cancel")) {
				UIManager.Instance.CloseActiveWindow(true);
			}
		}

		private void SetAllTextLabels(string captionText, string messageText) {
			SetTextLabel(caption, captionText);
			SetTextLabel(message, messageText);
		}

		private void SetTextLabel(Text label, string text) {
			// Null or empty text hides the label instead of showing a blank line.
			if (string.IsNullOrEmpty(text)) {
				label.gameObject.SetActive(false);
			}
			else {
				label.text = text;
			}
		}

		private void SetButton(Button button, System.Action buttonAction, Text buttonLabel, string buttonLabelText) {
			// A button is hidden only when it has neither an action nor a label. For example,
			// passing only a label gives a button that just closes the window.
			if (buttonAction == null && string.IsNullOrEmpty(buttonLabelText)) {
				button.gameObject.SetActive(false);
			}
			else {
				button.onClick.RemoveAllListeners();
				// The close listener is added before the caller's action, so on click the window
				// closes first and the action runs afterwards.
				button.onClick.AddListener(()=> {
					UIManager.Instance.CloseActiveWindow(true);
				});
				if (buttonAction != null) {
					button.onClick.AddListener(()=> {
						buttonAction();
					});
				}
				buttonLabel.text = buttonLabelText;
			}
		}

		private void SetHeaderColor(InformationType infoType) {
			// Any other enum value leaves the header with its previous color.
			switch (infoType) {
				case InformationType.INFO: header.color = infoColor; break;
				case InformationType.WARNING: header.color = warningColor; break;
				case InformationType.ERROR: header.color = errorColor; break;
			}
		}
	}
}
