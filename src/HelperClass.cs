/*
 * Extension helpers for random picks, list cloning, float rounding and editor Rect layout.
 * WeightedRandom does a weighted pick over WeightedSettings keys, and WeightedRandomSet repeats it
 * for a random count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class HelperClass
{
	public static T Random<T>(this List<T> list) where T : class
	{
		// Returns null for an empty list. The integer Range excludes its maximum, so the index is
		// always valid.
		if (list.Count == 0)
		{
			return null;
		}
		return list[UnityEngine.Random.Range(0, list.Count)];
	}

	public static T[] CloneArray<T>(this T[] arr)
	{
		T[] array = new T[arr.Length];
		arr.CopyTo(array, 0);
		return array;
	}

	public static List<T> CloneSettings<T>(this List<T> list) where T : Settings
	{
		if (list == null)
		{
			return null;
		}
		List<T> clones = new List<T>();
		foreach (T item in list)
		{
			// Each element is cloned through its own Clone, so the new list holds copies, not
			// shared items.
			clones.Add(item.Clone() as T);
		}
		return clones;
	}

	public static List<T> Clone<T>(this List<T> list)
	{
		if (list == null)
		{
			return null;
		}
		return new List<T>(list);
	}

	public static T Random<T>(this T[] list)
	{
		// Unlike the list version, this has no empty check.
		return list[UnityEngine.Random.Range(0, list.Length)];
	}

	public static string WeightedRandom(this List<WeightedSettings> list)
	{
		float totalWeight = 0f;
		foreach (WeightedSettings item in list)
		{
			totalWeight += item.weight;
		}
		// For weights 1 and 3, the total is 4. A draw of 2.5 leaves 1.5 after the first item and
		// -1.5 after the second, so the second key wins. An empty list returns null.
		float draw = UnityEngine.Random.Range(0f, totalWeight);
		foreach (WeightedSettings item in list)
		{
			draw -= item.weight;
			if (draw <= 0f)
			{
				return item.key;
			}
		}
		return null;
	}

	public static List<string> WeightedRandomSet(this List<WeightedSettings> list, int min, int max)
	{
		List<string> keys = new List<string>();
		// The integer Range excludes max, so the count runs from min to max - 1.
		int count = UnityEngine.Random.Range(min, max);
		for (int i = 0; i < count; i++)
		{
			keys.Add(list.WeightedRandom());
		}
		return keys;
	}

	public static bool IsInRange(this float v, float left, float right)
	{
		return v <= right && v >= left;
	}

	/// <summary>
	/// Truncates with a floor, not a true rounding. For example, 2.789 with 2 signs becomes 278.9,
	/// floors to 278, and gives 2.78. Negative values move toward negative infinity.
	/// </summary>
	public static float Round(this float v, int signs)
	{
		if (signs == 0)
		{
			return Mathf.FloorToInt(v);
		}
		int factor = Mathf.FloorToInt(Mathf.Pow(10f, signs));
		return Mathf.Floor(v * (float)factor) / (float)factor;
	}

	public static float FloorToSpecificInt(this float v, int baseV)
	{
		// Floors to a multiple of baseV: 17 with base 5 gives 15.
		return Mathf.FloorToInt(v / (float)baseV) * baseV;
	}

	public static Rect NextLine(this Rect r)
	{
		// Advances one 18-unit row. Indent and Unindent shift by 10 while keeping the right edge
		// fixed.
		r.y += 18f;
		return r;
	}

	public static Rect Indent(this Rect r)
	{
		r.x += 10f;
		r.width -= 10f;
		return r;
	}

	public static Rect Unindent(this Rect r)
	{
		r.x -= 10f;
		r.width += 10f;
		return r;
	}
}
