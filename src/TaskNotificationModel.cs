/*
 * Timed notification tied to a task tracker. The tracker's task name becomes the text key and the
 * building name id fills the target district slot, and the model is removable on interaction by
 * default. The tracker must be non-null, because its task name is read in the base call.
 */
using Torretix.UI;
using System;

public class TaskNotificationModel : TimerInteractiveNotificationModel
{
    public TaskNotificationModel(string iconName, string interactionTextId, EventObjectTrack eventObjectTrack,
        float timer, bool inRealTime,  NotificationStyle style = NotificationStyle.Info, Action onInteractionCallback = null, Action onTimeoutCallback = null, bool removable = true, string targetBuildingNameId = "")
        : base(iconName, eventObjectTrack.taskName, interactionTextId, timer, inRealTime, style, onInteractionCallback, onTimeoutCallback, removable, targetBuildingNameId)
    {
        this.eventObjectTrack = eventObjectTrack;
    }

    public EventObjectTrack eventObjectTrack { get; private set; }
}
