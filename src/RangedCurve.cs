using System;
using UnityEngine;

[Serializable]
public class RangedCurve
{
	public float GetValue(float x)
	{
		// Samples the curve at (x - minX) / (maxX - minX). For example, x 5, minX 0 and maxX 10
		// sample it at 0.5.
		return Mathf.Lerp(this.minY, this.maxY, this.curve.Evaluate((x - this.minX) / (this.maxX - this.minX)));
	}

	public float minX;

	public float maxX;

	public float minY;

	public float maxY;

	public AnimationCurve curve;
}
