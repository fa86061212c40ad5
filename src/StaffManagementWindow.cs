/*
 * Employee list window. Awake pairs seven sort tags with a value getter and a column button, and
 * Toggle opens the window on the data from PrepareData. PrepareData keeps only employees whose
 * character is present and not leaving, and stamps each with a status name for the status column.
 * SetSelection greys out the select and fire controls when no row is selected, and the fire
 * control also when the employee cannot be fired. FireEmployee fires only in the allowed case and
 * then rebuilds the list from fresh data.
 */
using System;
using System.Collections.Generic;
using Torretix.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class StaffManagementWindow : BaseManagementWindow<EmployeeData>
{
    #region Editor Fields
    
    [SerializeField] private Button nameButton = null;
    [SerializeField] private Button hpButton = null;
    [SerializeField] private Button dmgButton = null;
    [SerializeField] private Button prodButton = null;
    [SerializeField] private Button stamButton = null;
    [SerializeField] private Button salaryButton = null;
    [SerializeField] private Button statusButton = null;
    
    [Header("Gamepad")]
    [SerializeField] private Image submitGamepadIcon;
    [SerializeField] private Image fireGamepadIcon;
    [Header("Other")]
    [SerializeField] private Button selectButton = null;
    [SerializeField] private Button fireButton = null;
    [SerializeField] private CanvasGroup selectCanvGroup = null;
    [SerializeField] private CanvasGroup fireCanvGroup = null;

    #endregion

    #region MonoBehaviours
    protected override void Awake()
    {
        base.Awake();
        // The status tag sorts by tempStatus, which PrepareData refreshes each time the list is
        // built.
        sortingDelegates = new Dictionary<string, Func<EmployeeData, object>>
        {
            {"name", x => x.Name},
            {"salary", x => x.salary},
            {"hp", x => x.currentHealth},
            {"dmg", x => x.damage.currentValue},
            {"stam", x => x.stamina.currentValue},
            {"prod", x => x.productivity.currentValue},
            {"status", x => x.tempStatus}
        };

        sortingButtons = new Dictionary<string, Button>
        {
            {"name", nameButton},
            {"salary", salaryButton},
            {"hp", hpButton},
            {"dmg", dmgButton},
            {"stam", stamButton},
            {"prod", prodButton},
            {"status", statusButton},

        };

        SetSortingButtons(sortingButtons.Values);
    }
    #endregion

    #region Gamepad
    protected override void UpdateButtonIconState()
    {
        base.UpdateButtonIconState();
        if (InputManager.IsGamepadPresent)
        {
            // The Submit and Option2 prompts map to the select and fire controls by position.
            var iconList = new List<Image> {submitGamepadIcon, fireGamepadIcon};
            GamepadUtilities.UpdateButtons(iconList, new List<string>
                {"Submit", "Option2"});
        }
    }
    
    protected override void OnDisable()
    {
        base.OnDisable();
        // When a navigation bar exists, clears the highlights that rows left on it.
        if (SingletonMonoBehaviour<NavigationBar>.DoesInstanceExist())
        {
            SingletonMonoBehaviour<NavigationBar>.Instance.ResetHighlights();
        }
    }
    #endregion

    public void Toggle()
    {
        if (isActiveAndEnabled)
        {
            Close();
        }
        else
        {
            UIManager.Instance.ToggleWindow<StaffManagementWindow>()
                .SetupView(PrepareData());
        }
    }

    #region Button Events

    public void SelectEmployee()
    {
        // The window closes before the employee is selected; currSelectedItem is read without a
        // check, so a row must be selected.
        UIManager.Instance.CloseActiveWindowWithPrefs(true, false);
        EmployeeManager.Instance.SelectEmployee(currSelectedItem.GetData());
    }

    public void FireEmployee()
    {
        // Only a return value of zero from CanBeFired lets firing go ahead; any other value leaves
        // the list unchanged.
        if ((currSelectedItem as StaffMangementInfoItem).employee.CanBeFired() == 0)
        {
            EmployeeManager.Instance.FireEmployee(currSelectedItem.GetData());
            // The list is rebuilt from EmployeeManager, so the fired employee drops out of it.
            SetupView(PrepareData());
        }
        else {
            Debug.Log("[StaffManagementWindow] You can't fire employee now");
        }
    }
    

    #endregion
    public override void SetSelection(BaseManagementItem<EmployeeData> item)
    {
        base.SetSelection(item);

        // Rows in this window are StaffMangementInfoItem, and their employee decides whether
        // firing is allowed.
        Employee tempEmp = item != null ? (item as StaffMangementInfoItem).employee : null;
        if (item == null)
        {
            // With no row selected, both buttons and both gamepad prompts take the unavailable
            // colours.
            selectButton.image.color = fireButton.image.color =
                Database<KeyColorPair>.GetInstance().GetItem("button_unavailable").color;
            fireCanvGroup.alpha = selectCanvGroup.alpha =
                Database<KeyColorPair>.GetInstance().GetItem("gamepad_unavailable").color.a;
        }
        else
        {
            selectButton.image.color = fireButton.image.color =
                Database<KeyColorPair>.GetInstance().GetItem("button_normal").color;
            fireCanvGroup.alpha = selectCanvGroup.alpha =
                Database<KeyColorPair>.GetInstance().GetItem("gamepad_normal").color.a;
        }

        // The fire control is decided separately. For example, a selected employee whose
        // CanBeFired returns nonzero shows select as normal but fire as unavailable.
        if (tempEmp == null || tempEmp.CanBeFired() != 0)
        {
            fireButton.image.color = Database<KeyColorPair>.GetInstance().GetItem("button_unavailable").color;
            fireCanvGroup.alpha = Database<KeyColorPair>.GetInstance().GetItem("gamepad_unavailable").color.a;
        }
        else
        {
            fireButton.image.color = Database<KeyColorPair>.GetInstance().GetItem("button_normal").color;
            fireCanvGroup.alpha = Database<KeyColorPair>.GetInstance().GetItem("gamepad_normal").color.a;
        }

        currSelectedItem = item;
    }

    public override void OnFocusBecome()
    {
        EventSystem.current.SetSelectedGameObject(currSelectedItem != null ? currSelectedItem.gameObject : null);
    }

    private List<EmployeeData> PrepareData()
    {
        List<EmployeeData> employees = new List<EmployeeData>();
        foreach (var employee in EmployeeManager.Instance.GetEmployees())
        {
            // Employees are left out if they have no character, no Employee component, or are
            // already leaving the building.
            Character emp = employee.building.characterManager.GetCharacter(employee);
            if (emp != null)
            {
                Employee empComp = emp.GetComponent<Employee>();
                if (empComp != null)
                {
                    if (!empComp.IsLeavingBuilding())
                    {
                        // The status name is stored on the data so the status sort can order by
                        // it.
                        employee.tempStatus = CharacterHelper.GetCharacterStatusName(empComp);
                        employees.Add(employee);
                    }
                }
            }
        }

        return employees;
    }
}
