using DG.Tweening;
using UnityEngine;

/// <summary>
/// Background music and the button click. The normal theme plays from the start, the battle theme
/// while a fight goes on; the pause menu turns the music down and back up through the "Music"
/// category volume, on top of the volume the player set in the options.
/// </summary>
public class MusicController : SingletonMonoBehaviour<MusicController>
{
    private const string musicCategory = "Music";
    private const string volumeTweenId = "MusicController.volume";

    [SerializeField] private string normalTheme = "MainTheme";
    [SerializeField] private string battleTheme = "BattleTheme";
    [SerializeField] private string buttonClickSound = "Click";

    /// <summary>
    /// Share of the player's music volume kept while the game is paused.
    /// </summary>
    [SerializeField] private float pauseVolume = 0.3f;

    private string currentTheme;
    private float volumeFactor = 1f;

    private void Start()
    {
        PlayTheme(normalTheme);
    }

    /// <summary>
    /// Does nothing when the scene has no music controller.
    /// </summary>
    public static void PlayBattleTheme()
    {
        if (DoesInstanceExist())
        {
            Instance.PlayTheme(Instance.battleTheme);
        }
    }

    public static void BackToNormalTheme()
    {
        if (DoesInstanceExist())
        {
            Instance.PlayTheme(Instance.normalTheme);
        }
    }

    public void PlayOnButtonClickSound()
    {
        AudioController.Play(buttonClickSound);
    }

    /// <summary>
    /// Turns the music down to the pause level over time seconds of real time.
    /// </summary>
    public void GoToPauseSound(float time)
    {
        FadeVolume(pauseVolume, time);
    }

    public void GoToDefaultSound(float time)
    {
        FadeVolume(1f, time);
    }

    private void PlayTheme(string theme)
    {
        if (theme == currentTheme)
        {
            return;
        }
        currentTheme = theme;
        AudioController.Play(theme);
    }

    private void FadeVolume(float factor, float time)
    {
        DOTween.Kill(volumeTweenId);
        if (time <= 0f)
        {
            SetVolumeFactor(factor);
            return;
        }
        DOTween.To(() => volumeFactor, SetVolumeFactor, factor, time).SetUpdate(true).SetId(volumeTweenId);
    }

    /// <summary>
    /// The player's own volume is the one the options saved; 1 when never set.
    /// </summary>
    private void SetVolumeFactor(float factor)
    {
        volumeFactor = factor;
        float playerVolume = StreamedSaves.HasKey("music_volume") ? StreamedSaves.Get<float>("music_volume") : 1f;
        AudioController.SetCategoryVolume(musicCategory, playerVolume * volumeFactor);
    }
}
