/*
 * A sortable window listing active delivery trucks. Toggle opens it filled from TruckManager or
 * closes it. Fire and Select act on the currently selected item: firing calls Fire on the truck's
 * view and rebuilds the list, while selecting closes the window, makes the camera follow the truck
 * and registers it as the selection. Sorting uses salary, capacity and speed, each keyed by a
 * shared string to a value getter and a button.
 */
using System;
using System.Collections.Generic;

using Torretix.UI;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TruckManagementWindow : BaseManagementWindow<DeliveryTruck> {
    [Header("Sorting buttons")]
    [SerializeField]
    private Button salaryButton;
    [SerializeField]
    private Button capacityButton;
    [SerializeField]
    private Button speedButton;

    [Header("Gamepad")]
    [SerializeField]
    private Image selectGamepadIcon;
    [SerializeField]
    private Image fireGamepadIcon;

    public void Toggle() {
        if(isActiveAndEnabled) {
            Close();
        } else {
            // The list is rebuilt from the active trucks each time the window opens.
            UIManager.Instance.ToggleWindow<TruckManagementWindow>().SetupView(TruckManager.Instance.GetActiveTrucks());
        }
    }

    public void Fire() {
        if(currSelectedItem != null) {
            TruckView targetTruck = TruckManager.Instance.GetDeliveryTruckViews()[currSelectedItem.GetData()];

            targetTruck.Fire();
            // Rebuilds from the active trucks after firing, so the fired truck drops out of the
            // list.
            SetupView(TruckManager.Instance.GetActiveTrucks());
        }
    }

    public void Select() {
        if(currSelectedItem != null) {
            // Focus is restored and the window closed before the camera starts to follow the
            // truck.
            FocusManager.Instance.RestoreMostFirstFocus();
            UIManager.Instance.CloseActiveWindowWithPrefs(dropFocus: true);

            TruckView targetTruck = TruckManager.Instance.GetDeliveryTruckViews()[currSelectedItem.GetData()];
            CameraController.Instance.StartFollow(targetTruck.transform);

            SelectionManager.RegisterSelection(targetTruck);
        }
    }

    protected override void UpdateButtonIconState() {
        base.UpdateButtonIconState();

        if(InputManager.IsGamepadPresent) {
            // Icons and action names are matched by position: Submit selects and Option2 fires.
            GamepadUtilities.UpdateButtons(
               new System.Collections.Generic.List<Image> { selectGamepadIcon, fireGamepadIcon },
               new System.Collections.Generic.List<string> { "Submit", "Option2" });
        }
    }

    public override void OnFocusBecome() {
        // Sets the event system selection to the remembered item, or to nothing when no item is
        // selected.
        EventSystem.current.SetSelectedGameObject(currSelectedItem != null ? currSelectedItem.gameObject : null);
    }

    protected override void Awake() {
        base.Awake();

        // The keys here must match those of sortingButtons and the items' highlight images.
        sortingDelegates = new Dictionary<string, Func<DeliveryTruck, object>>() {
             { "salary", x => x.salary },
             { "capacity", x => x.storageViewConfig.storageModelSettings.GetCapacity() },
             { "speed", x => x.speed}
        };

        sortingButtons = new Dictionary<string, Button> { { "salary", salaryButton }, { "capacity", capacityButton }, { "speed", speedButton } };
        SetSortingButtons(sortingButtons.Values);
    }

    protected override void OnDisable() {
        base.OnDisable();

        // Removes truck highlights when the window closes.
        if(SingletonMonoBehaviour<NavigationBar>.DoesInstanceExist()) {
            NavigationBar.Instance.ResetHighlights();
        }
    }
}
