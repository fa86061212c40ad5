/*
 * Drives the top bar of the game screen and its gamepad navigation. Building, truck, time and
 * employee readouts are polled every frame in Update. Each is compared with a cached value, so
 * labels and colors are rewritten only when something changed. Product prices and money are
 * instead redrawn from manager events subscribed while enabled, plus once in Start. As an
 * IFocusable it makes its elements navigable and registers a back action while focused, and the
 * D-up button gives it focus or moves along its elements.
 */
using DG.Tweening;
using Torretix.Input;
using Torretix.UI;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Entry point to providing to player overall information 
/// about time left, actual balance and etc.
/// </summary>
public class TopPanel : SingletonMonoBehaviour<TopPanel>, IFocusable, IHaveIndexElements
{
    [SerializeField]
    private Selectable[] topElements;

    [SerializeField]
    private Selectable firstSelected;

    [SerializeField]
    private Button backToEdior;

    /// <summary>
    /// Registered with GamepadControls when the panel gains focus; its action walks focus back
    /// until a building view is focused.
    /// </summary>
    private ActionSetup backToDistrict;

    /// <summary>
    /// -1 never equals a real day number, so the first time update always writes the day label.
    /// </summary>
    private int currDay = -1;

    #region employees counter
    private int freeEmployeeCounter = 0;
    private int employeeCount = 0;
    private int employeeCapacity = 0;
    #endregion

    #region info bar cashed values
    /// <summary>
    /// -1 can't match any real count, which forces the first comparison in each of these info bar
    /// updates to redraw.
    /// </summary>
    private int cachedPlayerBuildingsCount = -1;
    private int cachedTotalBuildingsCount = -1;

    private int cachedTransportCount = -1;
    private int cachedTransportSlots = -1;
    #endregion

    #region employee counter
    [SerializeField]
	private Text employeeCapacityLabel;

	[SerializeField]
	private Image employeeCapacityBack;

    [SerializeField]
    private Button freeEmployeeSelectionButton; 

    [SerializeField]
    private Text freeEmployeeSelectionCounter;
    #endregion

    [SerializeField]
	private Text buildingLabel;

	[SerializeField]
	private Text truckLabel;

    [SerializeField]
    private Text hoursLabel;

    [SerializeField]
    private Text minutesLabel;

    [SerializeField]
    private Text daysLabel;

    [SerializeField]
    private GameObject pauseLabel;

    [SerializeField]
    private GameObject timeGO;

    [SerializeField]
    private Text[] prodLabels;

	[SerializeField]
	private Text moneyView;

    [SerializeField]
    private Image moneyBacking;

    private GameObject currSelectedElement;

    private int currSelectedIndex = -1;

    protected override void Awake()
    {
        base.Awake();
        // Built once; its description is refreshed on each focus gain so it follows the current
        // language.
        backToDistrict = new ActionSetup()
        {
            name = InputCommands.back,
            action = Cancel,
            availability = ActionAvailability.AVAILABLE
        };
    }


    void Start()
    {
        // The return-to-editor button is visible only when the current location key is playTest.
        backToEdior.gameObject.SetActive(Location.Instance.currentLocationSettings.key == "playTest");

        UpdateProductsInfo();
        UpdateMoneyInfo();
    }

	/// <summary>
	/// Handlers are subscribed while the panel is enabled, so a re-enabled panel updates again.
	/// </summary>
	void OnEnable ()
	{
        ProductManager.Instance.productUpdated += UpdateProductsInfo;
        Wallet.Instance.walletUpdated += UpdateMoneyInfo;
	}

	void OnDisable ()
	{
        ProductManager.Instance.productUpdated -= UpdateProductsInfo;
        Wallet.Instance.walletUpdated -= UpdateMoneyInfo;
	}

    public void BackToEditorClicked()
    {
        // The flag is set and saved before the scene load starts, so it persists across it.
        StreamedSaves.Set("loadPlayTest", true);
        StreamedSaves.Save();
        MusicController.Instance.PlayOnButtonClickSound();
        SceneManager.LoadScene(3);
        AudioController.StopAll(0.6f);
    }

    #region IFocusable
    public void OnFocusBecome()
    {
        SetButtonsInteractibility(true);
        backToDistrict.description = "ui_back_to_location".Localize();
        // On the first focus the index is still -1, so index 0 resolves to the last element: with
        // five elements, (5 - 1 + 0) % 5 = 4.
        NavigateToElement(0);
        GamepadControls.Instance.AddAction(backToDistrict);
        // The building switch actions are disabled in every controller map while the panel has focus and
        // re-enabled in OnFocusLost; both methods must keep the same id list.
        foreach (var map in InputManager.Input.controllers.maps.GetAllMaps())
        {
            foreach (var action in map.AllMaps)
            {
                if (action.actionId == RewiredConsts.Action.ToRightBuilding)
                {
                    action.enabled = false;
                }                

                if (action.actionId == RewiredConsts.Action.ToLeftBuilding)
                {
                    action.enabled = false;
                }                
            }
        }
    }

    public void OnFocusLost()
    {
        SetButtonsInteractibility(false);
        GamepadControls.Instance.RemoveAllActions();
        foreach (var map in InputManager.Input.controllers.maps.GetAllMaps())
        {
            foreach (var action in map.AllMaps)
            {
                if (action.actionId == RewiredConsts.Action.ToRightBuilding)
                {
                    action.enabled = true;
                }

                if (action.actionId == RewiredConsts.Action.ToLeftBuilding)
                {
                    action.enabled = true;
                }
            }
        }
    }

    public void SelectCurrentlyUnassignedEmployee()
    {
        if (InputManager.IsGamepadPresent)
        {
            FocusManager.Instance.RestoreMostFirstFocus();
        }
        EmployeeManager.Instance.SelectCurrentlyUnassignedEmployee();
    }

    #endregion

    #region MonoBehaviour
    protected void Update()
    {    
        // D-up is ignored while any window is open. The first press gives the panel focus, and
        // later presses while it is focused move one element forward.
        if (!UIManager.Instance.IsAnyWindowOpen() && InputManager.Instance.player.GetButtonDown("D-up"))
        {
            if (ReferenceEquals(FocusManager.Instance.CurrentlyFocused, this))
            {
                NavigateToElement(1);
            }
            else
            {
                FocusManager.Instance.SetFocus(this);
            }
        }

        // Apart from the time bar, which writes hours and minutes on every unfrozen frame, each of
        // these returns early while its cached values match.
        UpdateBuildingInfoBar();
        UpdateTruckInfoBar();
        UpdateTimeInfoBar();
        UpdateEmployeeInfo();
        UpdateFreeEmployeeInfo();
    }    

	#endregion

	#region info bar updates
	private void UpdateTimeInfoBar()
    {
        // While time is frozen only the pause label shows, and hours and minutes are not written.
        if(TimeManager.IsTimeFrozen())
        {
            pauseLabel.SetActive(true);
            timeGO.SetActive(false);
        }
        else
        {
            // The hours (0-23) and minutes (0-59) of the time span index TimeHelper.cachedTime,
            // whose entries are the label strings.
            hoursLabel.text = TimeHelper.cachedTime[TimeManager.GetTimeSpan().Hours];
            minutesLabel.text = TimeHelper.cachedTime[TimeManager.GetTimeSpan().Minutes];

            // Days counts from 0, so the label shows it plus one: a span of 2 days 5 hours shows
            // day 3. The label is only rewritten when that number changes.
            if (TimeManager.GetTimeSpan().Days + 1 != currDay)
            {
                currDay = TimeManager.GetTimeSpan().Days + 1;
                daysLabel.text = currDay.ToString();
            }

            if(pauseLabel.activeSelf)
            {
                pauseLabel.SetActive(false);
            }

            if(!timeGO.activeSelf)
            {
                timeGO.SetActive(true);
            }
        }
    }	

    private void UpdateBuildingInfoBar()
    {
        var locationController = Location.Instance;
        // Without a location, layout, settings or building list the label is left as it is.
        if (locationController != null && locationController.layout != null && locationController.currentLocationSettings != null
            && locationController.currentLocationSettings.buildings != null)
        {
            // The value from GetBuildingsCount(1) and the size of the location's building list are
            // compared with the caches; the label then reads, for example, 3 / 10.
            if (cachedPlayerBuildingsCount == locationController.layout.GetBuildingsCount(1) &&
            cachedTotalBuildingsCount == locationController.currentLocationSettings.buildings.Count)
            {
                return;
            }
            cachedPlayerBuildingsCount = locationController.layout.GetBuildingsCount(1);
            cachedTotalBuildingsCount = locationController.currentLocationSettings.buildings.Count;

            buildingLabel.text = cachedPlayerBuildingsCount + " / " + cachedTotalBuildingsCount;
        }

    }
    
	private void UpdateEmployeeInfo()
	{
		// Employees queued to spawn through the character factory already count toward the shown
		// total.
		var currentEmployee = EmployeeManager.Instance.GetEmployeeCount() + CharacterFactory.GetQueuedEmployeeSpawnCount(1);
		var currentCapacity = EmployeeManager.Instance.GetEmployeeCapacity();
		if(employeeCount == currentEmployee && employeeCapacity == currentCapacity)
		{
			return;
		}
		employeeCount = currentEmployee;
		employeeCapacity = currentCapacity;
		// The backing is normal while the total is below capacity and danger at or above it: 4 / 5
		// is normal, 5 / 5 is danger.
		employeeCapacityBack.color = Database<KeyColorPair>.GetInstance().GetItem(currentEmployee < currentCapacity ? "topbar_normal_backing" : "topbar_danger_backing").color;		
		employeeCapacityLabel.text = currentEmployee + " / " + currentCapacity;
	}

    private void UpdateFreeEmployeeInfo()
    {
        if (freeEmployeeCounter == EmployeeManager.Instance.GetCurrentUnassignedEmployeeCount())
            return;

        // The count is cached before the lock check, so a change seen while GetLockState returns
        // false is not redrawn later unless the count changes again.
        freeEmployeeCounter = EmployeeManager.Instance.GetCurrentUnassignedEmployeeCount();

        if (!LockManager.Instance.GetLockState("UITopbarFreeEmployees"))
            return;

        freeEmployeeSelectionCounter.text = freeEmployeeCounter.ToString();
        // The button is shown only while at least one employee is unassigned.
        freeEmployeeSelectionButton.gameObject.SetActive(freeEmployeeCounter > 0);
    }

    private void UpdateTruckInfoBar()
    {
        if(cachedTransportCount == TruckManager.Instance.GetActiveTrucksCount() && cachedTransportSlots == TruckManager.Instance.truckSlots)
        {
            return;
        }
        cachedTransportCount = TruckManager.Instance.GetActiveTrucksCount();
        cachedTransportSlots = TruckManager.Instance.truckSlots;

        // Same rule as the employee bar, applied to the image on the label's parent: 2 / 3 gets
        // the normal backing, 3 / 3 the danger one.
        truckLabel.text = cachedTransportCount + " / " + cachedTransportSlots;
        (truckLabel.transform.parent.GetComponent<Image>()).color = Database<KeyColorPair>.GetInstance().GetItem(cachedTransportCount < cachedTransportSlots ? "topbar_normal_backing" : "topbar_danger_backing").color;
    }

    private void UpdateProductsInfo()
    {
        // Fills exactly four labels: label i shows the price of StoragableType value i + 1, so
        // prodLabels[0] shows type 1 and prodLabels[3] shows type 4.
        for(int i = 0; i < 4; i ++)
        {
            prodLabels[i].text = "$" + ProductManager.Instance.GetProductData((StoragableType) (i + 1)).productPrice;
        }
    }

	private void UpdateMoneyInfo()
	{
        moneyView.text = "$" + Wallet.Instance.Money.ToString("0.");
        // Money of zero or less gets the danger backing.
        moneyBacking.color = Database<KeyColorPair>.GetInstance().GetItem(Wallet.Instance.Money > 0 ? "topbar_normal_backing" : "topbar_danger_backing").color;
    }

    public void OpenResearchWindow()
    {
        UIManager.Instance.ToggleWindow<ResearchWindow>();
    }
    #endregion

    #region navigation
    public void NavigateToElement(int index)
    {
        AudioController.Play("Selection");
        // Adding Length before the modulo keeps the result non-negative and wraps in both
        // directions: with five elements, index 4 plus 1 gives (5 + 4 + 1) % 5 = 0.
        currSelectedIndex = (topElements.Length + currSelectedIndex + index) % topElements.Length;
        currSelectedElement = topElements[currSelectedIndex].gameObject;
        if (currSelectedElement.activeSelf)
        {
            InputManager.Select(currSelectedElement);
        }
        else
        {
            // An inactive element is skipped by moving one more step forward.
            NavigateToElement(1);
        }
    }

    /// <summary>
    /// Updates currSelectedElementIndex by comparing all given interactables with given one - b. Written for fix on lose selectable TopPanel part.
    /// </summary>
    public void UpdateCurrSelectedElementIndex(Selectable b)
    {
        // If b isn't among the top elements, the index is left unchanged.
        for (int i = 0; i < topElements.Length; i++)
        {
            if (topElements[i] == b)
            {
                currSelectedIndex = i;
                break;
            }

        }
    }

    public void SetButtonsInteractibility(bool state)
    {
        Navigation nav = new Navigation();
        foreach (var button in topElements)
        {
            // Automatic lets gamepad or keyboard navigation move between the elements while the
            // panel is focused; None cuts them off from navigation.
            nav.mode = state ? Navigation.Mode.Automatic : Navigation.Mode.None;
            button.navigation = nav;
        }
    }
    
    #endregion

    #region input actions
    void Cancel()
    {
        // With no focus manager there is nothing to step back through.
        if(!SingletonMonoBehaviour<FocusManager>.DoesInstanceExist())
        {
            return;
        }
        // Focus is restored step by step until a BuildingView has focus. If focus becomes null
        // first, the loop stops without reaching one.
        while (!(SingletonMonoBehaviour<FocusManager>.Instance.CurrentlyFocused is BuildingView))
        {
            if (SingletonMonoBehaviour<FocusManager>.Instance.CurrentlyFocused == null)
            {
                return;
            }
            SingletonMonoBehaviour<FocusManager>.Instance.RestorePreviousFocus();
        }
    }
    #endregion
}
