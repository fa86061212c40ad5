/*
 * Hooks the global exception handler at Start and, on the first reported error, unsubscribes and
 * shows one modal error window offering restart or continue.
 */
using Torretix.UI;
using UnityEngine;

public class ErrorWatchdog : MonoBehaviour
{
    private void Start()
    {
        ExceptionHandler.Init();
        ExceptionHandler.OnError += ErrorCatched;
    }

    private void ErrorCatched()
    {
        ExceptionHandler.OnError -= ErrorCatched;
        UIManager.Instance.GetWindow<ModalWindow>().Show("ui_error".Localize(),
            "ui_error_message".Localize(), ModalWindow.InformationType.ERROR,
            () => { SingletonMonoBehaviour<GameUtilities>.Instance.RestartCurrentLevel(); },
            "ui_restart".Localize(), OnContinueClicked, "ui_continue".Localize());
    }

    public void OnContinueClicked()
    {
        // Continue closes the dialog, disables the handler and resets time; with the callback
        // already removed, later errors open no window.
        UIManager.Instance.CloseActiveWindow(true);
        ExceptionHandler.Disable();
        TimeManager.ResetTime();
    }
}
