/*
 * A settings entry pairing a key with a float weight for weighted picks. Clone copies the base
 * fields, then the weight.
 */
using System;

[Serializable]
public class WeightedSettings : Settings
{
	public float weight;

	public WeightedSettings(string k, float w)
	{
		key = k;
		weight = w;
	}

	public override Settings Clone()
	{
		WeightedSettings obj = base.Clone() as WeightedSettings;
		obj.weight = weight;
		return obj;
	}
}
