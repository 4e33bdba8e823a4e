/*
 * Lazy inclusive integer sequences: every byte value, or min through max.
 */
using System;
using System.Collections.Generic;

namespace PelneVan.Core
{
	public static class Indices
	{
		public static IEnumerable<byte> ByteIndices()
		{
			for (byte i = byte.MinValue; i < byte.MaxValue; ++i)
			{
				yield return i;
			}
			// Yielded outside the loop, since i <= byte.MaxValue would always hold and wrap to 0.
			yield return byte.MaxValue;
		}

		public static IEnumerable<int> Range(int min, int max)
		{
			if (max < min)
			{
				throw new ArgumentOutOfRangeException("max");
			}
			for (int i = min; i <= max; ++i)
			{
				yield return i;
			}
		}
	}
}
