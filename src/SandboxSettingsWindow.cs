/*
 * Sandbox setup window: sliders choose how many small, medium and large neutral buildings, how
 * many AI opponents and their difficulty, and arrow buttons cycle the player's starting building
 * with its money total and layout preview. The three size sliders share one cap, so raising one
 * takes the excess from the others. Starting, by button or the Submit action, writes the choices
 * into the sandbox LocationSettings as a shuffled, spaced building list, saves it and loads the
 * sandbox level.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Torretix.UI;

public class SandboxSettingsWindow : BlockInteractionWindow
{
    [SerializeField] private Text smallCount;
    [SerializeField] private Text mediumCount;
    [SerializeField] private Text largeCount;
    [SerializeField] private Text moneyLabel;
    [SerializeField] private Text nameLabel;
    [SerializeField] private Text maxBuildingsLabel;

    [SerializeField] private Slider sliderAI;
    [SerializeField] private Slider aiComplexitySlider;
    [SerializeField] private Slider sliderSmall;
    [SerializeField] private Slider sliderMedium;
    [SerializeField] private Slider sliderLarge;
    [SerializeField] private Slider randEvents;

    [SerializeField] private RectTransform buildingPreviewPoint;

    /// <summary>
    /// Defaults shown on first open, written to the sliders by UpdateSliderValues in Start.
    /// </summary>
    private int smallVal = 4;
    private int midVal = 4;
    private int largeVal = 4;
    private int aiVal = 2;
    private int aiComplexity = 1;
    private int maxBuildingCount;
    /// <summary>
    /// Index into playerBuildings; the wrap-around in the select handlers expects the list to be
    /// non-empty.
    /// </summary>
    private int selectedBuildingId = 0;
    private List<BuildingSettings> playerBuildings;

    [Header("Controls")]
    [SerializeField] protected GameObject buttonControls = null;
    [SerializeField] protected GameObject gamepadControls = null;
    [SerializeField] protected Button closeButton = null;
    [SerializeField] protected Image submitIcon = null;
    [SerializeField] protected Image cancelIcon = null;

    private void Start()
    {
        // Start runs after the first OnEnable, so maxBuildingCount and playerBuildings are already
        // set when the view is built here.
        UpdateIconsState();
        UpdateSliderValues();
        UpdateBuildingView();
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        SingletonMonoBehaviour<InputManager>.Instance.player.AddInputEventDelegate(Submit, Rewired.UpdateLoopType.Update, Rewired.InputActionEventType.ButtonJustPressed, "Submit");

        maxBuildingCount = StreamingAssetManager.Instance.GetSettings<GlobalSettings>().maxBuildingCount;

        sliderSmall.maxValue = maxBuildingCount;
        sliderMedium.maxValue = maxBuildingCount;
        sliderLarge.maxValue = maxBuildingCount;
        randEvents.value = 1;

        maxBuildingsLabel.text = "ui_max".Localize() + " " + maxBuildingCount;

        // Player starting buildings are the sb_ entries of fraction 1; GenerateLocation draws
        // neutral buildings from fraction 0 and AI buildings from fraction 2 onward.
        playerBuildings = new List<BuildingSettings>(Database<BuildingSettings>.GetInstance().GetAll(b => b.key.StartsWith("sb_") && b.fraction == 1 && b.key != "defaultBuilding"));

        InputManager.GamepadControlEnabled += UpdateIconsState;
        InputManager.GamepadControlDisabled += UpdateIconsState;
        UpdateIconsState();
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        // Unsubscribing is skipped when no InputManager instance exists.
        if (SingletonMonoBehaviour<InputManager>.DoesInstanceExist())
        {
            SingletonMonoBehaviour<InputManager>.Instance.player.RemoveInputEventDelegate(Submit);

            InputManager.GamepadControlEnabled -= UpdateIconsState;
            InputManager.GamepadControlDisabled -= UpdateIconsState;
        }
    }

    private void UpdateIconsState()
    {
        if (InputManager.IsGamepadPresent)
        {
            buttonControls.SetActive(false);
            gamepadControls.SetActive(true);
            closeButton.gameObject.SetActive(false);
            var images = new List<Image>() { submitIcon, cancelIcon };
            var names = new List<string>() { "Submit", "Cancel" };
            GamepadUtilities.UpdateButtons(images, names);
        }
        else
        {
            closeButton.gameObject.SetActive(true);
            buttonControls.SetActive(true);
            gamepadControls.SetActive(false);
        }
    }

    /// <summary>
    /// The state argument is ignored; GenerateLocation reads the randEvents slider directly.
    /// </summary>
    public void SetRandomEvents(bool state)
    {
        MusicController.Instance.PlayOnButtonClickSound();
    }

    public void OnSelectNextBuilding()
    {
        // Wraps around; e.g. with 3 buildings, index 2 goes to 0.
        selectedBuildingId = (selectedBuildingId + 1) % playerBuildings.Count;

        UpdateBuildingView();
    }

    public void OnSelectPreviousBuilding()
    {
        selectedBuildingId = selectedBuildingId > 0 ? selectedBuildingId - 1 : playerBuildings.Count - 1;

        UpdateBuildingView();
    }

    public void OnAISliderValueChange()
    {
        aiVal = Mathf.FloorToInt(sliderAI.value);
        UpdateSliderValues();
    }

    public void OnAIComplexitySliderValueChange()
    {
        aiComplexity = Mathf.FloorToInt(aiComplexitySlider.value);
        UpdateSliderValues();
    }

    public void OnSmallSliderValueChange(float val)
    {
        if(!updatingSliders)
        {
            int value = Mathf.FloorToInt(val);
            // Excess over the shared cap is taken from medium first, then large; e.g. cap 12,
            // medium 4, large 4 and small raised to 7 gives excess 3, so medium drops to 1.
            for (int b = value + midVal + largeVal - maxBuildingCount; b > 0; b--)
            {
                if (midVal > 0)
                {
                    midVal--;
                }
                else
                {
                    largeVal--;
                }
            }
            smallVal = value;
            UpdateSliderValues();
        }
    }

    public void OnMidSliderValueChange(float val)
    {
        if (!updatingSliders)
        {
            int value = Mathf.FloorToInt(val);
            // Same rebalancing as the small slider, taking the excess from small first, then
            // large.
            for (int s = value + smallVal + largeVal - maxBuildingCount; s > 0; s--)
            {
                if (smallVal > 0)
                {
                    smallVal--;
                }
                else
                {
                    largeVal--;
                }
            }
            midVal = value;
            UpdateSliderValues();
        }
    }

    public void OnLargeSliderValueChange(float val)
    {
        if (!updatingSliders)
        {
            int value = Mathf.FloorToInt(val);
            // Takes the excess from small first, then medium.
            for (int m = value + smallVal + midVal - maxBuildingCount; m > 0; m--)
            {
                if (smallVal > 0)
                {
                    smallVal--;
                }
                else
                {
                    midVal--;
                }
            }
            largeVal = value;
            UpdateSliderValues();
        }
    }

    /// <summary>
    /// Set while UpdateSliderValues writes slider values, because those writes raise the sliders'
    /// change handlers, which would otherwise run the rebalancing again.
    /// </summary>
    private bool updatingSliders;
    private void UpdateSliderValues()
    {
        updatingSliders = true;

        sliderAI.value = aiVal;
        aiComplexitySlider.value = aiComplexity;
        sliderSmall.value = smallVal;
        smallCount.text = smallVal.ToString();
        sliderMedium.value = midVal;
        mediumCount.text = midVal.ToString();
        sliderLarge.value = largeVal;
        largeCount.text = largeVal.ToString();

        updatingSliders = false;
        MusicController.Instance.PlayOnButtonClickSound();
    }

    private void UpdateBuildingView()
    {
        nameLabel.text = playerBuildings[selectedBuildingId].key;

        int initialMoney = 0;
        // Getting all the money
        List<RoomData> bRooms = playerBuildings[selectedBuildingId].layout.roomData;
        // Initial money is the sum of InitialMoney over the layout's money storage rooms; other
        // room types add nothing.
        foreach (RoomData rData in bRooms)
        {
            if (rData is MoneyStorageRoomData)
                initialMoney += (rData as MoneyStorageRoomData).InitialMoney;
        }

        moneyLabel.text = "ui_money".Localize() + ": " + initialMoney;

        if (buildingPreviewPoint.childCount > 0)
        {
            // Destroy is deferred to the end of the frame, so the old preview stays a child until
            // then; only the first child is removed.
            Destroy(buildingPreviewPoint.GetChild(0).gameObject);
        }

        Transform buildingPreview = BuildingPreview.GetPreview(playerBuildings[selectedBuildingId]);
        // Passing false keeps the preview's local layout under the new parent before it is
        // centred.
        buildingPreview.SetParent(buildingPreviewPoint, false);
        buildingPreview.localPosition = Vector3.zero;
        MusicController.Instance.PlayOnButtonClickSound();
    }

    private void Submit(Rewired.InputActionEventData data)
    {
        // Bound to the Submit action in OnEnable for ButtonJustPressed.
        OnStartClicked();
    }

    public void OnStartClicked()
    {
        // Settings are generated and saved before the level loads.
        GenerateLocation();
        MainMenuScreen.LoadLevel("sandbox");
        SingletonMonoBehaviour<UIManager>.Instance.CloseActiveWindow(true);
    }

    /// <summary>
    /// Maps aiComplexity 0, 1 and 2 to e_, n_ and h_; any other value gives m_. The suffix follows
    /// sb_ in AI building keys.
    /// </summary>
    private string GetAIComplexitySuffix()
    {
        if (aiComplexity == 0)
            return "e_";
        if (aiComplexity == 1)
            return "n_";
        if (aiComplexity == 2)
            return "h_";
        return "m_";
    }

    private void GenerateLocation()
    {
        GlobalSettings globalSettings = StreamingAssetManager.Instance.GetSettings<GlobalSettings>();
        LocationSettings locationSettings = Database<LocationSettings>.GetInstance().GetItem("sandbox");
        locationSettings.initialMoney = 0;
        locationSettings.backgroundKey = HelperClass.Random(Database<LocationBackgroundSettings>.GetInstance().GetAllKeys(s => s.key != "default_location" && !s.key.Contains("tutorial_")));
        // Any slider value not within Epsilon of 0 turns random events on.
        locationSettings.randEventsEnabled = Mathf.Abs(randEvents.value) > Mathf.Epsilon ? true : false;
        locationSettings.aiComplexity = aiComplexity;
        //Count how many buildings we are going to deal with
        List<int> buildingCounts = new List<int> { smallVal, midVal, largeVal };
        // Parallel to buildingCounts: entry k is the pool of keys for category k, first small,
        // medium and large neutral buildings, then one per AI, then the player's building.
        List<List<string>> buildingsCollectedByFraction = new List<List<string>> { new List<string>(), new List<string>(), new List<string>() };
        int totalBuildings = 0;

        //We need to sort the buildings by tileSize since we don't keep track of that when creating them w/the sliders
        int tileSize = 0;
        foreach(BuildingSettings bldSettings in Database<BuildingSettings>.GetInstance().GetAll(b => b.key.StartsWith("sb_") && b.fraction == 0)) // Fetching all SBs
        {
            tileSize = bldSettings.horizontalSize * bldSettings.verticalSize;
            // Buildings are sized by tile area; e.g. 2x2 = 4 is small, 3x3 = 9 medium and 4x3 = 12
            // large.
            if (tileSize < 5)
                buildingsCollectedByFraction[0].Add(bldSettings.key); //index0: small buildings
            else if (tileSize < 12)
                buildingsCollectedByFraction[1].Add(bldSettings.key); //index1: medium buildings
            else
                buildingsCollectedByFraction[2].Add(bldSettings.key); //index2: large buildings
        }

        // Adding AI Counts
        for (int i = 0; i < aiVal; i++)
        {
            // Enemy buildings
            buildingCounts.Add(1);
            // AI i draws one building from fraction 2 + i whose key matches the chosen difficulty.
            buildingsCollectedByFraction.Add(new List<string>(Database<BuildingSettings>
                .GetInstance()
                .GetAllKeys(b => b.key.StartsWith("sb_" + GetAIComplexitySuffix()) && b.fraction == 2 + i)));
        }
        
        // Adding just one player main building
        buildingCounts.Add(1);
        // Add human main buildings
        List<string> mainBldKeys = new List<string>();
        mainBldKeys.Add(playerBuildings[selectedBuildingId].key);
        buildingsCollectedByFraction.Add(mainBldKeys);

        foreach (int b in buildingCounts)
        {
            totalBuildings += b;
        }

        //Generating the building positions
        float[] buildingPositions = new float[totalBuildings];
        // Positions grow from 0, each gap a random distance between the global minimum and
        // maximum, so they are sorted ascending.
        buildingPositions[0] = 0;
        for (int i = 1; i < totalBuildings; i++)
        {
            buildingPositions[i] = buildingPositions[i - 1] + Random.Range(globalSettings.minDistBetweenBuildings, globalSettings.maxDistBetweenBuildings);
        }
        locationSettings.buildingsPos = new List<float>(buildingPositions);
         
        //Picking random buildings from the list in a weighted way and placing them
        string[] buildings  = new string[(buildingPositions.Length)];
        int k = 0;
        // Each slot picks a category with probability proportional to its remaining count, which
        // shuffles all buildings over the positions; e.g. counts {2, 1, 0, 1, 1} and targetIndex 3
        // subtract 2 and 1, pass the empty category, and land in category 3, the first AI.
        int targetIndex = Random.Range(0, totalBuildings);
        for (int i = 0; i < locationSettings.buildingsPos.Count; i++)
        {
            foreach (int b in buildingCounts)
            {
                if ((targetIndex - b) < 0)
                {
                    //Assigning the building
                    buildings[i] = HelperClass.Random(buildingsCollectedByFraction[k]);
                    // Removing the picked key keeps it from being used twice within its category.
                    buildingsCollectedByFraction[k].Remove(buildings[i]);
                    buildingCounts[k]--;
                    // Shrinking the total keeps the next targetIndex inside the remaining count.
                    totalBuildings--;
                    break;
                }
                else
                {
                    targetIndex -= b;
                    k++;
                }
            }
            k = 0;
            targetIndex = Random.Range(0, totalBuildings);
        }

        locationSettings.buildings = new List<string>(buildings);

        // Persists the edited sandbox settings for the level loaded next.
        StreamingAssetManager.Instance.SaveData(locationSettings);
    }
}
