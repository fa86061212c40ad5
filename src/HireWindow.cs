/*
 * Shows the hire candidates held in a HireListData with sortable columns, hires into the building
 * given by SetRoom, and rerolls the candidates for a fee. Awake creates and fills the list and
 * registers sort selectors and buttons under the same tags the rows use for highlighting.
 * FilterHireList keeps the candidates LockManager reports true for, rebuilds the rows and resizes
 * the layout. It runs on enable, after each hire and after each reroll, and the last two re-sort
 * with lastSort. SetRoom must come before a hire, because the spawn callback uses currentBuilding.
 */
using DG.Tweening;
using Torretix.UI;
using Rewired;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class HireWindow : BaseManagementWindow<EmployeeData> {

    [Header("UI Controls")]
    [SerializeField] private Button classButton;
    [SerializeField] private Button nameButton;
    [SerializeField] private Button salaryButton;
    [SerializeField] private Button hpButton;
    [SerializeField] private Button dmgButton;
    [SerializeField] private Button stamButton;
    [SerializeField] private Button prodButton;
    [SerializeField] private Button priceButton;
    [SerializeField] private Button rerollButton;
    [SerializeField] private Text rerollButtonLabel;
    [SerializeField] private Text rerollGamepadLabel;
    [SerializeField] private Image hireIcon;
    [SerializeField] private Image findMoreIcon;
    [SerializeField] private LayoutElement mostTopLayoutElement;
    [SerializeField] private LayoutElement topLayoutElement;

    // currently avaliable hire items
    private HireListData currentHireList;
    /// <summary>
    /// Set only by SetRoom.
    /// </summary>
    private Building currentBuilding;

    /// <summary>
    /// Read from GlobalSettings on every Open; used by both Reroll and the reroll button state.
    /// </summary>
    private int rerollPrice;

    protected override void Awake() {
        base.Awake();
        currentHireList = new HireListData();
        currentHireList.RefillHireList();
        
        // Each selector returns the value rows are ordered by for that tag; the tags match the
        // rows' highlightImages keys.
        sortingDelegates = new Dictionary<string, Func<EmployeeData, object>>
        {
            { "avatar",     (x) => x.characterSkin },
            { "name",       (x) => x.Name },
            { "salary",     (x) => x.salary },
            { "hp",         (x) => x.health.currentValue },
            { "dmg",        (x) => x.damage.currentValue },
            { "stam",       (x) => x.stamina.currentValue },
            { "prod",       (x) => x.productivity.currentValue },
            { "price",      (x) => x.HireCost },
        };
        sortingButtons = new Dictionary<string, Button>
        {
            { "avatar",     classButton },
            { "name",       nameButton },
            { "salary",     salaryButton },
            { "hp",         hpButton },
            { "dmg",        dmgButton },
            { "stam",       stamButton },
            { "prod",       prodButton },
            { "price",      priceButton },
        };
        SetSortingButtons(sortingButtons.Values);
    }

    /// <summary>
    /// Keeps a candidate only when LockManager.GetLockState returns true for its key; the
    /// unfiltered array stays in currentHireList.
    /// </summary>
    private void FilterHireList() {
        var newHireList = new List<EmployeeData>();
        foreach (EmployeeData data in currentHireList.hireList) {
            if (LockManager.Instance.GetLockState(data.key)) {
                newHireList.Add(data);
            }
        }
        SetupView(newHireList);


        // dirty
        topLayoutElement.minHeight = 40 * newHireList.Count + 4 * (newHireList.Count - 1);
        // For 128 this gives 160.
        mostTopLayoutElement.minHeight = topLayoutElement.minHeight + /* top padding*/ 20 + /* bar is on top */ 12;;
    }

    protected override void OnEnable() {
        base.OnEnable();
        FilterHireList();
        // Binds the "Option1" action to Reroll while the window is enabled; OnDisable removes the
        // binding.
        SingletonMonoBehaviour<InputManager>.Instance.player.AddInputEventDelegate(Reroll, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, "Option1");
    }

    protected override void OnDisable() {
        base.OnDisable();
        // The binding is only removed if the InputManager instance and its player still exist.
        if (InputManager.DoesInstanceExist()) {
            if (SingletonMonoBehaviour<InputManager>.Instance.player == null) {
                return;
            }
            SingletonMonoBehaviour<InputManager>.Instance.player.RemoveInputEventDelegate(Reroll);
        }

    }


    protected override void UpdateButtonIconState() {
        base.UpdateButtonIconState();
        var icons = new List<Image>
        {
            hireIcon,
            findMoreIcon,
        };

        // Icons and action names pair by position: hireIcon with "Submit", findMoreIcon with
        // "Option1".
        GamepadUtilities.UpdateButtons(icons, new List<string>()
        {
            "Submit",
            "Option1"
        });
    }

    /// <summary>
    /// Selects the first row through InputManager only when a gamepad is present and the row is a
    /// HireWindowItem.
    /// </summary>
    private void SelectFirstItem() {
        if (itemsList.Count > 0) {
            var gameobject = itemsList[0].gameObject;
            if (gameobject.GetComponent<HireWindowItem>() != null) {
                if (InputManager.IsGamepadPresent) {
                    InputManager.Select(gameobject);
                }
            }
        }
    }

    /// <summary>
    /// Goes through the selected row's TryToHire, so the same money and slot checks apply as for a
    /// click.
    /// </summary>
    public void Hire() {
        if (currSelectedItem != null) {
            (currSelectedItem as HireWindowItem).TryToHire();
        }
    }

    /// <summary>
    /// Adds employee to the specific building, only if there's enough money.
    /// </summary>
    /// <param name="data">Employee data</param>
    public void Hire(EmployeeData data) {
        var capturedData = data;
        // The callback runs when the spawn request is served. It opens the entrance door, sets up
        // the Character with the building and data, registers the employee, counts a "hire_"
        // statistic and shows a thought.
        CharacterFactory.EnqueueSpawnRequest(currentBuilding, (go) => {
            currentBuilding.layout.GetEntranceCell().ToggleDoor();
            go.GetComponent<Character>().Setup(currentBuilding, capturedData);
            EmployeeManager.Instance.AddEmployee(capturedData);
            StatisticsTracker.TrackEvent("hire_" + data.key, 1, EventTrackingStrategy.Add);

            SingletonMonoBehaviour<ThoughtManager>.Instance.ForceCreateThought("employee_hired", go.GetComponent<ThoughtController>());
        });
        // Saving and removing the candidate happen right away and do not wait for the spawn
        // callback.
        Location.Instance.Save(false);

        currentHireList.Remove(data);
        FilterHireList();
        Sort(lastSort);
        NewEmployeeAnimation();
        SelectFirstItem();
    }

    /// <summary>
    /// Plays the appear flash on each row whose data compares == to GetNewestEmployeeData.
    /// </summary>
    public void NewEmployeeAnimation() {
        foreach (var item in itemsList) {
            if (item.GetData() == currentHireList.GetNewestEmployeeData()) {
                var hireitem = item as HireWindowItem;
                if (hireitem != null) {
                    hireitem.AppearAnimation();
                }
            }
        }
    }

    /// <summary>
    /// Whose room?
    /// </summary>
    /// <param name="room">Room, from which hire window called.</param>
    public void SetRoom(Room room) {
        currentBuilding = room.building;
    }

    public override void Open() {
        base.Open();
        // The label is the localized reroll text followed by ": $" and the price, written to both
        // the button and the gamepad label.
        rerollPrice = StreamingAssetManager.Instance.GetSettings<GlobalSettings>().hireRerollCost;
        var newRerollLabelText = "ui_reroll".Localize() + ": $" + rerollPrice;
        rerollGamepadLabel.text = newRerollLabelText;
        rerollButtonLabel.text = newRerollLabelText;
        Sort(lastSort);
    }

    private void Reroll(InputActionEventData data) {
        Reroll();
    }

    public void Reroll() {
        // The list is refilled, filtered, sorted and refocused only when the wallet accepts the
        // charge, and "pay_salary" then grows by the price.
        if (Wallet.Instance.TryProcessTransaction(-rerollPrice, playSound: false /* Silent because the error sound is played below */)) {

            StatisticsTracker.TrackEvent("pay_salary", rerollPrice, EventTrackingStrategy.Add);
            currentHireList.RefillHireList();
            FilterHireList();
            Sort(lastSort);
            SelectFirstItem();
        }
        else {
            AudioController.Play("Negative");
        }
    }

    /// <summary>
    /// Returns the unfiltered candidate array.
    /// </summary>
    private EmployeeData[] PrepareData() {
        return currentHireList.hireList;
    }

    private void UpdateRerollButtonState() {
        // The button is interactable exactly when the wallet could pay the reroll price, and it is
        // refreshed whenever the base list view updates.
        if (Wallet.Instance.CanProcessTransaction(-rerollPrice)) {
            rerollButton.interactable = true;
        }
        else {
            rerollButton.interactable = false;
        }
    }

    protected override void UpdateListView() {
        base.UpdateListView();
        UpdateRerollButtonState();
    }
}
