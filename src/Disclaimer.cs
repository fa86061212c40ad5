/*
 * Notice window that closes on the Submit action and then hands focus back to the main menu. It
 * shows either button or gamepad control hints, switching whenever gamepad control is enabled or
 * disabled; every subscription made in OnEnable is removed in OnDisable, so a disabled window
 * stops reacting to these events.
 */
using UnityEngine;
using UnityEngine.UI;
using Torretix.UI;
using System.Collections.Generic;

public class Disclaimer : BlockInteractionWindow
{
    [Header("Controls")]
    [SerializeField] protected GameObject buttonControls = null;
    [SerializeField] protected GameObject gamepadControls = null;
    [SerializeField] protected Image submitIcon = null;

    /// <summary>
    /// Runs on any window close while this window is enabled, not only its own, and focuses the
    /// main menu screen each time.
    /// </summary>
    private void FocusMainMenu(Window window)
    {
        SingletonMonoBehaviour<FocusManager>.Instance.SetFocus(SingletonMonoBehaviour<MainMenuScreen>.Instance);
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        SingletonMonoBehaviour<UIManager>.Instance.OnWindowClose += FocusMainMenu;

        InputManager.GamepadControlEnabled += UpdateIconsState;
        InputManager.GamepadControlDisabled += UpdateIconsState;
        UpdateIconsState();
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        SingletonMonoBehaviour<UIManager>.Instance.OnWindowClose -= FocusMainMenu;

        InputManager.GamepadControlEnabled -= UpdateIconsState;
        InputManager.GamepadControlDisabled -= UpdateIconsState;
    }

    private void UpdateIconsState()
    {
        if (InputManager.IsGamepadPresent)
        {
            buttonControls.SetActive(false);
            gamepadControls.SetActive(true);
            var images = new List<Image>() { submitIcon };
            var names = new List<string>() { "Submit" };
            GamepadUtilities.UpdateButtons(images, names);
        }
        else
        {
            buttonControls.SetActive(true);
            gamepadControls.SetActive(false);
        }
    }

    void Update()
    {
        // Checked each frame while enabled; closes whichever window is active.
        if (SingletonMonoBehaviour<InputManager>.Instance.player.GetButtonDown("Submit"))
        {
            SingletonMonoBehaviour<UIManager>.Instance.CloseActiveWindow(true);
        }
    }
}
