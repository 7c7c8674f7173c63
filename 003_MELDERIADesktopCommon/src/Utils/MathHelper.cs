/*
 * Returns the largest or smallest of one required int and any further ints, folding them pairwise
 * with Math.Max or Math.Min.
 */
using System;

namespace MELDERIA.Desktop.Common.Utils
{
	public static class MathHelper
	{
		public static int Max(int value1, params int[] values)
		{
			int result = value1;
			foreach (int i in values)
			{
				result = Math.Max(result, i);
			}
			return result;
		}

		public static int Min(int value1, params int[] values)
		{
			int result = value1;
			foreach (int itt in values)
			{
				result = Math.Min(result, itt);
			}
			return result;
		}
	}
}
