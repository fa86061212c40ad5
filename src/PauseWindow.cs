/*
 * Pause menu window. Awake wires the menu buttons to GameUtilities actions. Open saves the
 * location outside the world editor, marks the controller paused, shows gamepad help and offsets
 * the window when a gamepad is present, and hides notifications. Close reverses these steps.
 */
using Torretix.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PauseWindow : BlockInteractionWindow
{
    [SerializeField]
    private PauseWindowController pauseController;

    [SerializeField]
    private GamepadHelp gamepadHelp;

    [SerializeField]
    private Button restartButton;

    [SerializeField]
    private Button mainMenuButton;

    [SerializeField]
    private Button editorButton;

    [SerializeField]
    private Button quitButton;

    private void Awake()
    {
        // Listeners are added once and bound to the GameUtilities instance that exists at Awake.
        mainMenuButton.onClick.AddListener(GameUtilities.Instance.LoadMainMenu);
        restartButton.onClick.AddListener(GameUtilities.Instance.RestartCurrentLevel);
        quitButton.onClick.AddListener(GameUtilities.Instance.Exit);
        editorButton.onClick.AddListener(GameUtilities.Instance.LoadEditor);        
    }

    public override void Open()
    {
        base.Open();
        InputManager.Select(GetFirstSelected());

        // The location is saved only when no WorldEditor instance exists.
        if (WorldEditor.Instance == null) {
            Location.Instance.Save(false);
        }

        if (pauseController != null) {
            pauseController.Paused = true;
        }

        if (InputManager.IsGamepadPresent) {
            if (gamepadHelp != null) {
                gamepadHelp.gameObject.SetActive(true);
            }
            // The 180-unit offset is applied only with a gamepad; Close resets the position to
            // zero in both cases.
            transform.localPosition = new Vector3(180, 0, 0);
        }

        NotificationPanel.Instance.gameObject.SetActive(false);
    }

    public override void Close()
    {
        base.Close();
        if (pauseController != null) {
            pauseController.Paused = false;
        }
           
        if (gamepadHelp != null) {
            gamepadHelp.gameObject.SetActive(false);
        }
        transform.localPosition = Vector3.zero;
        NotificationPanel.Instance.gameObject.SetActive(true);
    }

    public void ResetProgress()
    {
        UIManager.Instance.CloseActiveWindow(true);
        // Flags are set before Save so both reach disk together.
        StreamedSaves.Set("newGameStarted", true);
        StreamedSaves.Set("FromSave", false);
        StreamedSaves.Save();
        if (MusicController.DoesInstanceExist()) {
            MusicController.Instance.GoToDefaultSound(0f);
        }
    }

    public void Quit()
    {
        // Both answers exit. The action paired with the ui_sure text opens the feedback form
        // first, and the one paired with ui_quit exits directly.
        UIManager.Instance.GetWindow<ModalWindow>().Show(LocalizationExtensions.Localize("ui_give_feedback"), null, ModalWindow.InformationType.INFO,
            () =>
            {
                GameUtilities.Instance.OpenFeedbackForm();
                GameUtilities.Instance.Exit();
            }
           , LocalizationExtensions.Localize("ui_sure"), GameUtilities.Instance.Exit, LocalizationExtensions.Localize("ui_quit"));

    }
}
