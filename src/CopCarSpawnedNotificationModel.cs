/*
 * A warning-style notification model tied to one truck view. Interaction runs the base interaction
 * and then makes the camera follow that truck's transform; the district id set here is appended to
 * the displayed text.
 */
using Torretix.UI;
using UnityEngine;
using UnityEngine.UI;


public class CopCarSpawnedNotificationModel : InteractiveNotificationModel
{
    private readonly TruckView truckView;

    public CopCarSpawnedNotificationModel(TruckView truckView, string textId, string interactionTextId, string iconName, string targetDistrictNameId) : 
        base(iconName, textId, interactionTextId, NotificationStyle.Warning)
    {
        this.truckView = truckView;
        this.TargetDistrictNameId = targetDistrictNameId;
    }

    public override void Interaction()
    {
        base.Interaction();
        CameraController.Instance.StartFollow(truckView.transform);
    }
}
