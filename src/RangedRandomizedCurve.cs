/*
 * Adds symmetric random noise to a ranged curve: if the randomizer curve gives s at x, the result
 * lies between valueCurve(x) - s and valueCurve(x) + s.
 */
using System;
using UnityEngine;

[Serializable]
public class RangedRandomizedCurve
{
	public float GetValue(float x)
	{
		return this.valueCurve.GetValue(x) + UnityEngine.Random.Range(-this.randomizerCurve.GetValue(x), this.randomizerCurve.GetValue(x));
	}

	public int GetIntegerValue(float x)
	{
		// The cast truncates toward zero, so 2.7 becomes 2 and -2.7 becomes -2.
		return (int)(this.valueCurve.GetValue(x) + UnityEngine.Random.Range(-this.randomizerCurve.GetValue(x), this.randomizerCurve.GetValue(x)));
	}

	public RangedCurve valueCurve;

	public RangedCurve randomizerCurve;
}
