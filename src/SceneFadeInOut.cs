using UnityEngine;

/// <summary>
/// Full-screen fade of a scene: it fades in when the scene starts and fades out on
/// StartSceneEnding. A scene load that waits for it (Login's and the menu's async loads, made with
/// allowSceneActivation off) is let through once the fade-out is over. One lives in each scene.
/// </summary>
public class SceneFadeInOut : SingletonMonoBehaviour<SceneFadeInOut>
{
    private enum FadeState { FadingIn, Shown, FadingOut, Ended }

    /// <summary>
    /// Black panel over the whole screen; its alpha is the fade.
    /// </summary>
    [SerializeField] private CanvasGroup fadeGroup;

    /// <summary>
    /// Seconds of real time, so a fade also runs while the game time is frozen.
    /// </summary>
    [SerializeField] private float fadeDuration = 0.5f;

    private FadeState state;
    private float stateStartTime;

    protected override void Awake()
    {
        base.Awake();
        SetState(FadeState.FadingIn);
        SetAlpha(1f);
    }

    /// <summary>
    /// True while the screen is fading in or out, and after the fade-out while the next scene
    /// loads.
    /// </summary>
    public bool IsInSceneTransition()
    {
        return state != FadeState.Shown;
    }

    public void StartSceneEnding()
    {
        if (state == FadeState.FadingOut || state == FadeState.Ended)
        {
            return;
        }
        SetState(FadeState.FadingOut);
    }

    private void Update()
    {
        float progress = fadeDuration > 0f ? (Time.realtimeSinceStartup - stateStartTime) / fadeDuration : 1f;

        if (state == FadeState.FadingIn)
        {
            if (progress >= 1f)
            {
                SetState(FadeState.Shown);
            }
            SetAlpha(1f - Mathf.Clamp01(progress));
        }
        else if (state == FadeState.FadingOut)
        {
            if (progress >= 1f)
            {
                SetState(FadeState.Ended);
                AllowWaitingSceneActivation();
            }
            SetAlpha(Mathf.Clamp01(progress));
        }
    }

    private static void AllowWaitingSceneActivation()
    {
        if (Login.asyncLoading != null)
        {
            Login.asyncLoading.allowSceneActivation = true;
        }
        if (GameUtilities.asyncMenuLoading != null)
        {
            GameUtilities.asyncMenuLoading.allowSceneActivation = true;
        }
    }

    private void SetState(FadeState newState)
    {
        state = newState;
        stateStartTime = Time.realtimeSinceStartup;
    }

    private void SetAlpha(float alpha)
    {
        fadeGroup.alpha = alpha;
        // The panel catches clicks only while it covers the scene.
        fadeGroup.blocksRaycasts = IsInSceneTransition();
    }
}
