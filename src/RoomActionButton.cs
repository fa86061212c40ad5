/*
 * Shows a room action either as an on-screen button at a world position or, when a gamepad is
 * present, as an action handed to GamepadControls. Awake stores the component in the static
 * Instance, so callers reach the most recently awakened button. Close hides the button and
 * withdraws any gamepad action, and it also runs whenever SelectionManager raises its deselection
 * event. Gamepad toggles refresh the icon.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Torretix.Input;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

public class RoomActionButton : MonoBehaviour
{				
	public static RoomActionButton Instance;
				
	[SerializeField]
	private Image actionButtonImage;

	[SerializeField]
	private Image actionButtonIcon;

	private Button actionButton;

	private Text buttonLabel;
	
	private Animator animator;
	
	private CanvasGroup canvasGroup;

	private ActionSetup activeActionSetup;

	[UsedImplicitly]
    private void Awake()
    {
	    Instance = this;
	    
	    actionButton = GetComponent<Button>();
	    buttonLabel = GetComponentInChildren<Text>();
	    animator = GetComponent<Animator>();
	    canvasGroup = GetComponent<CanvasGroup>();
    }

    [UsedImplicitly]
    private void OnEnable()
    {
	    SelectionManager.deselectedEvent += Close;
	    InputManager.GamepadControlEnabled += UpdateButtonIconState;
	    InputManager.GamepadControlDisabled += UpdateButtonIconState;
    }

    [UsedImplicitly]
    private void OnDisable()
    {
	    SelectionManager.deselectedEvent -= Close;

	    if (InputManager.DoesInstanceExist())
	    {
		    InputManager.GamepadControlEnabled -= UpdateButtonIconState;
		    InputManager.GamepadControlDisabled -= UpdateButtonIconState;
	    }
    }
	
	public void SetAction(ActionSetup actionSetup, Vector3 worldPosition, Color32 buttonImageColor)
	{
		// With a gamepad present, no button is shown; the setup is remembered so Close can later
		// remove it from GamepadControls.
		if (InputManager.IsGamepadPresent)
		{
			activeActionSetup = actionSetup;
			GamepadControls.Instance.AddAction(actionSetup);
			return;
		}
		
		SetButton(actionSetup.action, actionSetup.description, worldPosition, buttonImageColor);
	}
	
	public void SetButton(Action buttonAction, string buttonLabelText, Vector3 worldPosition, Color32 buttonImageColor)
	{
		// Nothing opens while a character is selected.
		if (CharacterSelection.Instance.IsCharacterSelected())
		{
			return;
		}
		animator.SetBool("IsOpen", true);
		// Close leaves the button non-interactable; this coroutine re-enables it only at the end
		// of the current frame.
		StartCoroutine(EnableButton());
		actionButtonImage.color = buttonImageColor;
		canvasGroup.blocksRaycasts = true;
		// Clearing first means a click runs only the latest action, even after repeated SetButton
		// calls.
		actionButton.onClick.RemoveAllListeners();
		actionButton.onClick.AddListener(
			() =>
			{
				buttonAction();
			});
			
		buttonLabel.text = buttonLabelText;
		
		SetPosition(worldPosition);
		UpdateButtonIconState();
	}

	private void UpdateButtonIconState()
	{
		List<Image> icons = new List<Image>{actionButtonIcon};
		
		// Pairs the single icon with the "Submit" input name, by list position.
		GamepadUtilities.UpdateButtons(icons, new List<string> {"Submit"});
	}

	private IEnumerator EnableButton()
	{
		yield return new WaitForEndOfFrame();
		actionButton.interactable = true;
	}

	private void SetPosition(Vector3 worldPosition)
	{
		transform.position = worldPosition;
	}
	
	public void Close()
	{
		animator.SetBool("IsOpen", false);
		actionButton.interactable = false;
		canvasGroup.blocksRaycasts = false;

		// Only the gamepad path in SetAction sets this, and nulling it means repeated Close calls
		// remove the action once.
		if (activeActionSetup != null)
		{
			GamepadControls.Instance.RemoveAction(activeActionSetup);
			activeActionSetup = null;
		}
	}
}
