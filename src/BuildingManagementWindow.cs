/*
 * Building list window. Awake pairs nine sort tags with a value getter and a column button. Toggle
 * either closes the window or opens it on the player's buildings. Confirming a row closes the
 * window and moves the camera to that building, and navigation bar highlights set by rows are
 * cleared when the window is disabled.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Torretix.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BuildingManagementWindow : BaseManagementWindow<Building>
{
    #region Editor Fields

    [SerializeField] private Button nameButton = null;
    [SerializeField] private Button energyButton = null;
    [SerializeField] private Button popButton = null;
    [SerializeField] private Button storageButton = null;
    [SerializeField] private Button staffButton = null;
    [SerializeField] private Button prod1sellButton = null;
    [SerializeField] private Button prod2sellButton = null;
    [SerializeField] private Button prod3sellButton = null;
    [SerializeField] private Button prod4sellButton = null;
    [SerializeField] private Image selectImage;

    #endregion

    #region MonoBehaviours

    protected override void Awake()
    {
        base.Awake();
        // Energy and storage sort by capacity, not by current use; the four product columns sort
        // by GetProduction with indices 0 to 3.
        sortingDelegates = new Dictionary<string, Func<Building, object>>
        {
            {"name", x => x.name},
            {"energy", x => x.resourceManager.GetElectricityCapacity()},
            {"population", x => x.characterManager.GetCharacters<Citizen>().Count + x.characterManager.GetCharacters<Junkie>().Count},
            {"storage", x => x.storageManager.GetCapacity()},
            {
                "staff", x => x.characterManager.GetCharacters<Employee>().Count
            },
            {"prod1", x => x.GetProduction(0)},
            {"prod2", x => x.GetProduction(1)},
            {"prod3", x => x.GetProduction(2)},
            {"prod4", x => x.GetProduction(3)},
        };

        sortingButtons = new Dictionary<string, Button>
        {
            {"name", nameButton},
            {"energy", energyButton},
            {"population", popButton},
            {"storage", storageButton},
            {"staff", staffButton},
            {"prod1", prod1sellButton},
            {"prod2", prod2sellButton},
            {"prod3", prod3sellButton},
            {"prod4", prod4sellButton},
        };
        
        // The gamepad cycling order follows the order in which the dictionary's Values are
        // enumerated.
        SetSortingButtons(sortingButtons.Values);
    }

    #endregion

    public void Toggle()
    {
        // If the window is already open it closes; otherwise ToggleWindow opens it, and the
        // returned window is filled and sorted by the last tag.
        if (isActiveAndEnabled)
        {
            Close();
        }
        else
        {
            UIManager.Instance.ToggleWindow<BuildingManagementWindow>()
                .SetupView(Location.Instance.layout.GetPlayerBuildings());
        }
    }

    #region Gamepad

    protected override void UpdateButtonIconState()
    {
        base.UpdateButtonIconState();
        if (InputManager.IsGamepadPresent)
        {
            // Adds the submit prompt on top of the close and cycling prompts that the base method
            // set.
            var list = new List<Image> {selectImage};
            GamepadUtilities.UpdateButtons(list, new List<string> {"Submit"});
        }
    }

    #endregion

    #region Button Events

    public void MoveToSelectedBuilding()
    {
        // Focus is restored and the window closed before the camera moves; when no row is
        // selected, only the closing happens.
        SingletonMonoBehaviour<FocusManager>.Instance.RestoreMostFirstFocus();
        UIManager.Instance.CloseActiveWindowWithPrefs(true, false);
        if (currSelectedItem != null)
            CameraController.Instance.MoveToBuilding(currSelectedItem.GetData());
    }

    #endregion
    
    public override void OnFocusBecome()
    {
        // When the window regains focus, the selection returns to the selected row, or is cleared
        // if there is none.
        EventSystem.current.SetSelectedGameObject(currSelectedItem != null ? currSelectedItem.gameObject : null);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        if (SingletonMonoBehaviour<NavigationBar>.DoesInstanceExist())
        {
            SingletonMonoBehaviour<NavigationBar>.Instance.ResetHighlights();
        }
    }
}
