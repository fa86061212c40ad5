/// <summary>
/// Timed notification without a timeout callback; its timer base removes it once its life time
/// reaches the duration. The short form defaults the duration to 0.5 and stays removable on
/// interaction. The full form takes the base's non-removable default and sets the district and
/// extra text afterwards through their protected setters.
/// </summary>
public class SelfDestroyingNotificationModel : TimerInteractiveNotificationModel
{
    public SelfDestroyingNotificationModel(float durationTime = 0.5f, bool inRealTime = false, NotificationStyle style = NotificationStyle.Info, System.Action onInteractionCallback = null) : base(durationTime, inRealTime, style, onInteractionCallback)
    {
    }

    public SelfDestroyingNotificationModel(string iconName, string textId, string interactionTextId, float durationTime, bool inRealTime, NotificationStyle style = NotificationStyle.Info, System.Action onInteractionCallback = null, string targetDistrictNameId = "", string additionalTextId = "")
        : base(iconName, textId, interactionTextId, durationTime, inRealTime, style, onInteractionCallback, null)
    {
        TargetDistrictNameId = targetDistrictNameId;
        AdditionalText = additionalTextId;
    }
}
