/*
 * Shows one upgrade for a room as a shop item with the upgrade's sprite, a check mark when it is
 * installed, and money and electricity icons for the requirements that the open RoomUpgradesWindow
 * says it fails.
 */
using UnityEngine.UI;
using UnityEngine;
using Torretix.UI;

public class RoomUpgradeShopItem : ShopItem<RoomUpgrade>
{
    [SerializeField]
    private Material unavailableItemMaterial;
    [SerializeField]
    private GameObject installedCheck;
    [SerializeField]
    private Color unavailableColor;

    [Header("Unavailable icons")]
    [SerializeField]
    private GameObject moneyReason;
    [SerializeField]
    private GameObject electricityReason;

    private bool isInstalled = false;

    public void SetInstalled(bool installed)
    {
        isInstalled = installed;
        UpdateState();
    }

    public override void Setup(object itemData, IUIContainer container)
    {
        base.Setup(itemData, container);

        Debug.Log("UPGRADE: " + GetData().key);

        // SetNativeSize sizes the image to the sprite's own pixel size.
        view.sprite = SpriteBase.GetSprite(GetData().viewName);
        view.SetNativeSize();

        UpdateState();
    }

    public override void UpdateState()
    {
        base.UpdateState();
        installedCheck.SetActive(isInstalled);
        // An installed upgrade is never drawn as unavailable, even if it would fail the
        // requirements now, while the reason icons below ignore the installed state.
        if (!isInstalled && !UIManager.Instance.GetWindow<RoomUpgradesWindow>().MeetsReq(GetData()))
        {
            view.material = unavailableItemMaterial;
            back.color = unavailableColor;
        }
        else
        {
            view.material = button.image.defaultMaterial;
            back.color = baseColor;
        }

        moneyReason.SetActive(!UIManager.Instance.GetWindow<RoomUpgradesWindow>().MeetsMoneyReq(GetData()));
        electricityReason.SetActive(!UIManager.Instance.GetWindow<RoomUpgradesWindow>().MeetsElectricityReq(GetData()));
    }
}
