/*
 * Shows one character item in the shop: its sprite, how many are owned, and tints that show
 * whether it can be bought or used and whether the shop window's target character has it equipped.
 * Setup loads the sprite and then calls UpdateState, which can be called again later to refresh
 * the tints and count.
 */
using Torretix.UI;
using UnityEngine;
using UnityEngine.UI;

public class CharacterItemShopItem : ShopItem<CharacterItem>
{
    [SerializeField]
    private Text text;
    [SerializeField]
    private Image backgroundImage;

    [SerializeField]
    private Color equipedColor;
    [SerializeField]
    private Color consumableColor;
    [SerializeField]
    private Color nonconsumableColor;
    [SerializeField]
    private Color weaponColor;
    [SerializeField]
    private Color unavailableColor;

    [SerializeField]
    private Material unavailableItemMaterial;

    /// <summary>
    /// Stored on the first UpdateState call, before any equipped tint is written, so the background
    /// can be set back to it later.
    /// </summary>
    private Color? defaultBackgroundColor;

    public override void Setup(object data, IUIContainer c)
    {
        base.Setup(data, c);
        view.sprite = SpriteBase.GetSprite(GetData().viewName);
        view.SetNativeSize();

        UpdateState();
    }

    public override void UpdateState()
    {
        text.text = CharacterItemManager.Instance.items[GetData().key].ToString();

        // The item stays usable when the wallet could pay its price or at least one is already
        // owned. For example, a count of 2 keeps it bright even when the player has no money.
        if (Wallet.Instance.CanProcessTransaction(-GetData().price) || CharacterItemManager.Instance.items[GetData().key] > 0)
        {
            view.material = view.defaultMaterial;
            view.color = Color.white;
            back.color = baseColor;
        }
        else
        {
            view.material = unavailableItemMaterial;
            view.color = new Color(1f, 1f, 1f, 0.58f);
            back.color = unavailableColor;
        }

        var window = SingletonMonoBehaviour<UIManager>.Instance.GetWindow<CharacterItemShopWindow>();
        var character = window.GetTargetCharacter();
        if (defaultBackgroundColor == null)
            defaultBackgroundColor = backgroundImage.color;
        // The equipped tint is applied here and the original colour is restored otherwise.
        if (character != null && character.currentItems.Contains(GetData().key))
        {
            backgroundImage.color = equipedColor;
        }
        else
        {
            backgroundImage.color = defaultBackgroundColor.Value;
        }

    }
}
