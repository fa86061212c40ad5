/*
 * Timer notification view that also shows task progress as "done / target", refreshed from the
 * tracker's eventTracked event. It subscribes in Setup and unsubscribes in OnDestroy, so the
 * tracker stops calling into the view once it is destroyed.
 */
using Torretix.UI;
using UnityEngine;
using UnityEngine.UI;


public class TaskNotification : TimerNotification
{
    [SerializeField]
    Text taskProgress;
    TaskNotificationModel model;

    public override void Setup(object notificationData, IUIContainer container)
    {
        base.Setup(notificationData, container);
        model = notificationData as TaskNotificationModel;
        model.eventObjectTrack.eventTracked += UpdateTaskProgress;
        if (model.eventObjectTrack.showTaskProgress)
        {
            // Hidden unless the target is above 1. For example, a target of 5 shows "0 / 5" until
            // an event reports progress.
            taskProgress.gameObject.SetActive(model.eventObjectTrack.trackedEventVal > 1);
            taskProgress.text = string.Format("0 / {0}", model.eventObjectTrack.trackedEventVal);
        }
        else
        {
            taskProgress.gameObject.SetActive(false);
        }
    }

    void OnDestroy()
    {
        model.eventObjectTrack.eventTracked -= UpdateTaskProgress;
    }


    void UpdateTaskProgress(TrackedEvent te)
    {
        taskProgress.text = string.Format("{0} / {1}", te.val, model.eventObjectTrack.trackedEventVal);
    }
}
