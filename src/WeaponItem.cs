/*
 * Serializable CharacterItem data for a weapon: type, animator and effect names, range, cooldown,
 * damage, critical modifier and chance, weighted attack effects.
 */
using System.Collections.Generic;
using System;

[Serializable]
public class WeaponItem : CharacterItem
{
	public WeaponType weaponType;

	public string animatorName;

	public string shootFxName;
	public string shootedFxName;

	public float distance;

	public float hitCooldown;

	public float damage;

	public float criticalDamageModifier;
	public float criticalDamageChance;

	public List<WeightedSettings> attackEffects;
}
