/*
 * Shows a text tip as a window. Show sets the text to the localized string for the tip id and
 * opens the window through the UI manager; nothing in it can stop the window from opening. The
 * close control swaps between a gamepad icon and an on-screen button as the input manager reports
 * gamepad control turning on or off, with subscriptions held only while enabled.
 */
using Torretix.UI;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TipWindow : BlockInteractionWindow
{
    [SerializeField] private Text headerText;
    [SerializeField] private Text tipText;

    [SerializeField] private GameObject gamepadControls;
    [SerializeField] private GameObject closeButton;

    [SerializeField] private Image closeGamepadIcon;

    protected override void OnEnable()
    {
        base.OnEnable();
        InputManager.GamepadControlEnabled += UpdateButtonIconState;
        InputManager.GamepadControlDisabled += UpdateButtonIconState;
        // Applies the current input mode at once, since the events only cover later changes.
        UpdateButtonIconState();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        if (InputManager.DoesInstanceExist())
        {
            InputManager.GamepadControlEnabled -= UpdateButtonIconState;
            InputManager.GamepadControlDisabled -= UpdateButtonIconState;
        }
    }

    protected virtual void UpdateButtonIconState()
    {
        if (InputManager.IsGamepadPresent)
        {
            gamepadControls.SetActive(true);
            closeButton.gameObject.SetActive(false);

            List<Image> images = new List<Image>()
            {
                closeGamepadIcon
            };

            GamepadUtilities.UpdateButtons(images, new List<string>()
            {
                "Cancel"
            });
        }
        else
        {
            closeButton.gameObject.SetActive(true);
            gamepadControls.SetActive(false);
        }
    }

    public void Show(string tipId)
    {
        tipText.text = tipId.Localize();
        UIManager.Instance.OpenWindow(this);
    }

    public override void Close()
    {
        base.Close();
    }
}
