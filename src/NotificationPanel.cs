/*
 * Manages the on-screen list of model-driven notifications and gamepad navigation through it.
 * CreateView picks a prefab by the model's runtime type. AddView instantiates that prefab into the
 * container and records the model-to-view pair, so RemoveView can find the view later. While the
 * panel has focus, it enables the item buttons, selects an item through a wrapping index and
 * registers a back action; losing focus reverses this.
 */
using Torretix.Input;
using Torretix.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NotificationPanel : SingletonMonoBehaviour<NotificationPanel>, IFocusable
{
    [SerializeField]
    GameObject basicNotification;

    [SerializeField]
    GameObject distrTargetNotification;

    [SerializeField]
    GameObject taskNotification;

    [SerializeField]
    GameObject timerNotification;

    [SerializeField]
    GameObject buttonNotification;
    [SerializeField]
    GameObject taskPanel;

    [SerializeField]
    BaseContainer container;
    /// <summary>
    /// Keyed by the model object passed to CreateView, and RemoveView looks views up with that same
    /// object.
    /// </summary>
    Dictionary<object, IUIContainerItem> notifications = new Dictionary<object, IUIContainerItem>();

    BasicNotification currSelectedNotification;

    int currSelectedIndex = -1;

    ActionSetup backToDistrict;

    ISelectable prevSelection;

    protected override void Awake()
    {
        base.Awake();
        backToDistrict = new ActionSetup();
        backToDistrict.name = InputCommands.back;
        backToDistrict.action = Cancel;
        backToDistrict.availability = ActionAvailability.AVAILABLE;
    }

    /// <summary>
    /// Pops focus until a BuildingView has it, and stops once nothing is focused, so the loop ends
    /// even without a building view.
    /// </summary>
    private void Cancel()
    {
        if (FocusManager.DoesInstanceExist())
        {
            while (!(FocusManager.Instance.CurrentlyFocused is BuildingView))
            {
                if (FocusManager.Instance.CurrentlyFocused == null) break;
                FocusManager.Instance.RestorePreviousFocus();
            }
        }
    }

    public void SetButtonsInteractibility(bool state)
    {
        foreach (IUIContainerItem b in container.items)
        {
            var a = b.GetGameObject().GetComponent<BasicNotification>();
            a.SetupNatigation(state);
        }
    }

    public void OnFocusBecome()
    {
        SingletonMonoBehaviour<GamepadControls>.Instance.RemoveAllActions();
        StartCoroutine(EnableExitProcess());
        SetButtonsInteractibility(true);

        if (InputManager.IsGamepadPresent)
        {
            prevSelection = SelectionManager.GetCurrentSelection();
            if (prevSelection != null) SelectionManager.ResetCurrentSelection();
        }

        // The first focus uses step 1 to move the index from -1 to 0, and later focus uses step 0
        // to reselect the remembered item.
        NavigateToNotification(currSelectedIndex == -1 ? 1 : 0);
    }

    private IEnumerator EnableExitProcess()
    {
        // Registers the back action at the end of the frame, after the RemoveAllActions call
        // above, and localizes its label at that point.
        yield return new WaitForEndOfFrame();
        backToDistrict.description = "ui_back_to_location".Localize();
        SingletonMonoBehaviour<GamepadControls>.Instance.AddAction(backToDistrict);
    }


    public void OnFocusLost()
    {
        SetButtonsInteractibility(false);
        if (currSelectedNotification != null) currSelectedNotification.OnDeselect();
        SingletonMonoBehaviour<GamepadControls>.Instance.RemoveAllActions();
    }

    public void Update()
    {
        if (Torretix.UI.UIManager.Instance.IsAnyWindowOpen()) return;
        if (InputManager.Instance.player.GetButtonDown("D-down"))
        {
            // A press while the panel already has focus moves the selection down one item;
            // otherwise it only takes focus.
            if (ReferenceEquals(FocusManager.Instance.CurrentlyFocused, this))
            {
                NavigateToNotification(1);
                return;
            }
            FocusManager.Instance.SetFocus(this);
        }
    }

    public void NavigateToNotification(int step)
    {
        if (container.items.Count <= 0) return;
        // Adding the count keeps the sum non-negative for steps down to minus the count. For
        // example, with 3 items, index 2 and step 1 give (3+2+1)%3 = 0 and wrap to the top, while
        // index 0 and step -1 give 2.
        currSelectedIndex = (container.items.Count + currSelectedIndex + step) % container.items.Count;
        currSelectedNotification = container.items[currSelectedIndex].GetGameObject().GetComponent<BasicNotification>();
        InputManager.Select(currSelectedNotification.gameObject);
    }

    public void UpdateCurrSelectedElementIndex(IUIContainerItem b)
    {
        // If the item is not in the container, the index is left unchanged.
        for (int i = 0; i < container.items.Count; ++i)
        {
            if (container.items[i] == b)
            {
                currSelectedIndex = i;
                return;
            }
        }
    }

    public void UpdateTaskPanel()
    {
        foreach (IUIContainerItem b in container.items)
        {
            if (b is TaskListItem)
            {
                b.UpdateState();
            }
        }
    }

    public void CreateView(object notification)
    {
        AudioController.Play("Notification");
        // Subclasses are tested before their bases. TaskNotificationModel and
        // SelfDestroyingNotificationModel derive from TimerInteractiveNotificationModel, which
        // derives from InteractiveNotificationModel, so moving a base check earlier would give
        // them the wrong prefab. A model that matches no check gets no view, but the sound still
        // plays.
        if (notification is TaskNotificationModel)
        {
            AddView(taskNotification, notification);
        }
        else if (notification is SelfDestroyingNotificationModel)
        {
            AddView(basicNotification, notification);
        }
        else if (notification is TimerInteractiveNotificationModel)
        {
            AddView(timerNotification, notification);
        }
        else if (notification is ButtonInteractiveNotificationModel)
        {
            AddView(buttonNotification, notification);
        }
        else if (notification is CopCarSpawnedNotificationModel)
        {
            AddView(distrTargetNotification, notification);
        }
        else if (notification is InteractiveNotificationModel)
        {
            AddView(basicNotification, notification);
        }
    }


    public void AddView(GameObject prefab, object o)
    {
        GameObject obj = GameObject.Instantiate(prefab);
        IUIContainerItem notif = obj.GetComponentOrInterface<IUIContainerItem>();
        // Setup runs before the item joins the container. The dictionary Add throws if the same
        // model object is added twice.
        notif.Setup(o, container);
        container.AddItem(notif);
        notifications.Add(o, notif);
    }

    public void RemoveNotification(IUIContainerItem notification)
    {
        container.RemoveItem(notification);
    }

    public void RemoveView(object c)
    {
        // Unknown or already removed models are ignored, so a timeout and an interaction can both
        // remove the same model without harm.
        if (notifications.ContainsKey(c))
        {
            RemoveNotification(notifications[c]);
            notifications.Remove(c);
        }
    }

    public void Hide()
    {
        container.Clear();
    }
}
