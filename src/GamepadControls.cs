/*
 * A singleton bar of on-screen gamepad hints. It also dispatches gamepad button presses to
 * registered callbacks. Awake maps five action ids to their hint items. AddAction and RemoveAction
 * register an action and show or hide its hint. Update polls each registered action's button every
 * frame when input is allowed. The bar's visibility follows gamepad presence reported by the
 * InputManager event. Button icons are refreshed on enable and whenever presence changes.
 */
using System;
using System.Collections.Generic;
using Torretix.Input;
using Torretix.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GamepadControls : SingletonMonoBehaviour<GamepadControls>
{
    /// <summary>
    /// Other code can use this alias for the interaction action, which is the Submit action id.
    /// </summary>
    public static class ActionConstants { public const int ACTION_CODE_INTERACTION = RewiredConsts.Action.Submit; }
    [SerializeField] private GamepadControlsItem[] gamepadControlList;
    [SerializeField] private GamepadControlsItem submitControl;
    [SerializeField] private GamepadControlsItem option1Control;
    [SerializeField] private GamepadControlsItem option2Control;
    [SerializeField] private GamepadControlsItem cancelControl;
    [SerializeField] private GamepadControlsItem helpControl;
    [SerializeField] private GameObject view;
    private bool available;
    /// <summary>
    /// Registered actions are polled in Update. Each needs a name that is a key of controls.
    /// </summary>
    private List<ActionSetup> actions = new List<ActionSetup>();
    /// <summary>
    /// Maps an action id to its hint item. It is filled once in Awake.
    /// </summary>
    private Dictionary<int, GamepadControlsItem> controls = new Dictionary<int, GamepadControlsItem>();

    public bool Available {
        get { return available; }
        set {
            available = value;
            view.SetActive(available);
        }
    }

    /// <summary>
    /// AddAction works as a toggle. Passing an action that is already registered removes it
    /// instead. A new action's name must be one of the five ids added in Awake; otherwise the
    /// dictionary indexer throws.
    /// </summary>
    public void AddAction(ActionSetup action)
    {
        if (actions.Contains(action))
        {
            RemoveAction(action);
        }
        else
        {
            actions.Add(action);
            controls[action.name].State = action.availability;
            controls[action.name].SetDescription(action.description);
        }
    }

    public void RemoveAction(ActionSetup action)
    {
        // Names without a hint item are ignored. Setting UNAVAILABLE hides the hint.
        if (controls.ContainsKey(action.name))
        {
            controls[action.name].State = ActionAvailability.UNAVAILABLE;
            actions.Remove(action);
        }
    }

    public void RemoveAllActions()
    {
        // RemoveAction changes actions, so the loop runs over a copy to avoid changing the list
        // while iterating it.
        var tempList = new List<ActionSetup>(actions);
        foreach (var action in tempList)
        {
            RemoveAction(action);
        }
    }

    private void OnEnable()
    {
        if (InputManager.DoesInstanceExist())
        {
            InputManager.GamepadControlStateUpdated += GamepadControlStateHandler;
        }

        UpdateButtonIcons();
    }

    private void OnDisable()
    {
        if (InputManager.DoesInstanceExist())
        {
            InputManager.GamepadControlStateUpdated -= GamepadControlStateHandler;
        }
    }

    protected override void Awake()
    {
        base.Awake();

        // The dictionary is built here, before OnEnable and any AddAction call can look up an id.
        controls.Add(RewiredConsts.Action.Submit, submitControl);
        controls.Add(RewiredConsts.Action.Option1, option1Control);
        controls.Add(RewiredConsts.Action.Option2, option2Control);
        controls.Add(RewiredConsts.Action.Cancel, cancelControl);
        controls.Add(RewiredConsts.Action.Help, helpControl);

        if (InputManager.DoesInstanceExist())
        {
            Available = InputManager.IsGamepadPresent;
        }

        // Every listed item starts hidden. An item shows again only when AddAction sets its State
        // to AVAILABLE or INACCESSIBLE.
        foreach (var gamepadItem in gamepadControlList)
        {
            // temporarly hide all controls
            gamepadItem.Available = false;
        }
    }

    void GamepadControlStateHandler(bool state)
    {
        Available = state;
        UpdateButtonIcons();
    }

    private void Update()
    {
        if (!IsGamepadInputAvailable())
        {
            return;
        }

        // Only buttons pressed this frame count. An AVAILABLE action runs its callback, an
        // INACCESSIBLE one shows its message, and any other state does nothing.
        for (int i = 0; i < actions.Count; ++i)
        {
            if (SingletonMonoBehaviour<InputManager>.Instance.player.GetButtonDown(actions[i].name))
            {
                if (actions[i].action != null)
                {
                    if (actions[i].availability == ActionAvailability.AVAILABLE)
                    {
                        if (actions[i].action != null)
                        {
                            actions[i].action();
                        }
                    }
                    else if (actions[i].availability == ActionAvailability.INACCESSIBLE)
                    {
                        InfoMessage.Instance.Show(actions[i].inaccessibleMessage);
                    }
                }
            }
        }
    }

    private bool IsGamepadInputAvailable()
    {
        // Input is dispatched only when the bar is available, the InputManager exists, the UI
        // manager reports the frame after a close as skipped, and the active scene is not named
        // "Editor".
        return Available &&
            InputManager.DoesInstanceExist() &&
            UIManager.Instance.IsAfterCloseFrameSkipped &&
            SceneManager.GetActiveScene().name != "Editor";
    }

    private void UpdateButtonIcons()
    {
        List<Image> icons = new List<Image>()
        {
            submitControl.icon,
            option1Control.icon,
            option2Control.icon,
            cancelControl.icon
        };

        // Icons and action names are paired by list position, so both lists must keep the same
        // order. The help control gets no icon update.
        GamepadUtilities.UpdateButtons(icons, new List<string>() { "Submit", "Option1", "Option2", "Cancel" }, true, null);
    }
}
