/*
 * Holds the pause flag and opens or closes the pause window from input. Start toggles pause, and
 * Cancel resumes only while paused. Pause also switches to the pause music, and Continue restores
 * the default sound.
 */
using Torretix.UI;
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PauseWindowController : MonoBehaviour
{
    /// <summary>
    /// PauseWindow's Open and Close also set this, so it follows the window however it is closed.
    /// </summary>
    public bool Paused 
    { 
        get; 
        set; 
    }

    public void Continue()
    {        
        UIManager.Instance.CloseActiveWindow(true);
        if (MusicController.DoesInstanceExist()) {
            MusicController.Instance.GoToDefaultSound(0f);
        }
        Paused = false;
    }

    public void Pause()
    {
        UIManager.Instance.OpenWindow(UIManager.Instance.GetWindow<PauseWindow>(), true);
        if (MusicController.DoesInstanceExist()) {
            MusicController.Instance.GoToPauseSound(0f);
        }
        Paused = true;
    }

    private void Update()
    {
        // Start is checked first, so a Cancel press in the same frame is ignored.
        if (InputManager.Instance.player.GetButtonDown("Start")) {
            TogglePause();
        } else if (InputManager.Instance.player.GetButtonDown("Cancel") && Paused) {
            Continue();
        }
    }

    /// <summary>
    /// Pausing is refused while any other window is open, so the pause menu never opens on top of
    /// one.
    /// </summary>
    public void TogglePause()
    {
        if (Paused)
        {
            Continue();
        }
        else if (!UIManager.Instance.IsAnyWindowOpen())
        {
            Pause();
        }
    }
}
