/*
 * One truck row in the shop window. It shows the truck's sprite, stats and price, marks which
 * purchase condition fails, and dims itself when the window's CanBuy is false. Purchases go
 * through the owning TruckShopWindow on a double click or a submit.
 */
using Torretix.UI;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TruckShopWindowItem : BaseManagementItem<DeliveryTruck>
{
    [SerializeField] private Image truckImage;
    [SerializeField] private Text salary;
    [SerializeField] private Text speed;
    [SerializeField] private Text capacity;
    [SerializeField] private Text price;

    [Header("Unavailable icons")]
    [SerializeField] private GameObject moneyReason;
    [SerializeField] private GameObject slotsReason;
    [SerializeField] private CanvasGroup canvasGroup;

    public override void Setup(DeliveryTruck data)
    {
        base.Setup(data);
        myWindow = UIManager.Instance.GetWindow<TruckShopWindow>();
        // Keyed like the window's sorting columns; each entry is the image on the parent of that
        // column's text.
        highlightImages = new Dictionary<string, Image>()
        {
            { "salary", salary.transform.parent.GetComponent<Image>()},
            { "speed", speed.transform.parent.GetComponent<Image>()},
            { "capacity", capacity.transform.parent.GetComponent<Image>()},
            { "price", price.transform.parent.GetComponent<Image>()}
        };
        UpdateState();
    }

    public override void UpdateState()
    {
        base.UpdateState();

        // The sprite name is the first skin key followed by _move_0.
        truckImage.sprite = SpriteBase.GetSprite(data.truckSkins[0] + "_move_0");
        truckImage.SetNativeSize();
        speed.text = data.speed.ToString();
        capacity.text = data.storageViewConfig.storageModelSettings.GetCapacity().ToString();
        salary.text = "$" + data.salary + "ui_per_d".Localize();
        price.text = "$" + data.price;

        // The two icons use the same tests as CanBuy, so each shows which condition fails, and
        // both can show at once.
        moneyReason.SetActive(!Wallet.Instance.CanProcessTransaction(-data.price));
        slotsReason.SetActive(TruckManager.Instance.GetAvailableTruckSlots() <= TruckManager.Instance.GetActiveTrucks().Count);

        truckImage.material = (myWindow as TruckShopWindow).CanBuy(data) ? truckImage.defaultMaterial : Database<KeyMaterialPair>.GetInstance().GetItem("item_unavailable").mat;        
        // Only the alpha channel of the keyed color is used, as the whole row's opacity.
        canvasGroup.alpha = (float)Database<KeyColorPair>.GetInstance().GetItem((myWindow as TruckShopWindow).CanBuy(data) ? "gamepad_normal" : "gamepad_unavailable").color.a;    
    }

    public void Buy()
    {
        (myWindow as TruckShopWindow).Buy(data);
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        base.OnPointerClick(eventData);
        // Only the second click of a pair buys, while base handling still runs on every click.
        if (eventData.clickCount == 2)
        {
            Buy();
        }
    }

    public override void OnSubmit(BaseEventData eventData)
    {
        base.OnSubmit(eventData);
        Buy();
    }
}
