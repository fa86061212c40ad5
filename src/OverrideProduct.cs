/*
 * While this component exists, it swaps seven effect values of the first ProductData of prodType
 * for its own inspector values. Start saves the current values and writes the new ones. OnDestroy
 * writes the saved values back.
 */
using UnityEngine;

public class OverrideProduct : MonoBehaviour
{
	public StoragableType prodType;

	public float affectTime;
	public float explodeChance;
	public float explosionDamage;
	public float panicChance;
	public float poisoningChance;
	public float poisoningDamage;
	public float healingValue;

	/// <summary>
	/// These hold the product's values as they were in Start, before they were overwritten.
	/// </summary>
	private float oldAffectTime;
	private float oldExplodeChance;
	private float oldExplosionDamage;
	private float oldPanicChance;
	private float oldPoisoningChance;
	private float oldPoisoningDamage;
	private float oldHealingValue;

	private ProductData product;

	void Start()
	{
		// Only the entry at index 0 of the products list for prodType is changed.
		product = ProductManager.Instance.GetPersistantData().products[prodType][0];

		oldAffectTime = product.affectTime;
		oldExplodeChance = product.explodeChance;
		oldExplosionDamage = product.explosionDamage;
		oldPanicChance = product.panicChance;
		oldPoisoningChance = product.poisoningChance;
		oldPoisoningDamage = product.poisoningDamage;
		oldHealingValue = product.healingValue;

		product.affectTime = affectTime;
		product.explodeChance = explodeChance;
		product.explosionDamage = explosionDamage;
		product.panicChance = panicChance;
		product.poisoningChance = poisoningChance;
		product.poisoningDamage = poisoningDamage;
		product.healingValue = healingValue;
	}

	/// <summary>
	/// This restores from values saved in Start, so Start must have run first. If two overrides
	/// target the same product, they must be destroyed in reverse order of their Start calls, or
	/// one override's values are left in place.
	/// </summary>
	void OnDestroy()
	{
		product.affectTime = oldAffectTime;
		product.explodeChance = oldExplodeChance;
		product.explosionDamage = oldExplosionDamage;
		product.panicChance = oldPanicChance;
		product.poisoningChance = oldPoisoningChance;
		product.poisoningDamage = oldPoisoningDamage;
		product.healingValue = oldHealingValue;
	}
}
