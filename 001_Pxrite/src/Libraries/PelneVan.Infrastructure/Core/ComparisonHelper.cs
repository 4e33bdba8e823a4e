/*
 * Builds Comparison<T> delegates that reverse one order or chain several, with later comparisons
 * only breaking ties left by earlier ones.
 */
using System;
using System.Collections.Generic;

namespace PelneVan.Core
{
	public static class ComparisonHelper
	{
		/// <summary>
		/// Settles what references alone decide: identical objects or two nulls give 0, and a null
		/// sorts first. False means both are distinct non-null objects whose fields still need
		/// comparing.
		/// </summary>
		public static bool CompareReferences<T>(T a, T b, out int result) where T : class
		{
			if (ReferenceEquals(a, b))
			{
				result = 0;
				return true;
			}
			if (a == null)
			{
				result = -1;
				return true;
			}
			if (b == null)
			{
				result = 1;
				return true;
			}

			result = 0;
			return false;
		}


		public static Comparison<T> Reverse<T>(Comparison<T> value)
		{
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}
			return (a, b) => -value(a, b);
		}

		public static Comparison<T> Combine<T>(params Comparison<T>[] comparisons)
		{
			return Combine((IEnumerable<Comparison<T>>)comparisons);
		}

		public static Comparison<T> Combine<T>(IEnumerable<Comparison<T>> comparisons)
		{
			if (comparisons == null)
			{
				throw new ArgumentNullException("comparisons");
			}
			return (a, b) => Compare(a, b, comparisons);
		}

		/// <summary>
		/// The first nonzero result wins, and all zeros give 0.
		/// </summary>
		private static int Compare<T>(T a, T b, IEnumerable<Comparison<T>> comparisons)
		{
			var result = 0;
			foreach (var comparison in comparisons)
			{
				if ((result = comparison(a, b)) != 0)
				{
					return result;
				}
			}
			return 0;
		}
	}
}
