/*
 * Scene-level singleton for display settings and scene flow. Awake caches the camera controller,
 * the CanvasScalers present at that moment, the global settings and the current location settings,
 * which later methods read. Each scene change writes flags through StreamedSaves, then loads a
 * scene by build index; the next-level logic walks the ordered location list from the global
 * settings.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;
using Torretix.UI;

public class GameUtilities : SingletonMonoBehaviour<GameUtilities>
{
    public static int minimalSupportedScreenHeight = 768;
    public static bool applicationQuit = false;

    CameraController gameCamera;
    CanvasScaler[] canvasScalers;
    GlobalSettings globalSettings;
    LocationSettings locationSettings;
    public static AsyncOperation asyncMenuLoading;

    
    const string feedbackFormURL = "http://steamcommunity.com/app/340150/discussions/";
    //***********
    //          Unity signal functions
    //***********  
    private static void OnLevelWasLoadedHandler(Scene scene, LoadSceneMode loadMode)
    {
        // Clear async when any level loaded
        asyncMenuLoading = null;
    }

    protected override void Awake()
    {
        Debug.Log("[GameUtilities] Awake");

        base.Awake();

        if (CameraController.DoesInstanceExist())
        {
            gameCamera = CameraController.Instance;
        }
        // Only scalers that exist during Awake are cached; SetPixelScale updates just these.
        canvasScalers = FindObjectsOfType<CanvasScaler>();
        globalSettings = StreamingAssetManager.Instance.GetSettings<GlobalSettings>();
        if (Location.Instance != null)
        {
            locationSettings = Location.Instance.currentLocationSettings;
        }

        Application.targetFrameRate = 60;

        SceneManager.sceneLoaded += OnLevelWasLoadedHandler;

        // Force camera instance update if we already have one
        if(CameraController.DoesInstanceExist())
            CameraController.Instance.UpdateCameraView();
    }

    //***********
    //          Graphics and screen gets/ets
    //***********  
    public static bool FromSave()
    {
        // True only when the saved FromSave flag is set and the active scene isn't named Editor.
        bool fromSave = StreamedSaves.Get<bool>("FromSave");
        return fromSave && SceneManager.GetActiveScene().name != "Editor";
    }

    public void SetVsync(bool value)
    {
        Debug.Log("[GameUtilities] SetVsync: " + value);
        StreamedSaves.Set("vsync", value);
        // vSyncCount 1 waits for every vertical blank; 0 turns vsync off.
        QualitySettings.vSyncCount = value ? 1 : 0;
    }
    public void SetPixelScale(int pixelScale)
    {
        Debug.Log("[GameUtilities] SetPixelScale: " + pixelScale);
        StreamedSaves.Set("pixelScale", pixelScale);
        // The zoom is applied only when a camera was cached in Awake and the controller still
        // exists.
        if(gameCamera != null && CameraController.DoesInstanceExist())
            CameraController.Instance.SetZoomFactor(pixelScale);
        foreach (CanvasScaler canvasScaler in canvasScalers)
        {
            if (canvasScalers != null)
            {
                // The pixel scale becomes the canvas scale factor directly, so 2 doubles the UI
                // under these canvases.
                canvasScaler.scaleFactor = (float)pixelScale;
            }
        }
    }


    //***********
    //          Callbacs to information signals
    //***********    
    void OnEnable()
    {
        // Reset to false whenever this component is enabled; RestartCurrentLevel and the quit
        // callback set it to true.
        applicationQuit = false;
    }
    void OnApplicationQuit()
    {
        applicationQuit = true;
    }

    //***********
    //          Scene Change
    //***********
    public void Exit()
    {
        Debug.Log("[GameUtilities] Exit");
        Application.Quit();
    }

    public void OpenFeedbackForm()
    {
        Debug.Log("[GameUtilities] OpenFeedbackForm");
        Application.OpenURL(feedbackFormURL);
    }

    public void LoadMainMenu()
    {
        Debug.Log("[GameUtilities] LoadMainMenu");
        TimeManager.ResetTime();
        TimeManager.ResetTime();
        if (UIManager.DoesInstanceExist())
        {
            UIManager.Instance.CloseActiveWindow(true);
        }
        SceneFadeInOut.Instance.StartSceneEnding();
        AudioController.StopAll(0.5f);
        // Build index 1; LoadEditor loads 3 and RestartCurrentLevel loads 2.
        SceneManager.LoadScene(1);
    }
    public void LoadEditor()
    {
        Debug.Log("[GameUtilities] LoadEditor");
        TimeManager.ResetTime();
        TimeManager.ResetTime();
        if (UIManager.DoesInstanceExist())
            UIManager.Instance.CloseActiveWindow(true);
        else AudioController.Play("Close");
            if (SelectionManager.DoesInstanceExist())
            SelectionManager.ResetCurrentSelection();
        AudioController.StopAll(0.5f);
        // Stored and saved before the scene change so the value is on disk when the next scene
        // loads.
        StreamedSaves.Set("loadPlayTest",true);
        StreamedSaves.Save();

        MusicController.Instance.PlayOnButtonClickSound();
        SceneManager.LoadScene(3);
    }

    public void RestartCurrentLevel()
    {
        Debug.Log("[GameUtilities] RestartCurrentLevel");
        if (UIManager.DoesInstanceExist())
            UIManager.Instance.CloseActiveWindow(true);
        else
            AudioController.Play("Close");
        SelectionManager.ResetCurrentSelection();
        applicationQuit = true;
        Time.timeScale = 1;
        // FromSave is cleared so FromSave() returns false after the reload, and LevelStarted is
        // set; both are saved before build index 2 loads.
        StreamedSaves.Set("FromSave", false);
        StreamedSaves.Set("LevelStarted", true);
        StreamedSaves.Save();
        SceneFadeInOut.Instance.StartSceneEnding();
        AudioController.StopAll(0.5f);
        SceneManager.LoadScene(2);
    }

    public void LoadNextLevel()
    {
        Debug.Log("[GameUtilities] LoadNextLevel");

        string[] levels = globalSettings.locations;
        string originKey = locationSettings.key;
        // A play-test location maps back to the location it was launched from, read from
        // playTestOrigin, so the next level follows that one.
        if(originKey == "playTest")
        {
            originKey = StreamedSaves.Get<string>("playTestOrigin");
        }
        int currentLevelIndex = System.Array.IndexOf(levels, originKey);

        // Example: with locations [a, b, c], current b gives index 1 and c is stored; from c,
        // index 2 plus 1 reaches length 3 and nothing loads. An unknown key gives -1 and is
        // rejected too.
        if (currentLevelIndex < 0 || currentLevelIndex + 1 >= levels.Length)
        {
            Debug.LogWarning("[GameUtilities] LoadNextLevel incorrect location index: " + currentLevelIndex);
            return;
        }
        StreamedSaves.Set("location", levels[currentLevelIndex + 1]);
        StreamedSaves.Set("FromSave", false);

        // The new location is stored first; the restart then saves and reloads the level scene.
        RestartCurrentLevel();
    }

    public int GetCurrLevelIndex()
    {
        string[] levels = globalSettings.locations;
        string currentLevel = locationSettings.key;
        // Yields -1 when the current location key isn't in the list.
        int currentLevelIndex = System.Array.IndexOf(levels, currentLevel);
        return currentLevelIndex;
    }

    public bool IsThisTheLastLevel()
    {
        //Sandbox mode has no end but for some reason has the same scene as the Campaign
        if(locationSettings.key == "sandbox")
        {
            return true;
        }

        int levelIndex = GetCurrLevelIndex();
        // An unlisted location counts as not last; with three locations only index 2 returns true.
        if (levelIndex < 0 || levelIndex + 1 < globalSettings.locations.Length)
        {
            return false;
        }

        return true;
    }
}
