/*
 * Numeric helpers: clamping into [min, max], wrapping into [min, max), rounding up to a multiple,
 * and Euclid's GCD with LCM built on it. Range checks throw ArgumentOutOfRangeException naming max
 * when the bounds are reversed.
 */
using System;

namespace PelneVan.Core
{
	public static class MathHelper
	{
		public static int Clamp(int value, int min, int max)
		{
			if (max < min)
			{
				throw new ArgumentOutOfRangeException("max");
			}
			// Clamp(15, 0, 10) gives 10 and Clamp(-3, 0, 10) gives 0; min equal to max is allowed.
			return Math.Max(min, Math.Min(value, max));
		}

		public static float Clamp(float value, float min, float max)
		{
			if (max < min)
			{
				throw new ArgumentOutOfRangeException("max");
			}
			return Math.Max(min, Math.Min(value, max));
		}

		public static double Clamp(double value, double min, double max)
		{
			if (max < min)
			{
				throw new ArgumentOutOfRangeException("max");
			}
			return Math.Max(min, Math.Min(value, max));
		}

		public static int WrapAround(int value, int max)
		{
			return WrapAround(value, 0, max);
		}

		public static int WrapAround(int value, int min, int max)
		{
			if (max <= min)
			{
				throw new ArgumentOutOfRangeException("max");
			}
			if (value < min)
			{
				// Counts back from max: WrapAround(-3, 0, 10) has remainder 3 and returns 7, while
				// -10 has remainder 0 and returns min, so max is never returned.
				int result = (min - value) % (max - min);
				if (result <= 0)
				{
					return min;
				}
				return max - result;
			}
			if (value >= max)
			{
				// WrapAround(23, 0, 10) gives 3, and WrapAround(10, 0, 10) gives 0.
				return (value - min) % (max - min) + min;
			}
			return value;
		}

		public static float WrapAround(float value, float max)
		{
			return WrapAround(value, 0f, max);
		}

		public static float WrapAround(float value, float min, float max)
		{
			if (max <= min)
			{
				throw new ArgumentOutOfRangeException("max");
			}
			if (value < min)
			{
				float result = (min - value) % (max - min);
				// Written as !(result > 0f) so that a NaN remainder, which comes from an infinite
				// value, also returns min.
				if (!(result > 0f))
				{
					return min;
				}
				return max - result;
			}
			if (value >= max)
			{
				return (value - min) % (max - min) + min;
			}
			return value;
		}

		public static double WrapAround(double value, double max)
		{
			return WrapAround(value, 0.0, max);
		}

		public static double WrapAround(double value, double min, double max)
		{
			if (max <= min)
			{
				throw new ArgumentOutOfRangeException("max");
			}
			if (value < min)
			{
				double result = (min - value) % (max - min);
				if (!(result > 0.0))
				{
					return min;
				}
				return max - result;
			}
			if (value >= max)
			{
				return (value - min) % (max - min) + min;
			}
			return value;
		}

		public static int GetAligned(int width, int alignment)
		{
			if (width <= 0)
			{
				throw new ArgumentOutOfRangeException("width");
			}
			if (alignment <= 0)
			{
				throw new ArgumentOutOfRangeException("alignment");
			}
			// Rounds up to a multiple: GetAligned(13, 4) adds (4 - 1) % 4 = 3 to give 16, and
			// GetAligned(16, 4) adds (4 - 0) % 4 = 0.
			return width + (alignment - width % alignment) % alignment;
		}

		public static long GetAligned(long width, long alignment)
		{
			if (width <= 0L)
			{
				throw new ArgumentOutOfRangeException("width");
			}
			if (alignment <= 0L)
			{
				throw new ArgumentOutOfRangeException("alignment");
			}
			return width + (alignment - width % alignment) % alignment;
		}

		public static int GetLeastCommonMultiple(int value1, int value2)
		{
			if (value1 == 0 || value2 == 0)
			{
				return 0;
			}
			// Dividing before multiplying keeps the intermediate smaller: LCM(4, 6) = 4 / 2 * 6 =
			// 12.
			return value1 / GetGreatestCommonDivisor(value1, value2) * value2;
		}

		public static int GetGreatestCommonDivisor(int value1, int value2)
		{
			if (value1 == 0)
			{
				return value2;
			}
			if (value2 == 0)
			{
				return value1;
			}
			int remainder;
			// GCD(48, 18) sees remainders 12, 6 and 0, and returns 6.
			while ((remainder = value1 % value2) != 0)
			{
				value1 = value2;
				value2 = remainder;
			}
			return value2;
		}
	}
}
