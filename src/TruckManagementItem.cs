/*
 * A list entry for one delivery truck in the TruckManagementWindow. Setup binds the window and the
 * label highlight images, then UpdateState writes salary, capacity and speed and loads the truck's
 * sprite. A double click or submit selects the truck, Option2 fires it, and selecting the entry
 * highlights the truck's view on the navigation bar.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TruckManagementItem : BaseManagementItem<DeliveryTruck>, IOption2Handler {
    [Header("Truck properties")]
    [SerializeField]
    private Image truckView;
    [SerializeField]
    private Text salaryLabel, capacityLabel, speedLabel;

    public override void Setup(DeliveryTruck itemData) {
        base.Setup(itemData);

        myWindow = Torretix.UI.UIManager.Instance.GetWindow<TruckManagementWindow>();
        // These keys match the window's sorting keys "salary", "capacity" and "speed", and each
        // image is the parent background of its label.
        highlightImages = new Dictionary<string, Image>() {
            {"salary", salaryLabel.transform.parent.GetComponent<Image>() },
            {"capacity", capacityLabel.transform.parent.GetComponent<Image>()},
            {"speed", speedLabel.transform.parent.GetComponent<Image>() },
        };

        UpdateState();
    }

    public override void UpdateState() {
        base.UpdateState();

        salaryLabel.text = data.salary.ToString();
        capacityLabel.text = data.storageViewConfig.storageModelSettings.GetCapacity().ToString();
        speedLabel.text = data.speed.ToString();

        // The truck's view uses the sprite named after the truck with "_move_0" appended;
        // SetNativeSize then resizes the image to that sprite's pixel size.
        truckView.sprite = SpriteBase.GetSprite(data.spriteName + "_move_0");
        truckView.SetNativeSize();
    }

    public override void OnPointerClick(PointerEventData eventData) {
        base.OnPointerClick(eventData);

        if(eventData.clickCount == 2) {
            ((myWindow as TruckManagementWindow)).Select();
        }
    }

    public override void OnSubmit(UnityEngine.EventSystems.BaseEventData eventData) {
        base.OnSubmit(eventData);

        (myWindow as TruckManagementWindow).Select();
    }

    public void OnOption2(BaseEventData eventData)
    {
        (myWindow as TruckManagementWindow).Fire();
    }

    public override void OnSelect(BaseEventData eventData) {
        base.OnSelect(eventData);

        if(SingletonMonoBehaviour<NavigationBar>.DoesInstanceExist()) {
            NavigationBar.Instance.ResetHighlights();
            // The truck data itself is the key into the view dictionary that gives the TruckView
            // to highlight.
            NavigationBar.Instance.HighlightTruck(TruckManager.Instance.GetDeliveryTruckViews()[data]);
        }
    }
}
