/*
 * A notification view with an extra button, whose press goes to the model's ButtonInteraction.
 * After the base setup, Setup stores the same object cast to the button model type.
 */
using UnityEngine;
using UnityEngine.UI;
using Torretix.UI;


public class ButtonNotification : BasicNotification
{
    [SerializeField]
    private Image notificationButtonImage;
    [SerializeField]
    private Image notificationButtonBack;

    private ButtonInteractiveNotificationModel notifictionData;

    public override void Setup(object obj, IUIContainer container)
    {
        base.Setup(obj, container);
        
        // OnButtonInteraction needs obj to be a ButtonInteractiveNotificationModel, because this
        // cast is null for anything else.
        notifictionData = obj as ButtonInteractiveNotificationModel;
    }

    public void OnButtonInteraction()
    {
        notifictionData.ButtonInteraction();
    }
}
