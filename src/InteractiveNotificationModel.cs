/*
 * Holds the display data for a notification in the panel (icon, text keys, style, target district
 * and extra text) and an optional action to run when the player interacts with it. Interaction
 * runs that action and then asks NotificationManager to drop the view, unless the model was built
 * as non-removable. Remove drops the view in every case.
 */
using System;

public class InteractiveNotificationModel
{
    private readonly Action onInteractionCallback = null;
    private readonly bool isRemovable = true;

    /// <summary>
    /// Builds a model with no icon or text keys; the first timer constructor uses this form, so its
    /// models stay removable.
    /// </summary>
    public InteractiveNotificationModel(NotificationStyle style = NotificationStyle.Info, Action onInteractionCallback = null, bool isRemovable = true)
    {
        Style = style;
        this.onInteractionCallback = onInteractionCallback;
        this.isRemovable = isRemovable;
    }

    public InteractiveNotificationModel(string iconName, string textId, string interactionTextId, NotificationStyle style = NotificationStyle.Info, Action onInteractionCallback = null, bool isRemovable = true, string targetDistrictNameId = "", string additionalTextId = "")
    {
        IconName = iconName;
        TextId = textId;
        InteractionTextId = interactionTextId;
        Style = style;
        this.onInteractionCallback = onInteractionCallback;
        this.isRemovable = isRemovable;
        TargetDistrictNameId = targetDistrictNameId;
        AdditionalText = additionalTextId;
    }

    public string IconName { get; private set; }
    public string TextId { get; private set; }
    public string InteractionTextId { get; private set; }
    public NotificationStyle Style { get; private set; }
    public string TargetDistrictNameId { get; protected set; }
    public string AdditionalText { get; protected set; }


    /// <summary>
    /// The callback runs before removal, so it still sees its view in the panel.
    /// </summary>
    public virtual void Interaction()
    {
        if (onInteractionCallback != null) onInteractionCallback();

        if (isRemovable)
        {
            NotificationManager.RemoveInteractiveNotification(this);
        }
    }

    public void Remove()
    {
        NotificationManager.RemoveInteractiveNotification(this);
    }
}
