/*
 * A notification model that carries a second callback for a button press, separate from the base
 * interaction callback. ButtonInteraction runs that callback if one is set and then removes the
 * notification through NotificationManager.
 */
using UnityEngine;
using UnityEngine.UI;


public class ButtonInteractiveNotificationModel : InteractiveNotificationModel
{
    protected System.Action onButtonInteractionCallback;

    public ButtonInteractiveNotificationModel(string iconName, string textId, string interactionTextId, NotificationStyle style = NotificationStyle.Info, System.Action onInteractionCallback = null, System.Action onButtonInteractionCallback = null)
        : base(iconName, textId, interactionTextId, style, onInteractionCallback, true)
    {
        this.onButtonInteractionCallback = onButtonInteractionCallback;
    }

    public virtual void ButtonInteraction()
    {
        // The notification is removed even when no button callback was given.
        if (onButtonInteractionCallback != null)
        {
            onButtonInteractionCallback();
        }

        NotificationManager.RemoveInteractiveNotification(this);
    }
}
