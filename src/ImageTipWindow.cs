/*
 * Shows one image tip as a window. Show looks the tip up by sprite name, puts the sprite in the
 * image and opens the window through the UI manager. While the window is enabled it listens to the
 * input manager's gamepad enable and disable events. Each time the input mode changes, the close
 * control switches between the gamepad icon and the on-screen close button.
 */
using Torretix.UI;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ImageTipWindow : BlockInteractionWindow
{
    [SerializeField]
    private Text headerText;

    [SerializeField]
    private Image tipImage;

    /// <summary>
    /// Looked up by each sprite's asset name, so the tip id passed to Show must equal that name
    /// exactly; the first match in array order wins.
    /// </summary>
    [SerializeField]
    private Sprite[] allTipSprites = default;

    [SerializeField]
    private GameObject gamepadControls;

    [SerializeField]
    private GameObject closeButton;

    [SerializeField]
    private Image closeGamepadIcon;

    protected override void OnEnable()
    {
        base.OnEnable();
        InputManager.GamepadControlEnabled += UpdateButtonIconState;
        InputManager.GamepadControlDisabled += UpdateButtonIconState;
        // Called once directly because the events only report later changes, not the mode at the
        // moment the window is enabled.
        UpdateButtonIconState();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        // The static events are only unsubscribed while an input manager instance still exists.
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
        var result = GetTipSprite(tipId);
        // With no matching sprite the window is not opened and only a warning is logged.
        if (result != null)
        {
            tipImage.sprite = result;
            UIManager.Instance.OpenWindow(this);
        }
        else
        {
            Debug.LogWarning("There is no image tip for: " + tipId);
        }
    }

    public override void Close()
    {
        base.Close();
    }

    private Sprite GetTipSprite(string tipId)
    {
        for (int i = 0; i < allTipSprites.Length; i++)
        {
            if (allTipSprites[i].name == tipId)
                return allTipSprites[i];
        }
        return null;
    }
}
