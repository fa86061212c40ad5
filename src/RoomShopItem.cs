/*
 * Shows one room in the room shop as a button with the room's square sprite, greyed out when the
 * open RoomShopWindow says the room can't be bought. It also shows one icon for each check that
 * fails: money, electricity or floor.
 */
using UnityEngine.UI;
using UnityEngine;
using Torretix.UI;

public class RoomShopItem : ShopItem<RoomData>
{
    public GameObject moneyReason;
    public GameObject electricityReason;
    public GameObject floorReason;

    public override void Setup(object data, IUIContainer c)
    {
        base.Setup(data, c);
        button.image.sprite = SpriteBase.GetSprite(GetData().squareSpriteName);
        UpdateState();
    }

    public override void UpdateState()
    {
        // Each check is asked of the RoomShopWindow, so that window's building cell must already
        // be set when Setup runs.
        if (UIManager.Instance.GetWindow<RoomShopWindow>().IsAvailableForPurchase(GetData()))
        {
            button.image.material = button.image.defaultMaterial;
            button.image.color = Color.white;
        }
        else
        {
            button.image.material = Database<KeyMaterialPair>.GetInstance().GetItem("item_unavailable").mat;
            button.image.color = new Color(1f, 1f, 1f, 0.58f);
        }

        moneyReason.SetActive(!UIManager.Instance.GetWindow<RoomShopWindow>().IsEnoughMoneyForPurchase(GetData()));
        electricityReason.SetActive(!UIManager.Instance.GetWindow<RoomShopWindow>().IsEnoughElectricityForPurchase(GetData()));
        floorReason.SetActive(!UIManager.Instance.GetWindow<RoomShopWindow>().IsFloorRequirementMet(GetData()));
    }
}
