/*
 * Builds and drives the city's navigation bar, a scrollbar holding one cell per building, with
 * spacers sized by the world distance between buildings, plus a marker per truck. Awake caches the
 * RectTransform, the Scrollbar and the truck prefab map, and Start then sizes the bar from the
 * location width and building count and fills the layout group. Game code pushes in alarms, room
 * changes, sales and truck events, which are routed by building or truck to the matching view. The
 * scrollbar value links bar and camera: UpdateSelectorPos maps the camera x onto it and
 * MoveCameraToBuilding maps it back. With one building or fewer, most calls return early.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using Torretix.UI;


public class NavigationBar : SingletonMonoBehaviour<NavigationBar>
{
    /// <summary>
    /// Indexed by fraction id in GetFractionColor, so the element order must match the ids.
    /// </summary>
    [SerializeField, ArrayPair]
    private FractionColorPair[] fractionColorPairs;
    [Serializable]
    public struct FractionColorPair
    {
        public Fraction fraction;
        public Color color;
    }

    //If true you can move selection on any part of bar, otherwise only onbuildings.
    [Tooltip("If true you can move selection on any part of bar, otherwise only onbuildings.")]
    public bool analogControl = true;
    //How many pixels took one building on navigation bar.
    [Tooltip("How many pixels took one building on navigation bar.")]
    public float pixelsPerBuilding = 40;

    [Tooltip("Navagation bar will never be wider that this value in pixels. Even on high resolution display.")]
    public float maxWidth = 480;
    /// <summary>
    /// Keeps this default until Start reads the layout width.
    /// </summary>
    private float cityWidth = 40;
    /// <summary>
    /// Bar width in pixels, set in Start and read by the markers through GetNavBarWidth.
    /// </summary>
    private float width = 480;


    [Header("References"), SerializeField]
    private NavigationBarBuildingView buildingCellPrefab;
    private RectTransform rt;
    private Scrollbar scrollbar;
    [SerializeField]
    private HorizontalLayoutGroup horizontalLayoutGroup;
    [SerializeField]
    private RectTransform selector;
    [SerializeField]
    private GameObject slidingArea;

    [SerializeField]
    private Image leftButtonIcon;
    [SerializeField]
    private Image rightButtonIcon;
    
    /// <summary>
    /// Filled once in Start; the lookups by building elsewhere expect a building that was in the
    /// layout at that time.
    /// </summary>
    private readonly Dictionary<Building, NavigationBarBuildingView> buildingViews = new Dictionary<Building, NavigationBarBuildingView>();


    //Trucks
    private readonly Dictionary<TruckView, NavigationBarTruckView> trucks = new Dictionary<TruckView, NavigationBarTruckView>();
    
    [Serializable]
    public struct TruckTypePrefabPair
    {
        public TruckType type;
        public NavigationBarTruckView prefab;
    }

    [SerializeField]
    private TruckTypePrefabPair[] truckViewPairs;
    /// <summary>
    /// Built in Awake from truckViewPairs; a duplicate type makes Add throw, and CreateTruckView
    /// needs an entry for every truck type it receives.
    /// </summary>
    private readonly Dictionary<TruckType, NavigationBarTruckView> truckViewPairsDict = new Dictionary<TruckType, NavigationBarTruckView>();

    private bool fractionColoring;
    private float navBarPrevPosition;
    /// <summary>
    /// Stays 0 until Start, so the guarded methods return early if called before it.
    /// </summary>
    private int buildingsCount;

    private void OnValidate()
    {
    }

    protected override void Awake()
    {
        base.Awake();

        rt = GetComponent<RectTransform>();
        scrollbar = GetComponent<Scrollbar>();

        // Read once, so later changes to the saved flag do not affect this bar.
        fractionColoring = !StreamedSaves.Get<bool>("AIDisabled");

        foreach (TruckTypePrefabPair truckViewPair in truckViewPairs)
        {
            truckViewPairsDict.Add(truckViewPair.type, truckViewPair.prefab);
        }

        LockManager.LockChanged += OnLockChanged;
    }

    private void OnEnable()
    {
        UpdateButtons();

        // Without an InputManager the buttons are still updated above, but no gamepad events are
        // subscribed.
        if (!InputManager.DoesInstanceExist())
        {
            return;
        }

        InputManager.GamepadControlEnabled += UpdateButtons;
        InputManager.GamepadControlDisabled += UpdateButtons;
    }

    private void Start()
    {
        buildingsCount = Location.Instance.currentLocationSettings.buildings.Count;
        cityWidth = Location.Instance.layout.GetWidth();
        
        //Hide sliding area and make it unresponsible if there is one building.
        if (buildingsCount <= 1)
        {
            slidingArea.SetActive(false);
            GetComponent<Image>().enabled = false;
        }

        float maxWidthOfLevelAvaliable = StreamingAssetManager.Instance.GetSettings<GlobalSettings>().maxLocationWidth;
        // Scales maxWidth by this location's share of the widest allowed location: maxWidth 480,
        // maximum 200 and this width 100 give 480/(200/100) = 240 pixels.
        width = maxWidth/(maxWidthOfLevelAvaliable / Location.Instance.layout.GetWidth());

        // Below 1920 pixels of screen width, each building gets 26 pixels instead of the
        // serialized value.
        if (Screen.width < 1920)
        {
            pixelsPerBuilding = 26;
        }

        // Widens the bar so every building gets at least pixelsPerBuilding: 12 buildings at 26
        // need at least 312 pixels.
        if (width < buildingsCount * pixelsPerBuilding)
        {
            width = buildingsCount * pixelsPerBuilding;
        }

        rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);

        // The handle size is the fraction of the bar that the selector covers, e.g. 40/312.
        scrollbar.size = selector.rect.width / width;

        // Pixels per world unit: the bar width less one selector, spread over the city width.
        float ratio = (width - selector.rect.width) / Location.Instance.layout.GetWidth();

        Building prevbuilding = null;

        foreach (Building building in Location.Instance.layout.GetBuildings())
        {
            if (prevbuilding != null)
            {
                // Spacers go only between consecutive buildings, so n buildings produce n-1
                // spacers, laid out in GetBuildings order.
                GameObject buildSpace = new GameObject("space");
                LayoutElement leBuildSpace = buildSpace.AddComponent<LayoutElement>();
                float buildSpaceDist = building.buildingView.transform.position.x - prevbuilding.buildingView.transform.position.x;
                // The world gap times ratio, less one selector width: a gap of 10, ratio 5 and
                // selector 40 give a spacer of 10 pixels.
                leBuildSpace.minWidth = buildSpaceDist * ratio - selector.rect.width;
                leBuildSpace.transform.SetParent(horizontalLayoutGroup.transform, false);
            }

            var bView = Instantiate(buildingCellPrefab);

            bView.transform.SetParent(horizontalLayoutGroup.transform, false);

            prevbuilding = building;

            bView.Setup(building);
            buildingViews.Add(building, bView);
        }

        // In analog mode, 0 steps gives a continuous value; otherwise the value snaps to one step
        // per building.
        scrollbar.numberOfSteps = analogControl ? 0 : buildingsCount;

        if (buildingsCount <= 0)
        {
            Debug.LogWarning("[NavigationBar] buildings count is <= 0. Navigation will be not available.");
        }

        UpdateButtons();
    }

    private void OnDisable()
    {
        if (!InputManager.DoesInstanceExist() || GameUtilities.applicationQuit)
        {
            return;
        }

        InputManager.GamepadControlEnabled -= UpdateButtons;
        InputManager.GamepadControlDisabled -= UpdateButtons;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Unsubscribed here instead of in OnDisable, because OnLockChanged deactivates this object
        // and must still receive the call that turns it back on.
        LockManager.LockChanged -= OnLockChanged;
    }

    public void SetAlarm(Building building, bool alarmState)
    {
        if (!IsBuildingParamOk(building))
        {
            return;
        }

        buildingViews[building].SetGenericAlarm(alarmState);
    }

    public void SetCopAlarm(Building building, bool alarmState)
    {
        if (!IsBuildingParamOk(building))
        {
            return;
        }

        buildingViews[building].SetCopAlarm(alarmState);
    }

    public void SetRaidAlarm(Building building, bool alarmState, int fractionId = 1)
    {
        if (!IsBuildingParamOk(building))
        {
            return;
        }

        Color color = GetFractionColor(fractionId);
        buildingViews[building].SetRaidAlarm(alarmState, color);
    }

    /// <summary>
    /// Guards the alarm setters: a null building, or one not added in Start, logs a warning and
    /// returns false before the dictionary indexer is used.
    /// </summary>
    private bool IsBuildingParamOk(Building building)
    {
        if (building == null)
        {
            Debug.LogWarning("[NavigationBar] IsInputParamsOk() input param \'building\' is null.");
            return false;
        }

        if (!buildingViews.ContainsKey(building))
        {
            string key = building.buildingSettings.key;
            Debug.LogWarningFormat("[NavigationBar] there is no building with key: {0} in buildingViews", key);
            return false;
        }

        return true;
    }

    public Color GetFractionColor(int fraction)
    {
        // A missing array or an id past its end falls back to white with a warning.
        if (fractionColorPairs != null && fraction < fractionColorPairs.Length)
        {
            return fractionColorPairs[fraction].color;
        }

        Debug.LogWarning("[NavigationBar] GetFractionColor() error. fractionColors is null, or fraction index is wrong. Return Color.white");

        return Color.white;
    }

    public float GetNavBarWidth()
    {
        return width;
    }
    public float GetSelectorWidth()
    {
        return selector.rect.width;
    }
    public float GetCityWidth()
    {
        return cityWidth;
    }

    public bool IsFractionColoringEnabled()
    {
        return fractionColoring;
    }

    public void ResetHighlights()
    {
        if (buildingsCount <= 1)
        {
            return;
        }

        // Building highlights and truck arrows are cleared together.
        foreach (var build in buildingViews)
        {
            build.Value.DisableHighlight();
        }

        foreach (var truck in trucks)
        {
            truck.Value.SetHighlight(false);
        }
    }

    public void Highlight(Building building, Color? highlightColor = null)
    {
        if (building == null)
        {
            Debug.LogWarning("[NavigationBar] Highlight() input param \'building\' is null.");
            return;
        }

        if (buildingsCount <= 1)
        {
            return;
        }

        // A null colour means white; the building must be one added in Start, since the indexer is
        // used without a check.
        buildingViews[building].SetHighlight(highlightColor == null ? Color.white : highlightColor.Value);
    }

    public void SelectBuilding(Building building)
    {
        if (building == null)
        {
            Debug.LogWarning("[NavigationBar] SelectBuilding() input param \'building\' is null.");
            return;
        }

        if (buildingsCount <= 1)
        {
            return;
        }

        // The value is the building's world x as a fraction of the city width: x 25 in a 100-wide
        // city gives 0.25.
        scrollbar.value = building.buildingView.transform.position.x / Location.Instance.layout.GetWidth();
    }

    public void UpdateSelectorPos(float cameraXPos)
    {
        if (buildingsCount <= 1)
        {
            return;
        }

        float locationWidth = Location.Instance.layout.GetWidth();
        // The camera x is remapped from MinX..MaxX into 0..locationWidth and then divided by that
        // width, so the value is the camera's fraction of its travel range: MinX 10, MaxX 30 and
        // camera 20 give 0.5.
        scrollbar.value = buildingsCount == 1 ? 0f : MathExtensions.Remap(cameraXPos, CameraController.Instance.MinX(), CameraController.Instance.MaxX(), 0f, locationWidth) / locationWidth;
    }
    
    public void MoveCameraToBuilding()
    {
        float navBarPosition = scrollbar.value;

        if (buildingsCount <= 1)
        {
            return;
        }

        if (analogControl)
        {
            // In analog mode this is the inverse of UpdateSelectorPos: a value of 0.5 with MinX 10
            // and MaxX 30 moves the camera to 20.
            float i = Mathf.Lerp(CameraController.Instance.MinX(), CameraController.Instance.MaxX(), navBarPosition);
            CameraController.Instance.SetCameraPosition(i);
        }
        else if (Mathf.Approximately(navBarPosition, navBarPrevPosition))
        {
            navBarPrevPosition = navBarPosition;
        }
    }

    public void OnProductSell(Building building, int amount)
    {
        if (building == null)
        {
            Debug.LogWarning("[NavigationBar] OnProductSell() input param \'building\' is null.");
            return;
        }

        if (buildingsCount <= 1)
        {
            return;
        }

        // Shows a green "+amount" at the building cell's position on the bar.
        NotificationManager.ShowUINotification("+" + amount, buildingViews[building].transform.position, Color.green);
    }

    public void OnRoomDelete(Cell roomCell)
    {
        if (roomCell == null)
        {
            Debug.LogWarning("[NavigationBar] OnRoomDelete() input param \'roomCell\' is null.");
            return;
        }

        if (buildingsCount <= 1)
        {
            return;
        }

        buildingViews[roomCell.building].DeleteCell(roomCell);
    }

    public void OnRoomBuild(Cell roomCell)
    {
        if (roomCell == null)
        {
            Debug.LogWarning("[NavigationBar] OnRoomBuild() input param \'roomCell\' is null.");
            return;
        }

        if (buildingsCount <= 1)
        {
            return;
        }

        buildingViews[roomCell.building].CreateCell(roomCell);
    }

    public void UpdateCell(Cell roomCell)
    {
        if (roomCell == null)
        {
            Debug.LogWarning("[NavigationBar] UpdateCell() input param \'roomCell\' is null.");
            return;
        }

        if (buildingsCount <= 1)
        {
            Debug.LogWarning("[NavigationBar] UpdateCell() buildingsCount is <= 1.");
            return;
        }

        buildingViews[roomCell.building].UpdateCell(roomCell);
    }

    public void CreateTruckView(TruckView truck)
    {
        if (truck == null)
        {
            Debug.LogWarning("[NavigationBar] CreateTruckView() input param \'truck\' is null.");
            return;
        }

        // The truck's type must have a prefab in truckViewPairsDict, or the indexer throws.
        NavigationBarTruckView newTrView = Instantiate(truckViewPairsDict[truck.GetTruck().truckType]);

        if (IsFractionColoringEnabled())
        {
            Image image = newTrView.truckImage;
            // The fraction colour is multiplied into the prefab's image colour, so both tints
            // combine.
            image.color *= GetFractionColor(truck.GetTruck().fraction);
        }
        
        newTrView.Setup(truck);
        newTrView.transform.SetParent(transform, false);

        // Adding the same truck twice makes Add throw.
        trucks.Add(truck, newTrView);
    }

    public void RemoveTruckView(TruckView truck)
    {
        if (truck == null)
        {
            Debug.LogWarning("[NavigationBar] RemoveTruckView() input param \'truck\' is null.");
            return;
        }

        if (buildingsCount <= 1)
        {
            Debug.LogWarning("[NavigationBar] RemoveTruckView(): Not allowed to use this method on maps with only onebuilding!");
            return;
        }

        // The truck must already have a marker, because the indexer is used without a check.
        Destroy(trucks[truck].gameObject);
        trucks.Remove(truck);
    }

    public void CaptureTruck(TruckView truckView)
    {
        if (truckView == null)
        {
            Debug.LogWarning("[NavigationBar] CaptureTruck() input param \'truckView\' is null.");
            return;
        }

        if (IsFractionColoringEnabled() && trucks.ContainsKey(truckView))
        {
            // The colour is set directly to the truck's current fraction colour, without
            // multiplying.
            trucks[truckView].truckImage.color = GetFractionColor(truckView.GetTruck().fraction);
        }
    }

    public void HighlightTruck(TruckView truckView)
    {
        if (truckView == null)
        {
            Debug.LogWarning("[NavigationBar] HighlightTruck() input param \'truckView\' is null.");
            return;
        }

        // Every marker is cleared first, so at most one arrow shows.
        foreach (NavigationBarTruckView trView in trucks.Values)
        {
            trView.SetHighlight(false);
        }

        if (trucks != null && trucks.Count > 0 && trucks.ContainsKey(truckView))
        {
            trucks[truckView].SetHighlight(true);
        }
    }

    //Show/Hide navbar
    private void OnLockChanged(string lockKey, bool lockState)
    {
        if (lockKey != "UINavigationBar")
        {
            return;
        }

        // The lock state maps directly to visibility, with true showing the bar.
        gameObject.SetActive(lockState);
    }

    private void UpdateButtons()
    {
        // Reads the count from the location settings, so it also works from OnEnable, which runs
        // before Start sets buildingsCount.
        if (Location.Instance.currentLocationSettings.buildings.Count > 1)
        {
            List<Image> images = new List<Image>
            {
                leftButtonIcon,
                rightButtonIcon
            };
            List<string> keys = new List<string>
            {
                "ToLeftBuilding",
                "ToRightBuilding"
            };
            // The icons and the action keys are paired by position: left with "ToLeftBuilding" and
            // right with "ToRightBuilding".
            GamepadUtilities.UpdateButtons(images, keys);
        }
        else
        {
            if (leftButtonIcon == null || rightButtonIcon == null)
            {
                return;
            }
            
            leftButtonIcon.gameObject.SetActive(false);
            rightButtonIcon.gameObject.SetActive(false);
        }
    }
}
