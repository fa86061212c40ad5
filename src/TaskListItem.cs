/*
 * Task entry in the notification list, built from a TaskNotificationModel. It shows the localized
 * task text, followed by the localized target district when one is set, and prepares a gamepad
 * action labelled with the localized interaction text.
 */
using Torretix.Input;
using Torretix.UI;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TaskListItem : BasicNotification
{
    [SerializeField]
    Image back;
    [SerializeField]
    Image checkMark;
    [SerializeField]
    Image checkBox;
    [SerializeField]
    Button helpButton;
    [SerializeField]
    Image progress;
    TaskNotificationModel taskNotificationModel;


    /// <summary>
    /// Fills every field itself without calling the base Setup, and starts with the check mark
    /// hidden.
    /// </summary>
    public override void Setup(object obj, IUIContainer c)
    {
        taskNotificationModel = obj as TaskNotificationModel;
        notificationModel = taskNotificationModel;
        checkMark.enabled = false;
        notificationDescription.text = notificationModel.TextId.Localize() + " " + (string.IsNullOrEmpty(notificationModel.TargetDistrictNameId) ? string.Empty : notificationModel.TargetDistrictNameId.Localize());
        actionSetup = new ActionSetup();
        actionSetup.name = InputCommands.actionActive;
        actionSetup.action = ShowTip;
        actionSetup.availability = ActionAvailability.AVAILABLE;
        actionSetup.description = notificationModel.InteractionTextId.Localize();
    }

    public override void UpdateState()
    {
        base.UpdateState();
        // Rebuilds the description exactly as Setup does, after the base update has run.
        notificationDescription.text = notificationModel.TextId.Localize() + " " + (string.IsNullOrEmpty(notificationModel.TargetDistrictNameId) ? string.Empty : notificationModel.TargetDistrictNameId.Localize());
    }

    void Update()
    {
        if (TimeManager.IsTimeFrozen()) return;
    }
    public void ShowTip()
    {
    }

    protected override IEnumerator DealayedCall()
    {
        // Waits for the end of the frame and then runs the model's interaction, which may remove
        // this item if the model is removable.
        yield return new WaitForEndOfFrame();
        if (notificationModel != null)
        {
            notificationModel.Interaction();
        }

        ShowTip();
    }
}
