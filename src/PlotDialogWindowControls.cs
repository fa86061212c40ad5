/*
 * Handles input for the plot dialog window found in a parent. Input is ignored for
 * inputProcessingDelay seconds after enabling; a press of "Next" arms processing, a release
 * advances the dialog, and holding for holdTime seconds hides the window while two fill images
 * show the progress. Gamepad enable and disable events swap the button and gamepad hints.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlotDialogWindowControls : MonoBehaviour
{
    [SerializeField]
    private GameObject buttonControls;
    [SerializeField]
    private GameObject gamepadControls;
    [SerializeField]
    private Image nextSkipButtonIcon;
    [SerializeField]
    private Image mouseNextSkipButtonSihlouette;
    [SerializeField]
    private Image gamepadNextSkipButtonSihlouette;
    private float holdTime = 1f;
    [SerializeField]
    private float inputProcessingDelay = 0.4f;

    private float timeSinceStarted;
    private float timePressed;
    private PlotDialogWindow _plotDialogWindow;
    private bool inputProcessingEnabled;

    private void Awake()
    {
        _plotDialogWindow = GetComponentInParent<PlotDialogWindow>();
    }
        
    private void OnEnable()
    {
        InputManager.GamepadControlEnabled += UpdateButtonIconState;
        InputManager.GamepadControlDisabled += UpdateButtonIconState;
        UpdateButtonIconState();
        timeSinceStarted = Time.realtimeSinceStartup;
    }

    protected void OnDisable()
    {
        if (!SingletonMonoBehaviour<InputManager>.DoesInstanceExist()) return;
        InputManager.GamepadControlEnabled -= UpdateButtonIconState;
        InputManager.GamepadControlDisabled -= UpdateButtonIconState;
    }

    protected virtual void UpdateButtonIconState()
    {
        if (InputManager.IsGamepadPresent)
        {
            buttonControls.SetActive(false);
            gamepadControls.SetActive(true);

            List<Image> controlIcons = new List<Image>
            {
                nextSkipButtonIcon
            };

            GamepadUtilities.UpdateButtons(controlIcons, new List<string> { "Next" });
        }
        else
        {
            buttonControls.SetActive(true);
            gamepadControls.SetActive(false);
        }
    }

    private void Update()
    {
        // Real time is used, so the delay ignores the time scale.
        if (Time.realtimeSinceStartup - timeSinceStarted < inputProcessingDelay)
        {
            return;
        }

        // Only a press that starts after the delay arms input, since GetButtonDown is true just
        // for the frame of the press.
        if (SingletonMonoBehaviour<InputManager>.Instance.player.GetButtonDown("Next"))
        {
            inputProcessingEnabled = true;
        }

        if (!inputProcessingEnabled)
        {
            return;
        }

        // The fill is reset every frame and is only filled again below while the button is held
        // past 0.1 s.
        SetSiglouetteFillAmount(0);

        // A release before holdTime advances the dialog and disarms until the next press.
        if (SingletonMonoBehaviour<InputManager>.Instance.player.GetButtonUp("Next"))
        {
            _plotDialogWindow.RefreshView();
            inputProcessingEnabled = false;
        }

        timePressed = SingletonMonoBehaviour<InputManager>.Instance.player.GetButtonTimePressed("Next");

        // Held for 0.55 s the fill shows 0.55; at 1 s the window hides, and a hold under 0.1 s
        // shows no fill.
        if (timePressed >= holdTime)
        {
            // Disarming here keeps the later release from also advancing the dialog.
            inputProcessingEnabled = false;
            _plotDialogWindow.Hide();
        }
        else if (timePressed > 0.1f)
        {
            SetSiglouetteFillAmount(timePressed / holdTime);
        }
    }

    private void SetSiglouetteFillAmount(float amount)
    {
        gamepadNextSkipButtonSihlouette.fillAmount = amount;
        mouseNextSkipButtonSihlouette.fillAmount = amount;
    }
}
