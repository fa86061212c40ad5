/*
 * List view for a timed notification that refreshes the remaining time and a fill bar each frame
 * while time is not frozen. Both are hidden for models whose duration is 0.01 or less, and Update
 * then returns before reading the model.
 */
using Torretix.UI;
using UnityEngine;
using UnityEngine.UI;

public class TimerNotification : BasicNotification
{
    [SerializeField]
    Text secondsLeft;
    [SerializeField]
    Image progress;
    TimerInteractiveNotificationModel timerNotificationModel;

    public override void Setup(object notificationData, IUIContainer container)
    {
        base.Setup(notificationData, container);
        timerNotificationModel = (notificationData as TimerInteractiveNotificationModel);
        secondsLeft.gameObject.SetActive(timerNotificationModel.DurationTime > 0.01f);
        progress.enabled = timerNotificationModel.DurationTime > 0.01f;
    }

    void Update()
    {
        if (TimeManager.IsTimeFrozen() || !secondsLeft.gameObject.activeSelf) return;
        if (timerNotificationModel.inRealTime)
        {
            // Durations count game days. Real-time ones are shown in whole seconds, so 0.5 days
            // left with a 60-second day reads 30.
            secondsLeft.text = (timerNotificationModel.GetSecondsLeft()*TimeManager.gameDayLengthInSeconds).ToString("0.") + "ui_s".Localize();
        }
        else
        {

            if (timerNotificationModel.GetSecondsLeft() > 1)
            {
                secondsLeft.text = timerNotificationModel.GetSecondsLeft().ToString("0.") + "ui_days".Localize();
            }
            else
            {
                // Under one day left, hours are shown instead, so 0.25 days reads 6.
                secondsLeft.text = (timerNotificationModel.GetSecondsLeft()*24).ToString("0.") + "ui_hours".Localize();
            }
        }

        progress.fillAmount = timerNotificationModel.GetNormalizedLifeTime();
    }
}
