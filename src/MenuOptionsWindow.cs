/*
 * Options window for display, audio and language settings. Awake collects the resolutions that
 * match the monitor's aspect ratio, restores saved volumes and caches the supported languages.
 * Open fills the controls from the current screen, vsync and locale, and freezes time. The
 * resolution and language buttons only move an index and a label. ApplyChanges writes resolution,
 * fullscreen, volumes and locale, saves to disk and closes the window. Close clears the selectors,
 * restores music and unfreezes time, while gamepad connect and disconnect events swap the visible
 * control hints.
 */
using System.Collections.Generic;
using Torretix.UI;
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MenuOptionsWindow : Window
{
    [SerializeField]
    private Button plusResolution;

    [SerializeField]
    private Button minusResolution;

    [SerializeField]
    private Slider fullscreenSlider;

    [SerializeField]
    private Slider x2scaleSlider;

    [SerializeField]
    private Slider vsyncSlider;

    [SerializeField]
    private Slider soundsVolume;

    [SerializeField]
    private Slider musicVolume;

    [SerializeField]
    private Text resolutionLabel;

    [SerializeField]
    private Button nextLanguage;

    [SerializeField]
    private Button prevLanguage;

    [SerializeField]
    private Text language;

	[SerializeField]
    private GameObject openSelection;

    [SerializeField]
    private TwoButtonSelector resolutionSelector;

    [SerializeField]
    private TwoButtonSelector langSelector;

    [Header("Controls")]
    [SerializeField]
    protected GameObject buttonControls;

    [SerializeField]
    protected GameObject gamepadControls;

    [SerializeField]
    protected Button closeButton;

    [SerializeField]
    protected Image submitIcon;

    [SerializeField]
    protected Image cancelIcon;

    /// <summary>
    /// Index into allowedResolutions that ApplyChanges applies; if the current screen size is not
    /// in the list it keeps its previous value.
    /// </summary>
    private int currResolutionIndex;

    private int currLanguageIndex;

    private string[] supportedLanguages;

    /// <summary>
    /// Last entry of Screen.resolutions, or the current resolution when that list is empty; its
    /// width over height sets monitorAspectRatio.
    /// </summary>
    private Resolution maxResolution;

    private float monitorAspectRatio;

    /// <summary>
    /// Filled once in Awake; the resolution buttons can only step through these entries.
    /// </summary>
    private List<Resolution> allowedResolutions = new List<Resolution>();

    /// <summary>
    /// Set by EnableFullscreen and cleared by ClickOnFullscreen, so one click is never applied
    /// twice to the slider.
    /// </summary>
    private bool fullscreenChanged;

    public void Show()
    {
        UIManager.Instance.OpenWindow(this, true);
        // Selecting a control after opening lets gamepad navigation start on it.
        InputManager.Select(GetFirstSelected());
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Paired with RemoveInputEventDelegate in OnDisable so a hidden window does not react to
        // Submit.
        InputManager.Instance.player.AddInputEventDelegate(Submit, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, "Submit");
        InputManager.GamepadControlEnabled += new System.Action(UpdateIconsState);
        // Both events route to the same method, which reads IsGamepadPresent itself.
        InputManager.GamepadControlDisabled += new System.Action(UpdateIconsState);    
        UpdateIconsState();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        // Unsubscribing happens only while an InputManager instance exists.
        if (InputManager.DoesInstanceExist())
        {
            InputManager.Instance.player.RemoveInputEventDelegate(Submit);
            // A new delegate built from the same method and target compares equal, so this removes
            // the one added in OnEnable.
            InputManager.GamepadControlEnabled -= new System.Action(UpdateIconsState);
            InputManager.GamepadControlDisabled -= new System.Action(UpdateIconsState);
        }
    }

    void UpdateIconsState()
    {
        // With a gamepad, the mouse controls and close button are hidden and the Submit and Cancel
        // icons show that device's bindings.
        if (InputManager.IsGamepadPresent)
        {            
            buttonControls.SetActive(false);
            gamepadControls.SetActive(true);
            closeButton.gameObject.SetActive(false);
            List<Image> images = new List<Image>() { submitIcon, cancelIcon };
            List<string> bindings = new List<string>() { "Submit", "Cancel" };
            GamepadUtilities.UpdateButtons(images, bindings, true, null);
        }
        else
        {
            closeButton.gameObject.SetActive(true);
            buttonControls.SetActive(true);
            gamepadControls.SetActive(false);
        }
    }

    public override void Open()
    {
        base.Open();
        if (StreamedSaves.HasKey("pixelScale") && x2scaleSlider != null)
        {
            // A saved pixel scale of 4 shows the slider as 1 and any other value as 0; SetX2Scale
            // maps back 1 to 4 and 0 to 2.
            x2scaleSlider.value = StreamedSaves.Get<int>("pixelScale") == 4 ? 1 : 0;
        }

        Debug.Log("Curr res: " + Screen.currentResolution.width + 'x' + Screen.currentResolution.height);
     
        // This also points currResolutionIndex at the window size when that size is in
        // allowedResolutions.
        UpdateResolutionLabel(Screen.width, Screen.height);
        fullscreenSlider.value = Screen.fullScreen ? 1 : 0;

        vsyncSlider.value = QualitySettings.vSyncCount;

        // IndexOf gives -1 for a locale missing from the list. NextLanguage then moves to 0, and
        // PreviousLanguage with 3 languages gives (-1 - 1 + 3) % 3 = 1.
        currLanguageIndex = System.Array.IndexOf(supportedLanguages, LocalizationManager.Instance.GetCurrentLocale());
        language.text = LocalizationManager.Instance.GetCurrentLocale();

        if (TimeManager.DoesInstanceExist()) {
            // Time stays frozen until Close unfreezes it.
            TimeManager.FreezeTime();
        }

        if (CameraController.DoesInstanceExist()) {
            CameraController.Instance.BlockInteraction(false);
        }
    }

    private void Update()
    {
        // Cancel closes without applying anything, while Submit applies and then closes.
        if (InputManager.Instance.player.GetButtonDown("Cancel"))
        {
            UIManager.Instance.CloseActiveWindow(true);
        }

        if (InputManager.Instance.player.GetButtonDown("Submit"))
        {
            ApplyChanges();
        }
    }

    private void Awake()
    {
        if (Screen.resolutions.Length == 0)
        {
            maxResolution = Screen.currentResolution;
        }
        else
        {
            maxResolution = Screen.resolutions[Screen.resolutions.Length - 1];
        }
        // For example, a 1920x1080 maximum gives 1.7778, so 1280x720 passes the check below and
        // 1280x1024 (1.25) is dropped.
        monitorAspectRatio = maxResolution.width / (float)maxResolution.height;

        foreach (var resolution in Screen.resolutions)
        {

            if (resolution.height >= GameUtilities.minimalSupportedScreenHeight && IsNativeAspectRation(resolution.width / (float)resolution.height))
            {
                allowedResolutions.Add(resolution);
            }
        }

        // A saved volume goes into the slider and the audio category, and it is written back to
        // the saves unchanged.
        if (StreamedSaves.HasKey("music_volume")) {
            float musicVolumeValue = StreamedSaves.Get<float>("music_volume");
            musicVolume.value = musicVolumeValue;
            SetMusicVolume(musicVolumeValue);
        }

        if (StreamedSaves.HasKey("sounds_volume")) {
            float soundsVolumeValue = StreamedSaves.Get<float>("sounds_volume");
            soundsVolume.value = soundsVolumeValue;
            SetSoundsVolume(soundsVolumeValue);
        }
        // Open and the language buttons index this array, so they rely on Awake having run first.
        supportedLanguages = LocalizationManager.Instance.GetSupportedLanguages();     
    }

    public void SetX2Scale(bool scaleState)
    {
        MusicController.Instance.PlayOnButtonClickSound();
        // The bool argument is ignored; the slider value decides the scale.
        GameUtilities.Instance.SetPixelScale((int)x2scaleSlider.value == 1 ? 4 : 2);
    }

    private bool IsNativeAspectRation(float aspectRatio)
    {
        return Mathf.Abs(monitorAspectRatio - aspectRatio) < 0.01f;
    }

    public void NextAllowedResolution()
    {
        MusicController.Instance.PlayOnButtonClickSound();
        // Resolution stepping stops at both ends of the list, while language stepping wraps
        // around.
        if (currResolutionIndex < allowedResolutions.Count - 1) {
            UpdateResolutionLabel(allowedResolutions[++currResolutionIndex]);
        }
    }

    public void PreviousAllowedResolution()
    {
        MusicController.Instance.PlayOnButtonClickSound();
        if (currResolutionIndex > 0) {
            UpdateResolutionLabel(allowedResolutions[--currResolutionIndex]);
        }
    }

    public void NextLanguage()
    {
        MusicController.Instance.PlayOnButtonClickSound();
        // For example, with 3 languages, index 2 wraps to 0.
        currLanguageIndex = (currLanguageIndex + 1) % supportedLanguages.Length;
        language.text = supportedLanguages[currLanguageIndex];
    }

    public void PreviousLanguage()
    {
        MusicController.Instance.PlayOnButtonClickSound();
        // Adding Length keeps the left side non-negative, so index 0 wraps to Length - 1.
        currLanguageIndex = Mathf.Abs((currLanguageIndex - 1 + supportedLanguages.Length)) % supportedLanguages.Length;
        language.text = supportedLanguages[currLanguageIndex];    
    }        

    public void EnableFullscreen(bool fullscreen)
    {
        // Only the flag is set here. The fullscreen mode itself is applied from the slider in
        // SetResolution when changes are applied.
        Debug.Log("Fullscreen " + fullscreenSlider.value);
        fullscreenChanged = true;
        MusicController.Instance.PlayOnButtonClickSound();
    }  

    public void SetVsync(bool state)
    {
        MusicController.Instance.PlayOnButtonClickSound();
        GameUtilities.Instance.SetVsync((int)vsyncSlider.value == 1);
    }

    public void ClickOnFullscreen()
    {
        // If EnableFullscreen ran since the last click, the flag is consumed and the slider is
        // left alone. Otherwise the slider is flipped between 0 and 1 here.
        if (fullscreenChanged)
        {
            fullscreenChanged = false;
        }
        else
        {
            fullscreenSlider.value = (int) fullscreenSlider.value == 0 ? 1 : 0;
        }
    }

    private void UpdateResolutionLabel(Resolution resolution)
    {
        UpdateResolutionLabel(resolution.width, resolution.height);
    }

    private void UpdateResolutionLabel(int width, int height)
    {
        SetCurrentResolutionIndex(width, height);
        resolutionLabel.text = width + "x" + height;
    }

    /// <summary>
    /// If several entries match, the last one wins; with no match, the index keeps its old value.
    /// </summary>
    private void SetCurrentResolutionIndex(int width, int height)
    {
        for (int i = 0; i < allowedResolutions.Count; i++) {
            if (allowedResolutions[i].width == width && allowedResolutions[i].height == height) {
                currResolutionIndex = i;
            }
        }
    }

    /// <summary>
    /// The slider is previewed live without saving; SetSoundsVolume persists it in ApplyChanges.
    /// </summary>
    public void UpdateSoundsVolume()
    {
        if (soundsVolume != null)
            AudioController.SetCategoryVolume("SFX", soundsVolume.value);
    }

    public void UpdateMusicVolume()
    {
        if (musicVolume != null)
            AudioController.SetCategoryVolume("Music", musicVolume.value);
    }

    private void SetSoundsVolume(float volumeValue)
    {
        AudioController.SetCategoryVolume("SFX", volumeValue);
        StreamedSaves.Set("sounds_volume", volumeValue);
    }

    private void SetMusicVolume(float volumeValue)
    {
        AudioController.SetCategoryVolume("Music", volumeValue);
        StreamedSaves.Set("music_volume", volumeValue);
    }
     
    private void Submit(InputActionEventData data)
    {
        ApplyChanges();
    }      

    private void SetResolution(Resolution resolution)
    {        
        // Fullscreen is read from the slider here, so a toggled switch takes effect only when this
        // runs.
        Screen.SetResolution(resolution.width, resolution.height, (int)fullscreenSlider.value == 1);
        StreamedSaves.Set("resolution", resolution);
        StreamedSaves.Set("fullscreen", (int)fullscreenSlider.value == 1);    
        // The label is refreshed and the index re-found from the applied size.
        UpdateResolutionLabel(resolution);
        if (CameraController.DoesInstanceExist()) {
            CameraController.Instance.UpdateCameraView(resolution.width, resolution.height);
        }
    }

    public void ApplyChanges()
    {
        // With an empty allowedResolutions, index 0 fails this check and the screen mode is left
        // unchanged.
        if (currResolutionIndex < allowedResolutions.Count && currResolutionIndex >= 0) {
            SetResolution(allowedResolutions[currResolutionIndex]);
        }

        // Both volumes are persisted each time, even when unchanged.
        SetSoundsVolume(soundsVolume.value);
        SetMusicVolume(musicVolume.value);       

        // The locale is set before the disk write, so the chosen language is kept too.
        LocalizationManager.Instance.SetLocale(language.text);
        // All the Set calls above stay in memory until this disk write.
        StreamedSaves.Save();
        UIManager.Instance.CloseActiveWindow(true);
    }

    /// <summary>
    /// Resets both selectors so the next Open starts with neither highlighted, and undoes the time
    /// freeze and music change from Open.
    /// </summary>
    public override void Close()
    {
        base.Close();
        resolutionSelector.Selected = false;
        langSelector.Selected = false;

        if (MusicController.DoesInstanceExist()) {
            MusicController.Instance.GoToDefaultSound(1.0f);
        }
        if (TimeManager.DoesInstanceExist()) {
            TimeManager.UnfreezeTime();
        }

        if (CameraController.DoesInstanceExist()) {
            CameraController.Instance.AllowInteraction(false);
        }
    }
}
