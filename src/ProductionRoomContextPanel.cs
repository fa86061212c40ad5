/*
 * Room panel for production rooms. Show reads ProductionRoomData for consumption, rate and product
 * icon. It then looks up the ProductData for the produced type to show effect time, price,
 * explosion, poisoning, panic and healing figures.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ProductionRoomContextPanel : BaseRoomContextPanel {

	[SerializeField]
	Text productionLabel;
	
	[SerializeField]
	Text energyConsumptionLabel;

	[SerializeField]
	Text staminaUsageLabel;

	[SerializeField]
	Image productionSprite;

	[SerializeField]
	Sprite[] productionSprites;

	[SerializeField]
	Text affectTimeLabel;

	[SerializeField]
	Text priceLabel;

	[SerializeField]
	Text explodeChanceLabel;

	[SerializeField]
	Text explodeDamageLabel;

	[SerializeField]
	Text poisoningChanceLabel;

	[SerializeField]
	Text poisoningDamageLabel;

	[SerializeField]
	Text healingValueLabel;

	[SerializeField]
	Text panicChanceLabel;

	public override Type GetAssociatedType(){
		return typeof(ProductionRoomData);
	}
	
	public override void Show(IContextual contextual){
		ProductionRoomData data = (contextual as Room).GetRoomData() as ProductionRoomData;
		
		energyConsumptionLabel.text = "- " + data.electricityConsumption;
		staminaUsageLabel.text = "x" + data.staminaConsumption;
        productionLabel.text = data.productionRate.ToString();
		// Sprites are indexed by production type minus one, so type 1 uses element 0 and type 2
		// uses element 1.
		productionSprite.sprite = productionSprites[(int)data.productionType-1];
		
		ProductData productData = ProductManager.Instance.GetProductData(data.productionType);
        affectTimeLabel.text = productData.affectTime + "d";
		priceLabel.text = "$" + productData.productPrice;
		// Chances are stored as fractions and scaled by 100, then passed to HelperClass.Round with
		// 1 and suffixed with "%"; 0.125 becomes 12.5 before rounding.
		explodeChanceLabel.text = HelperClass.Round(productData.explodeChance*100, 1) + "%";
		explodeDamageLabel.text = productData.explosionDamage.ToString();
		poisoningChanceLabel.text = HelperClass.Round(productData.poisoningChance*100, 1) + "%";
		poisoningDamageLabel.text = productData.poisoningDamage.ToString();
		panicChanceLabel.text = HelperClass.Round(productData.panicChance*100, 1) + "%";
        healingValueLabel.text = productData.healingValue.ToString();
		
		base.Show(contextual);
	}
}
