/*
 * Interactive notification with a countdown driven by TimeManager's updateEvent. Each Tik adds
 * TimeManager.deltaTime to the life time, and once the duration is reached, Timeout unsubscribes,
 * runs the timeout callback and removes the view. Close ends the countdown early without running
 * the callback. inRealTime is not read here; views use it to pick display units.
 */
using System;

public class TimerInteractiveNotificationModel : InteractiveNotificationModel
{
    private readonly Action onTimeoutCallback = null;

    public bool inRealTime;

    public TimerInteractiveNotificationModel(float durationTime, bool inRealTime = false, NotificationStyle style = NotificationStyle.Info, Action onInteractionCallback = null, Action onTimeoutCallback = null)
        : base(style, onInteractionCallback)
    {
        DurationTime = durationTime;
        this.onTimeoutCallback = onTimeoutCallback;
        this.inRealTime = inRealTime;
        CurrentLifeTime = 0;

        TimeManager.Instance.updateEvent += Tik;
    }

    public TimerInteractiveNotificationModel(string iconName, string textId, string interactionTextId, float durationTime, bool inRealTime,
        NotificationStyle style = NotificationStyle.Info, Action onInteractionCallback = null, Action onTimeoutCallback = null, bool removable = false, string targetBuildingNameId = "", string additionalTextId = "")
        : base(iconName, textId, interactionTextId, style, onInteractionCallback, removable, targetBuildingNameId, additionalTextId)
    {
        // A duration at or below 0.01 leaves the timer unsubscribed and DurationTime at 0, so the
        // notification never expires.
        if (durationTime > 0.01f)
        {
            this.onTimeoutCallback = onTimeoutCallback;
            DurationTime = durationTime;
            this.inRealTime = inRealTime;
            CurrentLifeTime = 0;
            TimeManager.Instance.updateEvent += Tik;
        }
    }


    public float DurationTime { get; private set; }
    public float CurrentLifeTime { get; private set; }


    public void Close()
    {
        TimeManager.Instance.updateEvent -= Tik;
        NotificationManager.RemoveInteractiveNotification(this);
    }

    public float GetSecondsLeft()
    {
        return (DurationTime - CurrentLifeTime);
    }

    public float GetNormalizedLifeTime()
    {
        // The remaining fraction, falling from 1 at creation to 0 at expiry.
        return (DurationTime - CurrentLifeTime) / DurationTime;
    }

    protected virtual void Timeout()
    {
        // Unsubscribing first keeps Tik from firing again while the callback or the removal runs.
        TimeManager.Instance.updateEvent -= Tik;
        if (onTimeoutCallback != null) onTimeoutCallback.Invoke();
        NotificationManager.RemoveInteractiveNotification(this);
    }

    private void Tik()
    {
        CurrentLifeTime += TimeManager.deltaTime;
        // For example, with a duration of 2 and a deltaTime of 0.5 per tick, the fourth tick
        // reaches 2 and times out.
        if (CurrentLifeTime >= DurationTime) Timeout();
    }
}
