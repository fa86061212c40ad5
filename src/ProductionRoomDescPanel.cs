/*
 * Fills a production room's detail panel from two sources. Room values such as production rate,
 * stamina multiplier, electricity use and product icon come from ProductionRoomData. Product
 * values such as effect time in days, price, chances, damages and healing come from the
 * ProductManager entry for the room's production type. Setup casts the data and fills everything
 * at once.
 */
using System;
using Torretix.UI;
using UnityEngine;
using UnityEngine.UI;

public class ProductionRoomDescPanel : MonoBehaviour, IUITypedContainerItem, IEnergyViewer
{
    [SerializeField] private Text prodLabel;
    [SerializeField] private Image prodTypeImage;
    [SerializeField] private Text staminaLabel;
    [SerializeField] private Text energyUsageLabel;
    [SerializeField] private Image energyUsageImage;
    [SerializeField] private Sprite[] productionSprites;
    [SerializeField] private Text affectTimeLabel;
    [SerializeField] private Text priceLabel;
    [SerializeField] private Text explodeChanceLabel;
    [SerializeField] private Text explodeDamageLabel;
    [SerializeField] private Text poisoningChanceLabel;
    [SerializeField] private Text poisoningDamageLabel;
    [SerializeField] private Text panicChanceLabel;
    [SerializeField] private Text healingValueLabel;

    private ProductionRoomData data;

    public Type GetDataType()
    {
        return typeof (ProductionRoomData);
    }

    public void Setup(object itemData, IUIContainer container)
    {
        data = itemData as ProductionRoomData;
        UpdateState();
    }
    
    public void UpdateState()
    {
        var productData = ProductManager.Instance.GetProductData(data.productionType);

        affectTimeLabel.text = productData.affectTime + "d";
        priceLabel.text = "$" + productData.productPrice;

        // Chances are stored as fractions. Each is multiplied by 100, passed to HelperClass.Round
        // with 1 and suffixed with %, so 0.25 shows as 25%.
        explodeChanceLabel.text = HelperClass.Round(100f * productData.explodeChance, 1) + "%";
        poisoningChanceLabel.text = HelperClass.Round(100f * productData.poisoningChance, 1) + "%";
        panicChanceLabel.text = HelperClass.Round(100f * productData.panicChance, 1) + "%";

        explodeDamageLabel.text = productData.explosionDamage.ToString();
        poisoningDamageLabel.text = productData.poisoningDamage.ToString();
        healingValueLabel.text = productData.healingValue.ToString();

        staminaLabel.text = "x" + data.staminaConsumption;

        prodLabel.text = data.productionRate.ToString();
        // The sprite index is the production type minus one, so enum value 1 maps to the first
        // sprite. Types must be at least 1, and the array needs a sprite for each type used.
        prodTypeImage.sprite = productionSprites[(int) data.productionType - 1];

        energyUsageLabel.text = "- " + data.electricityConsumption;
    }

    public GameObject GetGameObject()
    {
        return gameObject;
    }

    public Image GetEnergyLabel()
    {
        return energyUsageImage;
    }
}
