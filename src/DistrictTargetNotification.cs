/*
 * A notification view that replaces the text from the base Setup with just the main text and the
 * district name.
 */
using Torretix.UI;
using UnityEngine;


public class DistrictTargetNotification : BasicNotification
{
    public override void Setup(object obj, IUIContainer container)
    {
        base.Setup(obj, container);
        notificationDescription.text = notificationModel.TextId.Localize() + " " + notificationModel.TargetDistrictNameId.Localize();
    }
}
