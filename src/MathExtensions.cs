/// <summary>
/// Small number helpers.
/// </summary>
public static class MathExtensions
{
	/// <summary>
	/// Maps value from the range [from1, to1] linearly onto [from2, to2] (not clamped).
	/// </summary>
	public static float Remap(float value, float from1, float to1, float from2, float to2)
	{
		return (value - from1) / (to1 - from1) * (to2 - from2) + from2;
	}

	/// <summary>
	/// Splits amount into whole parts proportional to ratios that add up exactly to amount (the
	/// largest-remainder method; a negative amount gives negative parts). For example 10 over
	/// ratios 1, 1, 1 gives 4, 3, 3. When amount is no larger than the sum of the ratios, no part
	/// exceeds its ratio. All ratios zero gives all zero.
	/// </summary>
	public static int[] Allocate(int amount, int[] ratios)
	{
		int[] result = new int[ratios.Length];
		long total = 0;
		foreach (int r in ratios)
		{
			total += r;
		}
		if (total <= 0)
		{
			return result;
		}
		int sign = amount < 0 ? -1 : 1;
		long whole = (long)amount * sign;
		long[] remainders = new long[ratios.Length];
		long given = 0;
		for (int i = 0; i < ratios.Length; i++)
		{
			long share = whole * ratios[i];
			result[i] = (int)(share / total);
			remainders[i] = share % total;
			given += result[i];
		}
		// The parts left over go one each to the largest remainders, the first index on ties.
		for (long left = whole - given; left > 0; left--)
		{
			int best = 0;
			for (int i = 1; i < ratios.Length; i++)
			{
				if (remainders[i] > remainders[best])
				{
					best = i;
				}
			}
			result[best]++;
			remainders[best] = -1;
		}
		for (int i = 0; i < result.Length; i++)
		{
			result[i] *= sign;
		}
		return result;
	}
}
